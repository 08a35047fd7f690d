using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using CG_Module;
using UT_Module;
using WebCam_Capture;

namespace ScanExample
{
    /// <summary>
    /// Scans a part: one picture per probe position locates the probe, the echo read there goes
    /// into its grid cell, and the thickness chart is drawn and saved as a UIS file.
    /// Arguments: material, UIS file, picture...
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The probe carries a red marker; a pixel matches when its R, G, B differences from the
        /// marker colour add up to less than MARKER_DISTANCE.
        /// </summary>
        private static readonly Color MARKER = Color.FromArgb(255, 0, 0);
        private const int MARKER_DISTANCE = 100;
        private const int GRID_SIZE = 40;
        /// <summary>
        /// The scope's timer ticks every 100 ms by default.
        /// </summary>
        private const int TICK_WAIT = 250;

        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: ScanExample material file.uis picture...");
                return 1;
            }
            string material = args[0];
            string uis = args[1];

            Form form = new Form();
            form.Text = "Scan " + material;
            Oscilloscope osc = new Oscilloscope();
            OutputWindow ow = new OutputWindow();
            ow.Top = osc.Height;
            form.ClientSize = new Size(osc.Width, osc.Height + ow.Height);
            form.Controls.Add(osc);
            form.Controls.Add(ow);
            form.Show();

            myFgen fgen = new myFgen();
            fgen.Init();
            fgen.ConfigDefault();
            fgen.Start();
            double speed = new MaterialSpd().getSpeed(material);
            osc.Init();
            osc.ConfigDefault();
            osc.setSonicSpd(speed);
            osc.setDrawGraph(2, true);
            osc.Start();

            GridObj grid = null;
            Bitmap picture = null;
            for (int k = 2; k < args.Length; k++)
            {
                picture = new Bitmap(args[k]);
                if (grid == null)
                    grid = new GridObj(GRID_SIZE, picture.Width, picture.Height);
                Point probe = ImageProcessing.findProbe3(picture, MARKER.R, MARKER.G, MARKER.B, MARKER_DISTANCE);
                // findGrid gives (column, row); the arrays are indexed [row, column].
                Point cell = grid.findGrid(probe);
                WaitForTick();
                grid.signalArray[cell.Y, cell.X, grid.gridArray[cell.Y, cell.X]] = osc.getCorr();
                grid.gridArray[cell.Y, cell.X]++;
            }
            osc.Stop();
            fgen.Stop();

            double[,] thick = ow.calThick(grid.signalArray, grid.gridArray, speed, osc.getProbeDelay(), osc.sampling_rate);
            ow.DrawChart(Color.Black, OutputWindow.COLORMAP_JET, thick);
            new FileManager().ExportFile(uis, material, DateTime.Now, speed, osc.sampling_rate, osc.getProbeDelay(),
                OutputWindow.COLORMAP_JET.ToString(), ref grid.signalArray, ref grid.gridArray, ref picture);

            Console.WriteLine(uis);
            for (int i = 0; i < thick.GetLength(0); i++)
                for (int j = 0; j < thick.GetLength(1); j++)
                    if (grid.gridArray[i, j] > 0)
                        Console.WriteLine("row " + i + ", column " + j + ": " + thick[i, j]);
            Application.Run(form);
            return 0;
        }

        /// <summary>
        /// Pumps messages long enough for the scope to tick at least once.
        /// </summary>
        private static void WaitForTick()
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < TICK_WAIT)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }
    }
}
