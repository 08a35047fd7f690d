/*
 * Turns a pair of sent and received waveforms into a thickness reading. calCorrelation first fills
 * a caller-owned Corr array. calThick or getCorr then take the index of the largest absolute
 * correlation and reject it if it is weaker than the threshold. Otherwise they shift the index by
 * the Samples field and convert that sample count to a one-way distance.
 */
using System;

namespace UT_Module
{
    public class WaveFormAnalyzer
    {
        public double selMatSpd = 0;
        public int Samples = 10;
        public double Probe_Delay_Time = 0.000008;
        public double Sonic_Speed = 0;
        /// <summary>
        /// At 20 MHz one sample is 50 ns, so the 8 µs probe delay equals 160 samples. Thickness
        /// comes out in the speed's length unit.
        /// </summary>
        public double Sampling_Rate = 20000000;

        public WaveFormAnalyzer()
        {
        }
        
        /// <summary>
        /// Example with Samples 10 and selMatSpd 5900: a peak at index 500 gives CorrPos 502. 502 /
        /// 20e6 = 25.1 µs, minus 8 µs leaves 17.1 µs, and 5900 × 17.1 µs / 2 ≈ 0.0504. A peak
        /// before the probe delay gives a negative result, returned unclamped. An empty Corr throws
        /// at Corr[0].
        /// </summary>
        public double calThick(double[] Corr, double CorrThreshold, out int CorrPos)
        {
            int max_index = 0;

            for (int k = 1; k < Corr.Length; k++)
            {

                // Strict comparison keeps the earliest index when peaks tie.
                if (Math.Abs(Corr[k]) > Math.Abs(Corr[max_index]))
                {
                    max_index = k;
                }

            }

            if (Math.Abs(Corr[max_index]) < CorrThreshold)
            {
                CorrPos = -1;
                return -1;
            }
            else
            {
                // Uses the Samples field, which is independent of the count passed to
                // calCorrelation.
                CorrPos = max_index - Samples + 12;
                return selMatSpd * ((double)CorrPos / Sampling_Rate - Probe_Delay_Time) / 2.0;
            }
        }

        /// <summary>
        /// Same search and formula, but reads Sonic_Speed instead of selMatSpd.
        /// </summary>
        public double calThick(double[] Corr, double CorrThreshold)
        {
            int max_index = 0;

            for (int k = 1; k < Corr.Length; k++)
            {

                if (Math.Abs(Corr[k]) > Math.Abs(Corr[max_index]))
                {
                    max_index = k;
                }

            }

            if (Math.Abs(Corr[max_index]) < CorrThreshold)
            {
                return -1;
            }
            else
            {
                int pos = max_index - Samples + 12;
                return Sonic_Speed * ((double)pos / Sampling_Rate - Probe_Delay_Time) / 2.0;
            }

        }

        public int getCorr(double[] Corr,  double CorrThreshold)
        {

            int max_index = 0;
            for (int k = 1; k < Corr.Length; k++)
            {
                if (Math.Abs(Corr[k]) > Math.Abs(Corr[max_index]))
                {
                    max_index = k;
                }
            }


            
            if (Math.Abs(Corr[max_index]) < CorrThreshold)
            {
               
                return -1;
            }
            else
            {
                return max_index - Samples + 12;
            }
        }

        /// <summary>
        /// Corr[i] is the sum of wav_out[i - j] * wav_in[j] for j from Samples down to 0, which is
        /// Samples + 1 taps. With Samples 10 the first entry written is Corr[20], built from
        /// wav_out[10..20]. Lower entries keep whatever the caller left there, and they still count
        /// in the peak search. Corr must be at least as long as wav_out.
        /// </summary>
        public void calCorrelation(double[] wav_in, double[] wav_out, double[] Corr, int Samples)
        {
           

            for (int i = 2*Samples; i < wav_out.Length; i++)
            {
                double sum = 0;

                for (int j = Samples; j >= 0; j--)
                {
                    sum = sum + wav_out[i - j] * wav_in[j];
                }

                Corr[i] =  sum;
            }
        }

    }
}
