/*
 * Writes and reads a plain-text scan file. The file starts with a [UIS] header of KEY=VALUE lines,
 * then a [THICKNESS] section that gives each grid cell's coordinates and value count followed by
 * that many integers. An [ENDTHICKNESS] marker follows, then a BITMAP line naming an image stored
 * beside the file. ExportFile and ImportFile share this layout, so a line added to one must be
 * handled by the other. The reader and writer fields are opened and closed within each call.
 */
using System;
using System.IO;
using System.Drawing;

namespace CG_Module
{
    public class FileManager
    {
        private StreamReader sr;
        private StreamWriter sw;

        public FileManager()
        {
        }

        /// <summary>
        /// Export CG to a file
        /// </summary>
        public void ExportFile(String filepath, String mat, DateTime d, double SonicSpd,
            double sampling, double delay, String cmap, ref int[,,] th, ref int[,] itr, ref Bitmap bm)
        {
            // Passing false overwrites any existing file at filepath.
            sw = new StreamWriter(filepath, false);
            sw.WriteLine("[UIS]");
            sw.WriteLine("VERSION=1.0");
            sw.WriteLine("MATERIAL=" + mat);
            sw.WriteLine("WAVESPEED=" + SonicSpd.ToString());
            sw.WriteLine("SIZEX=" + itr.GetLength(0));
            sw.WriteLine("SIZEY=" + itr.GetLength(1));
            sw.WriteLine("SAMPLINGRATE=" + sampling.ToString());
            sw.WriteLine("PROBEDELAYTIME=" + delay.ToString());
            sw.WriteLine("COLORMAP=" + cmap);
            sw.WriteLine("[THICKNESS]");
            int lx = itr.GetLength(0);
            int ly = itr.GetLength(1);
            for (int x = 0; x < lx; x++)
            {
                for (int y = 0; y < ly; y++)
                {
                    // Each cell becomes one header line plus itr[x, y] value lines; cell (2,3)
                    // with count 2 gives "(X,Y)=2,3,2" followed by th[2,3,0] and th[2,3,1]. The
                    // third dimension of th must be at least every count.
                    sw.WriteLine("(X,Y)=" + x + "," + y + "," + itr[x, y]);
                    for (int i = 0; i < itr[x, y]; i++)
                        sw.WriteLine(th[x, y, i]);
                }
            }
            sw.WriteLine("[ENDTHICKNESS]");
            // The bitmap name comes from the last path segment up to its first dot; for
            // "C:\data\scan.v2.uis" the segment is "scan.v2.uis" and the name is "scan.bmp".
            string[] s = filepath.Split('\\', '/');
            string[] s2 = s[s.Length - 1].Split('.');
            sw.WriteLine("BITMAP=" + s2[0] + ".bmp");
            // The bitmap is saved beside the data file, and the BITMAP line records its bare name.
            bm.Save(Path.Combine(Path.GetDirectoryName(filepath), s2[0] + ".bmp"), System.Drawing.Imaging.ImageFormat.Bmp);
            sw.Close();
        }

        public void ImportFile(String filepath, ref String mat, ref double SonicSpd, ref double sampling
            , ref double delay, ref String cmap, ref int[,,] th, ref int[,] itr, ref Bitmap bm)
        {
            String[] x;
            String line;
            int lx = 0, ly = 0;
            sr = new StreamReader(filepath);

            line = sr.ReadLine();
            // An empty file makes ReadLine return null and Trim throw a NullReferenceException.
            if (!line.Trim().Equals("[UIS]"))
                throw new Exception("Invalid file format");

            // Header keys may come in any order, and unknown keys such as VERSION are ignored.
            // SIZEX and SIZEY must appear before [THICKNESS]; otherwise both arrays are 0 by 0 and
            // the first cell record throws IndexOutOfRangeException. A file ending before
            // [THICKNESS] throws when Split is called on the null line.
            do
            {
                line = sr.ReadLine();
                x = line.Split('=');
                if (x[0] == "MATERIAL")
                    mat = x[1];
                else if (x[0] == "WAVESPEED")
                    SonicSpd = Convert.ToDouble(x[1]);
                else if (x[0] == "SAMPLINGRATE")
                    sampling = Convert.ToDouble(x[1]);
                else if (x[0] == "PROBEDELAYTIME")
                    delay = Convert.ToDouble(x[1]);
                else if (x[0] == "COLORMAP" && x.Length>1)
                    cmap = x[1];
                else if (x[0] == "SIZEX")
                    lx = Convert.ToInt32(x[1]);
                else if (x[0] == "SIZEY")
                    ly = Convert.ToInt32(x[1]);
            } while (x[0] != "[THICKNESS]");

            // The depth is fixed at 100, so a cell count above 100 throws IndexOutOfRangeException
            // while reading its values.
            th = new int[lx, ly, 100];
            itr = new int[lx, ly];
            line = sr.ReadLine();

            while (line != "[ENDTHICKNESS]")
            {
                x = line.Split('=');
                if (x[0] == "(X,Y)")
                {
                    string[] t = x[1].Split(',');
                    int _x = Convert.ToInt32(t[0]); //xcoordinate
                    int _y = Convert.ToInt32(t[1]); //ycoordinate
                    itr[_x, _y] = Convert.ToInt32(t[2]);
                    // The count read from the cell header decides how many following lines are
                    // consumed as values, so it must match the number written.
                    for (int i = 0; i < itr[_x, _y]; i++)
                    {
                        line = sr.ReadLine();
                        th[_x, _y, i] = Convert.ToInt32(line);
                    }
                }
                line = sr.ReadLine();
            }

            // The BITMAP line must come directly after [ENDTHICKNESS]. If it is absent, bm keeps
            // whatever the caller passed in.
            line = sr.ReadLine();
            x = line.Split('=');
            if (x[0] == "BITMAP")
            {
                try
                {
                    // The picture is looked for beside the data file and read from memory, so its
                    // file stays free. If it cannot be loaded, bm becomes null rather than failing
                    // the whole import, so callers must handle a null bitmap.
                    bm = (Bitmap)Image.FromStream(new MemoryStream(File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(filepath), x[1]))));
                }
                catch (Exception)
                {
                    bm = null;
                }
            }

            sr.Close();
        }
    }
}
