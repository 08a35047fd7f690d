/*
 * Runs the locators of ImageProcessing on one picture whose marker and stray pixel give known
 * answers: threshold tests, colour-distance tests that may paint matches yellow, refined searches
 * that drop far matches, region counting and correlation. Where nothing matches, the locators
 * tested for it return (0, 0).
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace UltrasonicScanner.Tests
{
    public class ImageProcessingTests
    {
        /// <summary>
        /// Its distance from the target (210, 40, 40) used below is 10 + 10 + 10 = 30; the
        /// background (20, 40, 60) is 190 + 0 + 20 = 210 away.
        /// </summary>
        private static readonly Color Marker = Color.FromArgb(220, 30, 30);

        /// <summary>
        /// A dark 100 × 100 picture with a 3 × 3 red marker centred at (11, 21) and one stray red
        /// pixel at (95, 95), far from it.
        /// </summary>
        private static Bitmap Picture()
        {
            Bitmap bm = new Bitmap(100, 100, PixelFormat.Format24bppRgb);
            Graphics.FromImage(bm).Clear(Color.FromArgb(20, 40, 60));
            for (int x = 10; x <= 12; x++)
                for (int y = 20; y <= 22; y++)
                    bm.SetPixel(x, y, Marker);
            bm.SetPixel(95, 95, Marker);
            return bm;
        }

        // Ten matches: nine at the marker and the stray one, so the plain mean is
        // ((9 × 11 + 95) / 10, (9 × 21 + 95) / 10) = (19, 28).
        private static readonly Point Mean = new Point(19, 28);

        [Fact]
        public void FindProbeAveragesPixelsPassingTheThresholds()
        {
            // The marker (220, 30, 30) passes while the background fails on R; "MlL" and "mll"
            // give the same mean, so findProbe ignores the operand's case.
            Assert.Equal(Mean, ImageProcessing.findProbe(Picture(), 200, 50, 50, "MlL"));
            Assert.Equal(Mean, ImageProcessing.findProbe2(Picture(), 200, 50, 50, "mll"));
            Assert.Equal(new Point(0, 0), ImageProcessing.findProbe(Picture(), 200, 50, 50, "mmm"));
        }

        [Theory]
        [InlineData("ml")]
        [InlineData("mlx")]
        public void FindProbeRefusesABadOperand(string op)
        {
            // Operands of two letters, or with a letter other than m or l, are refused by both
            // versions.
            Assert.Equal("Invalid operand format", Assert.ThrowsAny<Exception>(() => ImageProcessing.findProbe(Picture(), 200, 50, 50, op)).Message);
            Assert.Equal("Invalid operand format", Assert.ThrowsAny<Exception>(() => ImageProcessing.findProbe2(Picture(), 200, 50, 50, op)).Message);
        }

        [Fact]
        public void FindProbe2TakesOnlyLowerCaseOperands()
        {
            Assert.Equal("Invalid operand format", Assert.ThrowsAny<Exception>(() => ImageProcessing.findProbe2(Picture(), 200, 50, 50, "MLL")).Message);
        }

        [Fact]
        public void FindProbeByColourDistance()
        {
            // A limit of 31 admits the marker's distance of 30 and a limit of 30 does not, so a
            // match needs a distance strictly below the limit.
            Assert.Equal(Mean, ImageProcessing.findProbe3(Picture(), 210, 40, 40, 31));
            Assert.Equal(new Point(0, 0), ImageProcessing.findProbe3(Picture(), 210, 40, 40, 30));
            Assert.Equal(Mean, ImageProcessing.findProbe4(Picture(), 210, 40, 40, 31));

            Bitmap bm = Picture();
            Assert.Equal(Mean, ImageProcessing.findProbe5(ref bm, 210, 40, 40, 31));
            // Every matched pixel is painted yellow in the caller's bitmap, the stray one
            // included; (13, 21), just past the marker, keeps the background colour.
            Assert.Equal(Color.Yellow.ToArgb(), bm.GetPixel(95, 95).ToArgb());
            Assert.Equal(Color.Yellow.ToArgb(), bm.GetPixel(11, 21).ToArgb());
            Assert.Equal(Color.FromArgb(20, 40, 60).ToArgb(), bm.GetPixel(13, 21).ToArgb());
        }

        [Fact]
        public void FindProbeRefinedKeepsMatchesNearTheFirstMean()
        {
            Bitmap bm = Picture();
            // The first mean (19, 28) lies 8 and 7 px from the marker centre but 76 and 67 px from
            // the stray pixel, so the second limit of 40 keeps only the marker; the stray pixel is
            // left unpainted.
            Assert.Equal(new Point(11, 21), ImageProcessing.findProbe6(ref bm, 210, 40, 40, 31, 40));
            Assert.Equal(Color.Yellow.ToArgb(), bm.GetPixel(11, 21).ToArgb());
            Assert.Equal(Marker.ToArgb(), bm.GetPixel(95, 95).ToArgb());

            bm = Picture();
            Assert.Equal(new Point(11, 21), ImageProcessing.findProbe7(ref bm, 210, 40, 40, 31, 40));
            Assert.Equal(Marker.ToArgb(), bm.GetPixel(11, 21).ToArgb());
        }

        [Fact]
        public void RegionPixelCountCountsConnectedPixelsOfLikeColour()
        {
            Bitmap bm = Picture();
            Assert.Equal(9, ImageProcessing.RegionPixelCount(bm, 11, 21, 10));
            // From the background, only the ten red pixels are left out: 10000 − 10.
            Assert.Equal(100 * 100 - 10, ImageProcessing.RegionPixelCount(Picture(), 50, 50, 10));
            Assert.Equal(1, ImageProcessing.RegionPixelCount(Picture(), 95, 95, 10));
        }

        [Fact]
        public void ImgCorrelationSumsProductsOverTheWindow()
        {
            Bitmap bm = new Bitmap(10, 10);
            Graphics.FromImage(bm).Clear(Color.Black);
            bm.SetPixel(5, 5, Color.White);
            Bitmap pattern = new Bitmap(3, 3);
            Graphics.FromImage(pattern).Clear(Color.FromArgb(2, 2, 2));

            // 510 is 255 × 2: the white pixel times one pattern value, with every other window
            // pixel black.
            int[,] output = ImageProcessing.ImgCorrelation(bm, pattern);

            // A 3 × 3 pattern uses offsets -1 and 0, so the bright pixel reaches (5..6, 5..6).
            Assert.Equal(510, output[5, 5]);
            Assert.Equal(510, output[6, 6]);
            Assert.Equal(0, output[4, 4]);
            Assert.Equal(0, output[0, 5]);
        }
    }
}
