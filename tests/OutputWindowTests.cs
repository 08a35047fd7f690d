/*
 * Checks OutputWindow while it is hosted in a shown Form. calThick turns per-cell reading arrays
 * into thicknesses. DrawChart paints values as coloured bars plus a colour scale into the window's
 * single PictureBox, and the tests read that image back pixel by pixel. Colour searches use Chart,
 * so the scale's own colours never count as bars. xUnit makes a fresh window and form for each
 * test, and Dispose closes the form.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CG_Module;
using Xunit;

namespace UltrasonicScanner.Tests
{
    public class OutputWindowTests : IDisposable
    {
        private static readonly Color Top = Color.FromArgb(1, 254, 0);
        /// <summary>
        /// The RGB complement of Top: each channel is 255 minus Top's. It appears only when a cell
        /// is picked.
        /// </summary>
        private static readonly Color InvTop = Color.FromArgb(254, 1, 255);

        private readonly OutputWindow ow = new OutputWindow();
        private readonly Form form;
        /// <summary>
        /// Only val[1,2] is at the maximum, so only its bar has the top colour of the scale.
        /// </summary>
        private readonly double[,] val = { { 0.0, 0.5, 0.25 }, { 0.75, 0.1, 1.0 } };

        public OutputWindowTests()
        {
            form = Ui.Host(ow);
        }

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>
        /// Null until something is drawn, as ScrollBarsShiftTheChart checks.
        /// </summary>
        private Bitmap Image => (Bitmap)ow.Controls.OfType<PictureBox>().Single().Image;

        /// <summary>
        /// Leaves out the right 85 pixels, where the colour scale sits; the theory samples the
        /// scale at Width - 50.
        /// </summary>
        private Rectangle Chart => new Rectangle(0, 0, ow.Width - 85, ow.Height);

        private Point Find(Color c)
        {
            Point? p = Ui.Find(Image, c, Chart);
            Assert.True(p.HasValue, "colour not drawn");
            return p.Value;
        }

        [Fact]
        public void CalThickAveragesTheMiddleHalfOfTheSortedReadings()
        {
            // itr gives the reading count per cell: cell 0 has four, cell 1 has eight, and cell 2
            // has none and yields 0.
            int[,,] th = new int[1, 3, 100];
            int[,] itr = { { 4, 8, 0 } };
            int[] a = { 9, 1, 6, 3 };
            int[] b = { 8, 7, 6, 5, 4, 3, 2, 1 };
            for (int k = 0; k < a.Length; k++)
                th[0, 0, k] = a[k];
            for (int k = 0; k < b.Length; k++)
                th[0, 1, k] = b[k];

            // speed 2, delay 1 and rate 1 give thickness = mean - 1
            double[,] t = ow.calThick(th, itr, 2, 1, 1);

            // 5 and 4 are means of 6 and 5 less 1. Those means come from the sorted 3, 6, 9 of
            // cell 0 and 3 to 7 of cell 1.
            Assert.Equal(new double[,] { { 5, 4, 0 } }, t);
            // calThick leaves the readings in th sorted in place.
            Assert.Equal(new[] { 1, 3, 6, 9 }, Enumerable.Range(0, 4).Select(k => th[0, 0, k]));
        }

        [Theory]
        [InlineData(OutputWindow.COLORMAP_DEFAULT, 0, 0, 254, 254, 0, 0, 1, 254, 0)]
        [InlineData(OutputWindow.COLORMAP_GRAY, 0, 0, 0, 127, 127, 127, 255, 255, 255)]
        [InlineData(OutputWindow.COLORMAP_JET, 128, 0, 0, 129, 255, 126, 0, 0, 127)]
        [InlineData(OutputWindow.COLORMAP_INVERTJET, 127, 255, 255, 126, 0, 129, 255, 255, 128)]
        public void DrawChartDrawsBarsAndColourScale(int cmap, int r0, int g0, int b0, int r1, int g1, int b1, int r2, int g2, int b2)
        {
            // The labels are drawn in the complement of the background, a colour no map reaches
            // at its top.
            ow.DrawChart(Color.FromArgb(40, 40, 40), cmap, val);

            // A column inside the scale strip. Rows 20 to 275 hold 256 scale colours, checked here
            // at the first, middle and last.
            int x = ow.Width - 50;
            Assert.Equal(Color.FromArgb(r0, g0, b0).ToArgb(), Image.GetPixel(x, 20).ToArgb());
            Assert.Equal(Color.FromArgb(r1, g1, b1).ToArgb(), Image.GetPixel(x, 20 + 127).ToArgb());
            Assert.Equal(Color.FromArgb(r2, g2, b2).ToArgb(), Image.GetPixel(x, 20 + 255).ToArgb());
            // The last scale colour is the one the maximum val[1,2] takes, so its bar must appear
            // in the chart.
            Assert.True(Ui.Has(Image, Color.FromArgb(r2, g2, b2), Chart));
        }

        [Fact]
        public void DrawChartRefusesAnUnknownColourMap()
        {
            // Only the message is pinned down, not the exception type.
            Exception e = Assert.ThrowsAny<Exception>(() => ow.DrawChart(Color.Black, 4, val));
            Assert.Equal("Invalid Colormap", e.Message);
        }

        [Fact]
        public void DrawChartMarksThePickedCell()
        {
            // With false, InvTop shows and Top is gone from the chart. With true, both show. A
            // pick of (-1, -1) leaves no InvTop.
            ow.DrawChart(Color.Black, OutputWindow.COLORMAP_DEFAULT, val, new Point(3, 2), false);
            Assert.True(Ui.Has(Image, InvTop, Chart));
            Assert.False(Ui.Has(Image, Top, Chart));

            ow.DrawChart(Color.Black, OutputWindow.COLORMAP_DEFAULT, val, new Point(3, 2), true);
            Assert.True(Ui.Has(Image, InvTop, Chart));
            Assert.True(Ui.Has(Image, Top, Chart));

            ow.DrawChart(Color.Black, OutputWindow.COLORMAP_DEFAULT, val, new Point(-1, -1), true);
            Assert.False(Ui.Has(Image, InvTop, Chart));
        }

        [Fact]
        public void ScrollBarsShiftTheChart()
        {
            HScrollBar hsb = ow.Controls.OfType<HScrollBar>().Single();
            VScrollBar vsb = ow.Controls.OfType<VScrollBar>().Single();
            // OnScroll is protected, so reflection calls it to raise the Scroll event as a user
            // scroll would.
            MethodInfo onScroll = typeof(ScrollBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance);
            // Scrolling before there is a chart draws nothing.
            hsb.Value = 55;
            hsb.Value = 50;
            onScroll.Invoke(vsb, new object[] { new ScrollEventArgs(ScrollEventType.SmallDecrement, 50) });
            // No DrawChart has run yet, so no scroll event has produced an image.
            Assert.Null(Image);

            int[,,] th = new int[2, 3, 100];
            int[,] itr = { { 1, 1, 1 }, { 1, 1, 1 } };
            th[1, 2, 0] = 9;
            // With delay 0, cell [1,2] at 9 is the only non-zero thickness. It is therefore the
            // maximum and alone is drawn in Top.
            ow.DrawChart(Color.Black, OutputWindow.COLORMAP_DEFAULT, ow.calThick(th, itr, 2, 0, 1));
            Point before = Find(Top);

            hsb.Value = 45;
            Point across = Find(Top);
            // Lowering hsb by 5 moves the bar 50 pixels right, which is 10 pixels per step.
            Assert.Equal(new Point(before.X + 50, before.Y), across);

            // Setting vsb.Value alone does not redraw; the user's scroll does.
            vsb.Value = 45;
            Assert.Equal(across, Find(Top));
            onScroll.Invoke(vsb, new object[] { new ScrollEventArgs(ScrollEventType.SmallDecrement, 45) });
            // The same 5-step decrease moves the bar 50 pixels down once Scroll is raised.
            Assert.Equal(new Point(across.X, across.Y + 50), Find(Top));
        }

        [Fact]
        public void SetBitmapShowsAThumbnail()
        {
            Bitmap bm = new Bitmap(300, 100);
            Graphics.FromImage(bm).Clear(Color.Red);
            ow.setBg(Color.Navy);
            ow.setBitmap(bm);

            PictureBox box = ow.Controls.OfType<PictureBox>().Single();
            // The image is 480 by 320 although the source is 300 by 100, and its centre is red.
            Assert.Equal(new Size(480, 320), Image.Size);
            Assert.Equal(Color.Red.ToArgb(), Image.GetPixel(240, 160).ToArgb());
            Assert.Equal(Color.Navy, box.BackColor);
        }
    }
}
