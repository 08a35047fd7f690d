/*
 * Checks GridObj's cell sizing, point lookup, hatching of busy cells and reset.
 */
using System.Drawing;
using WebCam_Capture;
using Xunit;

namespace UltrasonicScanner.Tests
{
    public class GridObjTests
    {
        [Fact]
        public void GridFindsCellsAndHatchesCellsReadMoreThanFourTimes()
        {
            GridObj grid = new GridObj(40, 640, 480);
            // (12, 16) is 480 / 40 rows and 640 / 40 columns; findGrid gives (85 / 40, 130 / 40) =
            // (2, 3), column first.
            Assert.Equal(new Point(12, 16), grid.returnSize());
            Assert.Equal(new Point(2, 3), grid.findGrid(new Point(85, 130)));

            grid.gridArray[1, 2] = 5;
            // With only four readings, row 2, column 0, at (0, 20) in the picture scaled down by
            // four, must stay clear.
            grid.gridArray[2, 0] = 4;
            Bitmap small = new Bitmap(160, 120);
            Graphics.FromImage(small).Clear(Color.White);
            grid.draw(ref small);

            // A cell is 10 px in the picture scaled down by four: row 1, column 2 is hatched.
            Assert.True(Ui.Has(small, Color.Black, new Rectangle(20, 10, 10, 10)));
            Assert.False(Ui.Has(small, Color.Black, new Rectangle(0, 20, 10, 10)));
            Assert.False(Ui.Has(small, Color.Black, new Rectangle(30, 10, 130, 110)));

            grid.signalArray[1, 2, 0] = 7;
            grid.resetData();
            Assert.Equal(0, grid.gridArray[1, 2]);
            Assert.Equal(0, grid.signalArray[1, 2, 0]);
            Assert.Equal(new Point(12, 16), grid.returnSize());
        }
    }
}
