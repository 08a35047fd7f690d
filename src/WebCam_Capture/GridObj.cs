/*
 * Keeps per-cell counts for an image divided into square cells of gridSize pixels, plus up to 100
 * values per cell. draw renders heavily counted cells onto a quarter-scale picture. resetData
 * clears both arrays back to the constructor's dimensions.
 */
using System.Drawing;

namespace WebCam_Capture
{
    public class GridObj
    {
        public int[,] gridArray;
        public int[,,] signalArray;
        private int width = 0;
        private int hight = 0;
        private int gridSize = 0;

        public GridObj(int gridSize, int width, int hight)
        {
            // The first index is the row (hight / gridSize) and the second the column. Integer
            // division drops partial cells, so 100 by 70 with gridSize 20 gives 3 rows and 5
            // columns. A gridSize of 0 throws DivideByZeroException.
            gridArray = new int[hight/gridSize, width/gridSize];
            signalArray = new int[hight/gridSize, width/gridSize, 100];
            this.width = width;
            this.hight = hight;
            this.gridSize = gridSize;
        }

        public Point findGrid(Point grid)
        {
            // Point (130,45) with gridSize 20 maps to (6,2). The column comes first here while the
            // arrays index row first.
            int x = grid.X / gridSize;
            int y = grid.Y / gridSize;
            return new Point(x, y);
        }

        public Point returnSize()
        {
            return new Point(gridArray.GetLength(0), gridArray.GetLength(1));
        }

        public void resetData()
        {
            gridArray = new int[hight / gridSize, width / gridSize];
            signalArray = new int[hight / gridSize, width / gridSize, 100];
        }
        public void draw(ref Bitmap smallPicture)
        {
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(smallPicture);

            for (int i = 0; i < gridArray.GetLength(0); i++)
            {
                for (int j = 0; j < gridArray.GetLength(1); j++)
                {
                    // Cells with a count of 5 or more get a 50% black hatch, drawn at quarter
                    // scale. With gridSize 20, row 2 column 3 becomes a 5-by-5 square at (15,10).
                    if (gridArray[i, j] > 4)
                    {
                        int x = 255 - 32 * (gridArray[i, j] - 1);
                        if (x < 0)
                            x = 0;
                        Color c = Color.FromArgb(x, 255, x);
                        using (System.Drawing.Drawing2D.HatchBrush brush = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Percent50, System.Drawing.Color.Black))
                            g.FillRectangle(brush, (gridSize / 4) * j, (gridSize / 4) * i, gridSize / 4, gridSize / 4);
                    }
                }
            }
            g.Dispose();
        }
    }
}
