using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The controls share one message loop, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UltrasonicScanner.Tests
{
    /// <summary>
    /// Hosts controls in a shown Form and pumps its messages, as the application's window does.
    /// </summary>
    internal static class Ui
    {
        public static Form Host(Control control)
        {
            Form form = new Form();
            form.ClientSize = control.Size;
            form.Controls.Add(control);
            form.Show();
            return form;
        }

        public static void PumpUntil(Func<bool> done)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(sw.ElapsedMilliseconds < 5000, "timed out");
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public static void PumpFor(int ms)
        {
            Stopwatch sw = Stopwatch.StartNew();
            PumpUntil(() => sw.ElapsedMilliseconds >= ms);
        }

        /// <summary>
        /// The first pixel of colour c in the area, column by column, or null.
        /// </summary>
        public static Point? Find(Bitmap bm, Color c, Rectangle area)
        {
            for (int x = Math.Max(area.Left, 0); x < Math.Min(area.Right, bm.Width); x++)
                for (int y = Math.Max(area.Top, 0); y < Math.Min(area.Bottom, bm.Height); y++)
                    if (bm.GetPixel(x, y).ToArgb() == c.ToArgb())
                        return new Point(x, y);
            return null;
        }

        public static bool Has(Bitmap bm, Color c, Rectangle area)
        {
            return Find(bm, c, area) != null;
        }

        /// <summary>
        /// A new empty folder, away from the working folder.
        /// </summary>
        public static string TempFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
