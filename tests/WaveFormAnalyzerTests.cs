/*
 * Checks WaveFormAnalyzer's echo detection. calCorrelation correlates a known burst with a delayed
 * echo, and getCorr returns the echo index only where the correlation reaches the given threshold.
 * calThick turns that index into a thickness, using selMatSpd for the overload with pos and
 * Sonic_Speed otherwise.
 */
using System;
using UT_Module;
using Xunit;

namespace UltrasonicScanner.Tests
{
    public class WaveFormAnalyzerTests
    {
        private const int Taps = 65;

        /// <summary>
        /// A 5 MHz burst of 60 samples at 20 MS/s, as myFgen sends it, and its echo scaled by
        /// echo, 300 samples later.
        /// </summary>
        private static double[] Correlate(WaveFormAnalyzer wfa, double echo)
        {
            double[] burst = new double[800];
            double[] received = new double[800];
            for (int n = 0; n < 60; n++)
            {
                // The pi/4 phase makes every sample ±0.7071, so each square is 0.5. A quarter
                // cycle per sample gives 5 MHz at 20 MS/s.
                burst[n] = Math.Sin(Math.PI * n / 2 + Math.PI / 4);
                received[300 + n] = echo * burst[n];
            }
            double[] corr = new double[800];
            wfa.calCorrelation(burst, received, corr, Taps);
            return corr;
        }

        [Fact]
        public void EchoGivesIndexAndThickness()
        {
            WaveFormAnalyzer wfa = new WaveFormAnalyzer { Samples = Taps, selMatSpd = 5900, Sonic_Speed = 1480 };
            double[] corr = Correlate(wfa, 0.5);

            // The full overlap is at 359, holding 60 products of 0.5 × 0.5; the index is shifted
            // by -Samples + 12.
            Assert.Equal(-15, corr[359], 9);
            // 359 - 65 + 12 = 306.
            Assert.Equal(306, wfa.getCorr(corr, 10));
            int pos;
            // 306 samples is 15.3 µs; less 8 µs is 7.3 µs. Halved and multiplied by 5900 m/s, that
            // gives about 0.0215.
            Assert.Equal(5900 * (306 / 20E6 - 8E-6) / 2, wfa.calThick(corr, 10, out pos), 12);
            Assert.Equal(306, pos);
            Assert.Equal(1480 * (306 / 20E6 - 8E-6) / 2, wfa.calThick(corr, 10), 12);
        }

        [Fact]
        public void WeakCorrelationGivesMinusOne()
        {
            WaveFormAnalyzer wfa = new WaveFormAnalyzer { Samples = Taps, selMatSpd = 5900, Sonic_Speed = 1480 };
            double[] corr = Correlate(wfa, 0.5);

            // 15.1 is above the peak magnitude of 15, so no index qualifies and every call returns
            // -1.
            Assert.Equal(-1, wfa.getCorr(corr, 15.1));
            int pos;
            Assert.Equal(-1, wfa.calThick(corr, 15.1, out pos));
            Assert.Equal(-1, pos);
            Assert.Equal(-1, wfa.calThick(corr, 15.1));
        }
    }
}
