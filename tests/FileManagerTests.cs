/*
 * Round-trips a small scan through FileManager: the constructor exports it, and each test either
 * reads back the written text and picture or imports them. xUnit builds a new instance for each
 * test, so every test starts from a freshly exported file and may delete or overwrite it.
 */
using System;
using System.Drawing;
using System.IO;
using CG_Module;
using Xunit;

namespace UltrasonicScanner.Tests
{
    public class FileManagerTests
    {
        private readonly string uis = Path.Combine(Ui.TempFolder(), "scan.uis");
        /// <summary>
        /// Two by three cells of up to 100 values each; itr holds each cell's count, and the
        /// expected file shows only that many values are written.
        /// </summary>
        private int[,,] th = new int[2, 3, 100];
        private int[,] itr = new int[2, 3];
        private Bitmap bm = new Bitmap(8, 6);
        private string mat, cmap;
        private double spd, sampling, delay;
        private int[,,] th2;
        private int[,] itr2;
        private Bitmap bm2;

        public FileManagerTests()
        {
            th[0, 1, 0] = 410;
            th[0, 1, 1] = 412;
            itr[0, 1] = 2;
            th[1, 2, 0] = 395;
            itr[1, 2] = 1;
            bm.SetPixel(3, 2, Color.Red);
            new FileManager().ExportFile(uis, "Steel", DateTime.Now, 5920, 20E6, 8E-6, "2", ref th, ref itr, ref bm);
        }

        private void Import()
        {
            new FileManager().ImportFile(uis, ref mat, ref spd, ref sampling, ref delay, ref cmap, ref th2, ref itr2, ref bm2);
        }

        [Fact]
        public void ExportWritesHeaderCellsAndBitmap()
        {
            string[] lines = File.ReadAllLines(uis);
            // SIZEX and SIZEY are the first two dimensions of th; cells follow with X outer and Y
            // inner, each as its count then that many values. The two rate fields are expected in
            // the current culture's formatting of the doubles.
            Assert.Equal(new[] { "[UIS]", "VERSION=1.0", "MATERIAL=Steel", "WAVESPEED=5920", "SIZEX=2", "SIZEY=3",
                "SAMPLINGRATE=" + 20E6, "PROBEDELAYTIME=" + 8E-6, "COLORMAP=2", "[THICKNESS]",
                "(X,Y)=0,0,0", "(X,Y)=0,1,2", "410", "412", "(X,Y)=0,2,0",
                "(X,Y)=1,0,0", "(X,Y)=1,1,0", "(X,Y)=1,2,1", "395", "[ENDTHICKNESS]",
                "BITMAP=scan.bmp" }, lines);
            // The picture is saved beside the UIS file under the same name with a .bmp extension,
            // the name that BITMAP gives.
            Assert.Equal(Color.Red.ToArgb(), new Bitmap(Path.ChangeExtension(uis, ".bmp")).GetPixel(3, 2).ToArgb());
        }

        [Fact]
        public void ImportGivesTheScanBack()
        {
            Import();

            Assert.Equal("Steel", mat);
            Assert.Equal(5920, spd);
            Assert.Equal(20E6, sampling);
            Assert.Equal(8E-6, delay);
            Assert.Equal("2", cmap);
            Assert.Equal(itr, itr2);
            Assert.Equal(new[] { 410, 412, 395 }, new[] { th2[0, 1, 0], th2[0, 1, 1], th2[1, 2, 0] });
            Assert.Equal(new Size(8, 6), bm2.Size);
            Assert.Equal(Color.Red.ToArgb(), bm2.GetPixel(3, 2).ToArgb());
        }

        [Fact]
        public void ImportGivesNullBitmapWhenThePictureIsMissing()
        {
            File.Delete(Path.ChangeExtension(uis, ".bmp"));
            // Seeding bm2 with a bitmap makes the null check prove that Import overwrote it.
            bm2 = bm;
            Import();

            Assert.Null(bm2);
            Assert.Equal(itr, itr2);
        }

        [Fact]
        public void ImportRefusesAFileNotStartingWithUis()
        {
            File.WriteAllLines(uis, new[] { "[CSV]", "MATERIAL=Steel" });

            Exception e = Assert.ThrowsAny<Exception>(() => Import());
            Assert.Equal("Invalid file format", e.Message);
            // mat stays null, so the header check fails before any field is assigned.
            Assert.Null(mat);
        }
    }
}
