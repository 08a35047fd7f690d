/*
 * Drives Oscilloscope against the niScope class, which reads a two-channel signal file, and checks
 * its drawing, echo index, thickness, volt readings, frequency and CSV log. Each test gets its own
 * instance, so each has its own signal file and hosting form, both removed in Dispose. Ticks are
 * seen through the picture box image: a test clears it, then waits for a tick to set it again.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using InstrumentDriverInterop.Ivi;
using UT_Module;
using Xunit;

namespace UltrasonicScanner.Tests
{
    public class OscilloscopeTests : IDisposable
    {
        private const int EchoAt = 400;
        /// <summary>
        /// The echo index: the full overlap of burst and echo, EchoAt + 59, shifted by
        /// -ActiveSamples + 12.
        /// </summary>
        private const int EchoIndex = EchoAt + 6;
        /// <summary>
        /// Volts per code at the default 10 V range.
        /// </summary>
        private const double Gain = 10.0 / 256;

        private readonly string signal = Path.GetTempFileName();
        private readonly Oscilloscope osc = new Oscilloscope();
        private readonly Form form;

        /// <summary>
        /// Channel 1 holds myFgen's default burst, 5 MHz for 3 µs at 20 MS/s, amplitude 4 V;
        /// channel 0 its 1 V echo from EchoAt on.
        /// </summary>
        public OscilloscopeTests()
        {
            // 500 samples: the burst fills 0 to 59, the echo 400 to 459. Each sine repeats every 4
            // samples, and the π/4 phase puts every sample at ±0.707 of the amplitude, so the
            // burst reads ±2.83 V and the echo ±0.707 V.
            string[] lines = new string[EchoAt + 100];
            for (int n = 0; n < lines.Length; n++)
            {
                double burst = n < 60 ? 4 * Math.Sin(Math.PI * n / 2 + Math.PI / 4) : 0;
                double echo = n >= EchoAt && n < EchoAt + 60 ? Math.Sin(Math.PI * (n - EchoAt) / 2 + Math.PI / 4) : 0;
                lines[n] = echo.ToString(CultureInfo.InvariantCulture) + "," + burst.ToString(CultureInfo.InvariantCulture);
            }
            File.WriteAllLines(signal, lines);
            // niScope reads this variable when a session is created, so it is set before the form
            // is built and before any test calls Init.
            Environment.SetEnvironmentVariable("NISCOPE_SIGNAL", signal);
            form = Ui.Host(osc);
        }

        public void Dispose()
        {
            form.Dispose();
            File.Delete(signal);
        }

        /// <summary>
        /// Single fails the test unless the control holds exactly one picture box.
        /// </summary>
        private PictureBox Screen => osc.Controls.OfType<PictureBox>().Single();

        private void StartAndTick()
        {
            osc.ConfigDefault();
            osc.setRedrawTime(10);
            osc.Start();
            Ui.PumpUntil(() => Screen.Image != null);
        }

        private void AssertNoMoreTicks()
        {
            // Clearing first lets the pause show whether any later tick redraws.
            Screen.Image = null;
            Ui.PumpFor(100);
            Assert.Null(Screen.Image);
        }

        [Fact]
        public void DrawsBothChannelsAndTheCorrelationEachTick()
        {
            osc.Init("PXI1Slot2");
            osc.setScale(1, 0.5);
            osc.setDrawGraph(2, true);
            Assert.Equal(0.5, osc.getScale(1));
            Assert.True(osc.getDrawGraph(2));
            StartAndTick();

            Bitmap bm = (Bitmap)Screen.Image;
            // Channel 1 at half scale: 2.8 V × 0.5 × 20 px reaches 28 px above the centre line.
            Assert.True(Ui.Has(bm, Color.Blue, new Rectangle(0, 50, 60, 5)));
            Assert.False(Ui.Has(bm, Color.Blue, new Rectangle(0, 0, 800, 50)));
            // Positive volts lie above the centre line: the burst's first two samples and the
            // echo's first two.
            Assert.True(Ui.Has(bm, Color.Blue, new Rectangle(1, 50, 1, 5)));
            Assert.False(Ui.Has(bm, Color.Blue, new Rectangle(1, 81, 1, 79)));
            Assert.False(Ui.Has(bm, Color.Red, new Rectangle(EchoAt + 1, 81, 1, 79)));
            // The echo's 0.707 V at 20 px per volt sits 14 px above the centre line at 80, inside
            // rows 60 to 69.
            Assert.True(Ui.Has(bm, Color.Red, new Rectangle(EchoAt, 60, 60, 10)));
            Assert.True(Ui.Has(bm, Color.Silver, new Rectangle(0, 0, 800, 80)));
            Assert.True(Ui.Has(bm, Color.Lime, new Rectangle(osc.getMaxCorr() - 1, 5, 2, 1)));

            // Clearing before the wait makes it end on the next tick's picture, not on the one
            // just read.
            Screen.Image = null;
            Ui.PumpUntil(() => Screen.Image != null);
            // The next tick releases the picture it replaces.
            Assert.Throws<ArgumentException>(() => bm.Width);
            osc.Stop();
            AssertNoMoreTicks();
        }

        [Fact]
        public void DrawSettingsRefuseUnknownChannelsAndItems()
        {
            Assert.Equal("Invalid channel", Assert.ThrowsAny<Exception>(() => osc.setScale(2, 1)).Message);
            Assert.Equal("Invalid channel", Assert.ThrowsAny<Exception>(() => osc.getScale(-1)).Message);
            Assert.Equal("Invalid item number", Assert.ThrowsAny<Exception>(() => osc.setDrawGraph(4, true)).Message);
            Assert.Equal("Invalid item number", Assert.ThrowsAny<Exception>(() => osc.getDrawGraph(-1)).Message);
        }

        [Fact]
        public void GivesEchoIndexAndThickness()
        {
            osc.Init();
            osc.setDrawGraph(2, true);
            osc.setSonicSpd(5920);
            StartAndTick();

            Assert.Equal(EchoIndex, osc.getCorr());
            Assert.Equal(EchoIndex, osc.getMaxCorr());
            Assert.Equal(5920, osc.getSonicSpd());
            Assert.Equal(8E-6, osc.getProbeDelay());
            // With index 406 at 20 MS/s: 5920 × (20.3 µs − 8 µs) / 2 = 0.036408, matched to 12
            // decimals.
            Assert.Equal(5920 * (EchoIndex / 20E6 - 8E-6) / 2, osc.getThick(), 12);
            // Reset also stops the ticks.
            osc.Reset();
            AssertNoMoreTicks();
        }

        [Fact]
        public void ReadsTheSignalInVoltsAndItsFrequency()
        {
            osc.Init();
            StartAndTick();

            double[] c0 = new double[osc.numOfSamples];
            double[] c1 = new double[osc.numOfSamples];
            niScopeWfmInfo[] info = new niScopeWfmInfo[2 * osc.numOfSamples];
            osc.ReadSignal(c0, c1, info);
            Assert.Equal(Gain, info[0].Gain);
            // Samples become 8-bit codes, so the tolerance is half a code; 2.83 V rounds to code
            // 72.
            Assert.Equal(4 * Math.Sin(Math.PI * 3 / 4), c1[1], Gain / 2);
            Assert.Equal(Math.Sin(Math.PI * 5 / 4), c0[EchoAt + 2], Gain / 2);
            Assert.Equal(0, c0[EchoAt - 1]);

            double[] d0 = new double[osc.numOfSamples];
            double[] d1 = new double[osc.numOfSamples];
            // The overload without info gives the same volts.
            osc.ReadSignal(d0, d1);
            Assert.Equal(c0, d0);
            Assert.Equal(c1, d1);

            // Both channels repeat every 4 samples at 20 MS/s, so each reads 5 MHz.
            Assert.Equal(5E6, osc.ReadFrequency(1), 1);
            Assert.Equal(5E6, osc.ReadFrequency(0), 1);
        }

        [Fact]
        public void LogsEachTickAsCsvBlocks()
        {
            string csv = Path.GetTempFileName();
            osc.Init();
            osc.writeFileStart(csv);
            StartAndTick();
            osc.Stop();
            osc.writeFileStop();

            string[] lines = File.ReadAllLines(csv);
            // Each tick writes a header, numOfSamples rows and an empty line; the modulus check
            // shows that only whole blocks were written.
            int block = osc.numOfSamples + 2;
            Assert.Equal(0, lines.Length % block);
            Assert.Equal("Channel 0,Channel 1,Correlation", lines[0]);
            // At sample 0, channel 0 is 0 V and channel 1 is code 72, formatted in the current
            // culture.
            Assert.Equal("0," + Convert.ToString(72 * Gain) + ",0", lines[1]);
            // At sample EchoAt + 59 the correlation column exceeds CorrThreshold in magnitude.
            Assert.True(Math.Abs(Convert.ToDouble(lines[1 + EchoAt + 59].Split(',')[2])) > osc.CorrThreshold);
            Assert.Equal("", lines[block - 1]);
            // The last block opens with the header again, so each tick starts a new block.
            Assert.Equal(lines[0], lines[lines.Length - block]);
            File.Delete(csv);
        }
    }
}
