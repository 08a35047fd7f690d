/*
 * Static helpers on System.Drawing bitmaps that locate coloured regions. RegionPixelCount
 * flood-fills from a seed pixel and counts similar pixels, and ImgCorrelation scores each pixel by
 * its grey-level match against a pattern. The findProbe methods all return the mean position of
 * pixels that satisfy a colour rule. The first two use per-channel more/less thresholds; the rest
 * use a summed R+G+B distance and move from queues and GetPixel to arrays and direct locked-memory
 * access. The methods share no state. findProbe5 and findProbe6 paint matches yellow on the
 * caller's bitmap, and RegionPixelCount repaints and disposes the bitmap it is given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;

public class ImageProcessing
{
    public ImageProcessing()
    {
    }

    /// <summary>
    /// This function is used to count the number of pixel belong to a 
    /// certain color range with deep such as the Y parameter
    /// </summary>
    public static long RegionPixelCount(Bitmap bm, int x, int y, int d)
    {
        // The loop also stops once more than 50000 points are pending, so a very large region can
        // return a partial count.
        int size = 50000;
        Queue queue = new Queue(size);
        // The seed pixel is the reference colour. Each channel must differ from it by strictly
        // less than d, so d = 0 counts nothing. With seed (100,50,50) and d = 10, a pixel
        // (109,55,41) is counted but (110,50,50) is not.
        Color firstPixel = bm.GetPixel(x, y);
        long count = 0;
        queue.Enqueue(new Point(x, y));
        while (queue.Count > 0 && queue.Count <= size)
        {
            Point pixel = (Point)queue.Dequeue();
            // Neighbours pushed beyond the edge are discarded here, which lets the fill enqueue
            // all four neighbours without checking bounds.
            if (pixel.X < 0 || pixel.Y < 0 || pixel.X >= bm.Width || pixel.Y >= bm.Height)
            {
                continue;
            }
            Color compareColor = bm.GetPixel(pixel.X, pixel.Y);
            // Violet marks counted pixels, so a pixel that was already violet in the image is
            // never counted. The Contains test scans the whole queue for every dequeued point.
            if (Math.Abs(firstPixel.R - compareColor.R) < d && Math.Abs(firstPixel.B - compareColor.B) < d &&
                Math.Abs(firstPixel.G - compareColor.G) < d && !compareColor.Equals(Color.Violet) &&
                !queue.Contains(pixel))
            {
                count++;
                // Painting happens in place on the bitmap that was passed in.
                bm.SetPixel(pixel.X, pixel.Y, Color.Violet);
                queue.Enqueue(new Point(pixel.X + 1, pixel.Y));
                queue.Enqueue(new Point(pixel.X, pixel.Y + 1));
                queue.Enqueue(new Point(pixel.X - 1, pixel.Y));
                queue.Enqueue(new Point(pixel.X, pixel.Y - 1));
            }
        }
        // The caller's bitmap is disposed here and cannot be used after this call, so pass a copy
        // if the image is still needed.
        bm.Dispose();
        return count;
    }

    /// <summary>
    /// Each output cell holds the sum of image-grey times pattern-grey over a pattern-sized window
    /// centred on that pixel. Pixels whose window would cross the image border keep 0.
    /// </summary>
    public static int[,] ImgCorrelation(Bitmap bm, Bitmap pattern)
    {
        int W = bm.Size.Width; int H = bm.Size.Height;
        int w = pattern.Size.Width; int h = pattern.Size.Height;

        int[,] output = new int[W, H];

        for (int x = 0; x < W; x++)
        {
            for (int y = 0; y < H; y++)
            {
                // The half-size is (w - 1) / 2; for a 5-pixel-wide pattern it is 2, so the window
                // spans x - 2 to x + 2.
                int x1 = x - (w - 1) / 2;
                int x2 = x + (w - 1) / 2;
                int y1 = y - (h - 1) / 2;
                int y2 = y + (h - 1) / 2;
                int sum = 0;
                int c = 0;
                // Offsets run from -(w - 1) / 2 up to (w - 1) / 2 - 1. For w = 5 that is -2 to 1,
                // which reads pattern columns 0 to 3.
                for (int a = -(w - 1) / 2; a < (w - 1) / 2; a++)
                {
                    for (int b = -(h - 1) / 2; b < (h - 1) / 2; b++)
                    {
                        // The test depends only on x and y, so a border pixel gets 0 for the whole
                        // window. Because the offsets stop one short of x2, the largest column
                        // read is x2 - 1, which stays inside the image even when x2 equals W.
                        if ((x1 >= 0) && (x2 <= W) && (y1 >= 0) && (y2 <= H))
                        {
                            // Grey is the integer mean of R, G and B; (10,20,31) gives 61 / 3 =
                            // 20.
                            int signal = (bm.GetPixel(x + a, y + b).R + bm.GetPixel(x + a, y + b).G +
                                bm.GetPixel(x + a, y + b).B) / 3;
                            int sig = (pattern.GetPixel(a + (w - 1) / 2, b + (h - 1) / 2).R + pattern.GetPixel(a + (w - 1) / 2, b + (h - 1) / 2).G +
                                pattern.GetPixel(a + (w - 1) / 2, b + (h - 1) / 2).B) / 3;
                            // Each product is at most 255 * 255 = 65025, so the int sum can wrap
                            // after roughly 33,000 full-white terms.
                            sum += signal * sig;
                            c += 1;
                        }
                    }
                }
                output[x, y] = sum;
            }
        }
        return output;
    }

    /// <summary>
    /// Average position of the pixels whose R, G, B components are each 
    /// more ("m") or less ("l") than the R, G, B parameter, as given 
    /// by the operand string
    /// </summary>
    public static Point findProbe(Bitmap bm, int r, int g, int b, string op)
    {
        // op must be exactly three letters, each "m" or "l" in either case, applying to R, G and B
        // in that order.
        Exception x = new Exception("Invalid operand format");
        int size = 5000;
        Queue x_queue = new Queue(size);
        Queue y_queue = new Queue(size);
        int width = bm.Width;
        int height = bm.Height;
        if (op.Length != 3)
            throw x;
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                // extract the R, G, B components of the pixel
                Color clr = bm.GetPixel(i, j);
                bool[] passed = new bool[3];
                bool[] more = new bool[3];
                // op is parsed again for every pixel, so an invalid letter throws at the first
                // pixel. On a zero-size bitmap, a bad three-letter op is never detected.
                for (int k = 0; k < 3; k++)
                {
                    if (op.Substring(k, 1).ToLower().Equals("m"))
                        more[k] = true;
                    else if (op.Substring(k, 1).ToLower().Equals("l"))
                        more[k] = false;
                    else
                        throw x;
                }
                for (int k = 0; k < 3; k++)
                {
                    int val = 0; int limit = 0;
                    switch (k)
                    {
                        case 0:
                            val = clr.R;
                            limit = r;
                            break;
                        case 1:
                            val = clr.G;
                            limit = g;
                            break;
                        case 2:
                            val = clr.B;
                            limit = b;
                            break;
                    }
                    // Both comparisons are strict, so a channel exactly equal to its limit fails
                    // either way. With op "mlm" and limits (200,80,200), pixel (210,60,220) passes
                    // and (200,60,220) fails.
                    if (more[k])
                        passed[k] = (val > limit);
                    else 
                        passed[k] = (val < limit);
                }

                if (passed[0] && passed[1] && passed[2])
                {
                    x_queue.Enqueue(i); y_queue.Enqueue(j);
                }
            }
        }
        // The mean uses truncating integer division; matches at x = 3 and x = 4 give 7 / 2 = 3.
        // With no matches the result is (0,0), which cannot be told apart from a single match at
        // the origin.
        int xp = 0; int yp = 0;
        int size2 = x_queue.Count;
        while (x_queue.Count != 0)
        {
            xp += (int)x_queue.Dequeue();
            yp += (int)y_queue.Dequeue();
        }
        if (size2 > 0)
        {
            xp /= size2;
            yp /= size2;
        }

        return new Point(xp, yp);
    }

    /// <summary>
    /// Average position of the pixels whose R, G, B components are each 
    /// more ("m") or less ("l") than the R, G, B parameter, as given 
    /// by the operand string
    /// </summary>
    public static Point findProbe2(Bitmap bm, int r, int g, int b, string op)
    {
        Exception x = new Exception("Invalid operand format");
        int size = 5000;
        Queue x_queue = new Queue(size);
        Queue y_queue = new Queue(size);
        int width = bm.Width;
        int height = bm.Height;

        // Same rule as findProbe, but op must match exactly in lower case. Any other value throws
        // before the scan begins, even for an empty bitmap.
        if (op.Equals("mmm"))
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Color clr = bm.GetPixel(i, j);
                    if (clr.R > r && clr.G > g && clr.B > b)
                    {
                        x_queue.Enqueue(i); y_queue.Enqueue(j);
                    }
                }
            }
        else if (op.Equals("mml"))
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Color clr = bm.GetPixel(i, j);
                    if (clr.R > r && clr.G > g && clr.B < b)
                    {
                        x_queue.Enqueue(i); y_queue.Enqueue(j);
                    }
                }
            }
        else if (op.Equals("mlm"))
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Color clr = bm.GetPixel(i, j);
                    if (clr.R > r && clr.G < g && clr.B > b)
                    {
                        x_queue.Enqueue(i); y_queue.Enqueue(j);
                    }
                }
            }
        else if (op.Equals("mll"))
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Color clr = bm.GetPixel(i, j);
                    if (clr.R > r && clr.G < g && clr.B < b)
                    {
                        x_queue.Enqueue(i); y_queue.Enqueue(j);
                    }
                }
            }
        else if (op.Equals("lmm"))
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Color clr = bm.GetPixel(i, j);
                    if (clr.R < r && clr.G > g && clr.B > b)
                    {
                        x_queue.Enqueue(i); y_queue.Enqueue(j);
                    }
                }
            }
        else if (op.Equals("lml"))
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Color clr = bm.GetPixel(i, j);
                    if (clr.R < r && clr.G > g && clr.B < b)
                    {
                        x_queue.Enqueue(i); y_queue.Enqueue(j);
                    }
                }
            }
        else if (op.Equals("llm"))
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Color clr = bm.GetPixel(i, j);
                    if (clr.R < r && clr.G < g && clr.B > b)
                    {
                        x_queue.Enqueue(i); y_queue.Enqueue(j);
                    }
                }
            }
        else if (op.Equals("lll"))
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Color clr = bm.GetPixel(i, j);
                    if (clr.R < r && clr.G < g && clr.B < b)
                    {
                        x_queue.Enqueue(i); y_queue.Enqueue(j);
                    }
                }
            }
        else
            throw x;
        int xp = 0; int yp = 0;
        int size2 = x_queue.Count;
        while (x_queue.Count != 0)
        {
            xp += (int)x_queue.Dequeue();
            yp += (int)y_queue.Dequeue();
        }
        if (size2 > 0)
        {
            xp /= size2;
            yp /= size2;
        }

        return new Point(xp, yp);
    }

    /// <summary>
    /// Average position of the pixels whose summed difference between 
    /// their R, G, B components and the R, G, B parameter is smaller 
    /// than the distant parameter
    /// </summary>
    public static Point findProbe3(Bitmap bm, int r, int g, int b, int distant)
    {
        int size = 5000;
        Queue x_queue = new Queue(size);
        Queue y_queue = new Queue(size);
        int width = bm.Width;
        int height = bm.Height;

        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                Color clr = bm.GetPixel(i, j);
                // The distance is the sum of absolute channel differences. With target (200,30,30)
                // and distant 40, pixel (190,45,40) scores 10 + 15 + 10 = 35 and matches.
                if (Math.Abs(clr.R - r) + Math.Abs(clr.G - g) + Math.Abs(clr.B - b) < distant)
                {
                    x_queue.Enqueue(i); y_queue.Enqueue(j);
                }
            }
        }

        int xp = 0; int yp = 0;
        int size2 = x_queue.Count;
        while (x_queue.Count != 0)
        {
            xp += (int)x_queue.Dequeue();
            yp += (int)y_queue.Dequeue();
        }
        if (size2 > 0)
        {
            xp /= size2;
            yp /= size2;
        }

        return new Point(xp, yp);
    }

    /// <summary>
    /// Average position of the pixels whose summed difference between 
    /// their R, G, B components and the R, G, B parameter is smaller 
    /// than the distant parameter
    /// </summary>
    public static Point findProbe4(Bitmap bm, int r, int g, int b, int distant)
    {
        int width = bm.Width;
        int height = bm.Height;
        // use int[]
        int[] x_queue = new int[width * height];
        // The arrays are sized to hold every pixel so no match can overflow them. i counts matches
        // and is the next free slot.
        int[] y_queue = new int[width * height];
        int i = 0;

        for (int i0 = 0; i0 < width; i0++)
        {
            for (int j = 0; j < height; j++)
            {
                Color clr = bm.GetPixel(i0, j);
                if (Math.Abs(clr.R - r) + Math.Abs(clr.G - g) + Math.Abs(clr.B - b) < distant)
                {
                    x_queue[i] = i0; y_queue[i++] = j;
                }
            }
        }

        int xp = 0; int yp = 0;
        int size2 = i;
        // use array counter instead of Dequeu(), loop is better
        for (int j = 0; j < i; j ++)
        {
            xp += x_queue[j];
            yp += y_queue[j];
        }
        if (size2 > 0)
        {
            xp /= size2;
            yp /= size2;
        }

        return new Point(xp, yp);
    }

    /// <summary>
    /// Number of pixel in a color range such that the difference between 
    /// its R, G, B components and the R, G, B parameter must be smaller 
    /// than the distant parameter; those pixels are marked yellow.
    /// Return the gravity point of all those pixels.
    /// </summary>
    public static Point findProbe5(ref Bitmap bm, int r, int g, int b, int distant)
    {
        int width = bm.Width;
        int height = bm.Height;
        int[] x_queue = new int[width * height];
        int[] y_queue = new int[width * height];
        int i = 0;

        for (int i0 = 0; i0 < width; i0++)
        {
            for (int j = 0; j < height; j++)
            {
                Color clr = bm.GetPixel(i0, j);
                if (Math.Abs(clr.R - r) + Math.Abs(clr.G - g) + Math.Abs(clr.B - b) < distant)
                {
                    x_queue[i] = i0; y_queue[i++] = j;
                }
            }
        }

        int xp = 0; int yp = 0;
        int size2 = i;
        for (int j = 0; j < i; j++)
        {
            // Painting happens only after the scan, so the yellow pixels cannot affect which
            // pixels matched.
            bm.SetPixel(x_queue[j], y_queue[j], Color.Yellow);
            xp += x_queue[j];
            yp += y_queue[j];
        }
        if (size2 > 0)
        {
            xp /= size2;
            yp /= size2;
        }

        return new Point(xp, yp);
    }

    /// <summary>
    /// Number of pixel in a color range such that the difference between 
    /// its R, G, B components and the R, G, B parameter must be smaller 
    /// than the distant parameter.
    /// Return the gravity point of those pixels that lie near the gravity 
    /// point of all of them; those pixels are marked yellow.
    /// </summary>
    public static Point findProbe6(ref  Bitmap bm, int r, int g, int b, int distant, int grid)
    {
        int width = bm.Width;
        int height = bm.Height;
        int[] x_queue = new int[width * height];
        int[] y_queue = new int[width * height];
        int i = 0;

        for (int i0 = 0; i0 < width; i0++)
        {
            for (int j = 0; j < height; j++)
            {
                Color clr = bm.GetPixel(i0, j);
                if (Math.Abs(clr.R - r) + Math.Abs(clr.G - g) + Math.Abs(clr.B - b) < distant)
                {
                    x_queue[i] = i0; y_queue[i++] = j;
                }
            }
        }

        int xp = 0; int yp = 0;
        int size2 = i;
        for (int j = 0; j < i; j++)
        {
            xp += x_queue[j];
            yp += y_queue[j];
        }
        if (size2 > 0)
        {
            xp /= size2;
            yp /= size2;
        }

        int cl_xp = 0; int cl_yp = 0;
        int size3 = 0;
        for (int j = 0; j < i; j++)
        {
            // The second pass keeps only matches strictly inside a box around the first mean; with
            // xp = 100 that is x from 65 to 135. The returned point averages only those, which
            // discounts stray matches far from the main cluster. If none fall inside, the result
            // is (0,0).
            if (x_queue[j] > xp - 36 && x_queue[j] < xp - 36 + 72 &&
                y_queue[j] > yp - 36 && y_queue[j] < yp - 36 + 72)
            {
                bm.SetPixel(x_queue[j], y_queue[j], Color.Yellow);
                cl_xp += x_queue[j];
                cl_yp += y_queue[j];
                size3 += 1;
            }
        }
        if (size3 > 0)
        {
            cl_xp /= size3;
            cl_yp /= size3;
        }

        return new Point(cl_xp, cl_yp);
    }

    public static unsafe Point findProbe7(ref  Bitmap bm, int r, int g, int b, int distant, int grid)
    {
        int width = bm.Width;
        int height = bm.Height;
        int[] x_queue = new int[width * height];
        int[] y_queue = new int[width * height];
        int i = 0;
        int xp = 0;
        int yp = 0;
        // Locking as Format24bppRgb gives three bytes per pixel whatever the source format, which
        // the pointer stepping below relies on.
        BitmapData bmData = bm.LockBits(new Rectangle(0, 0, width, height),
            ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
        int dataWidth = bmData.Stride;
        IntPtr dataStart = bmData.Scan0;
        unsafe
        {
            byte* currentLinePtr = (byte*)(void*)dataStart;

            for (int j = 0; j < height; j++)
            {
                // Stride can include row padding, so each row's start is computed from Scan0
                // rather than carried on from the previous row.
                currentLinePtr = (byte*)(void*)dataStart + j * dataWidth;
                for (int i0 = 0; i0 < width; i0++)
                {
                    // bitmap format is BGR, not RGB
                    if (Math.Abs((*(currentLinePtr + 2) - r)) +
                        Math.Abs((*(currentLinePtr + 1) - g)) +
                        Math.Abs((*(currentLinePtr + 0) - b))
                        < distant)
                    {
                        x_queue[i] = i0;
                        y_queue[i++] = j;
                    }
                    // Moves to the next pixel's three bytes.
                    currentLinePtr += 3;
                }
            }
        }
        int size2 = i;
        // use array counter instead of Dequeu(), loop is better
        for (int j = 0; j < i; j++)
        {
            xp += x_queue[j];
            yp += y_queue[j];
        }
        if (size2 > 0)
        {
            xp /= size2;
            yp /= size2;
        }
        int cl_xp = 0; int cl_yp = 0;

        unsafe
        {
            byte* currentLinePtr = (byte*)(void*)dataStart;

            int size3 = 0;
            for (int j = 0; j < i; j++)
            {
                // Same box filter as findProbe6, but matched pixels are not painted.
                if (x_queue[j] > xp - 36 && x_queue[j] < xp - 36 + 72 &&
                    y_queue[j] > yp - 36 && y_queue[j] < yp - 36 + 72)
                {
                    cl_xp += x_queue[j];
                    cl_yp += y_queue[j];
                    size3 += 1;
                }
            }
            if (size3 > 0)
            {
                cl_xp /= size3;
                cl_yp /= size3;
            }
        }
        // unlock it only once;
        bm.UnlockBits(bmData);

        return new Point(cl_xp, cl_yp);
    }
}
