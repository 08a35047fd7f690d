/*
 * Reduces repeated echo-index samples per grid cell to one thickness each, then draws the grid as
 * stacked parallelogram bars with a colour scale. calThick stores its result in thick. The
 * DrawChart overloads render into a fresh bitmap that becomes the picture box image; scale255
 * records the grid maximum in max for the scale labels. The scroll bars shift the drawing origin,
 * and their handlers redraw thick with the saved colour map once calThick has run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace CG_Module
{
	public class OutputWindow : UserControl
    {
       /// <summary>
       /// Valid values for the cmap arguments; any other value makes calColor throw.
       /// </summary>
       public const int COLORMAP_DEFAULT = 0;
       public const int COLORMAP_GRAY = 1;
       public const int COLORMAP_JET = 2;
       public const int COLORMAP_INVERTJET = 3;

        /// <summary>
        /// Last colour map drawn, reused by the scroll handlers.
        /// </summary>
        int save_cmap;

        private PictureBox optWorkSpace;
        /// <summary>
        /// Replaced with a new bitmap on every draw and assigned to the picture box image; the
        /// image it replaces is released.
        /// </summary>
        Bitmap _backbuffer;
        /// <summary>
        /// Scroll scale: each scrollbar unit away from 50 moves the chart 1000 / 100 = 10 pixels.
        /// Value 0 shifts it 500 pixels one way, and 100 shifts it 500 pixels the other.
        /// </summary>
        int totalSizeX=1000;
        int totalSizeY=1000;
        /// <summary>
        /// Largest grid value from the last scale255 call; the colour-bar labels read it.
        /// </summary>
        double max;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private readonly System.ComponentModel.Container components = null;
        private HScrollBar hsb;
        private VScrollBar vsb;
        /// <summary>
        /// Grid from the last calThick call. The scroll handlers redraw it, and draw nothing while it
        /// is still null.
        /// </summary>
        double[,] thick;

        public OutputWindow()
		{	
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
            this.optWorkSpace = new System.Windows.Forms.PictureBox();
            this.hsb = new System.Windows.Forms.HScrollBar();
            this.vsb = new System.Windows.Forms.VScrollBar();
            this.SuspendLayout();
            // 
            // optWorkSpace
            // 
            this.optWorkSpace.Location = new System.Drawing.Point(0, 0);
            this.optWorkSpace.Name = "optWorkSpace";
            this.optWorkSpace.Size = new System.Drawing.Size(560, 320);
            this.optWorkSpace.TabIndex = 0;
            this.optWorkSpace.TabStop = false;
            // 
            // hsb
            // 
            this.hsb.Location = new System.Drawing.Point(0, 320);
            this.hsb.Name = "hsb";
            this.hsb.Size = new System.Drawing.Size(560, 16);
            this.hsb.TabIndex = 1;
            this.hsb.Value = 50;
            this.hsb.ValueChanged += new System.EventHandler(this.hsb_ValueChanged);
            this.hsb.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hsb_Scroll);
            // 
            // vsb
            // 
            this.vsb.Location = new System.Drawing.Point(560, 0);
            this.vsb.Name = "vsb";
            this.vsb.Size = new System.Drawing.Size(16, 320);
            this.vsb.TabIndex = 2;
            this.vsb.Value = 50;
            this.vsb.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vsb_Scroll);
            // 
            // OutputWindow
            // 
            this.Controls.Add(this.vsb);
            this.Controls.Add(this.hsb);
            this.Controls.Add(this.optWorkSpace);
            this.Name = "OutputWindow";
            this.Size = new System.Drawing.Size(576, 336);
            this.ResumeLayout(false);

        }
		#endregion
         
        /// <summary>
        /// Scales each cell to 0..255 relative to the grid maximum. Example: with max 2.0, a cell
        /// of 0.5 becomes (int)(0.25 × 255) = 63. A max of 0 is replaced by 1, so an all-zero grid
        /// maps to zeros instead of dividing by zero. An empty grid throws at val[0,0].
        /// </summary>
        private int[,] scale255(double[,] val)
        {
            int[,] c = new int[val.GetLength(0),val.GetLength(1)];
            max = val[0,0];
            for (int i = 0; i < val.GetLength(0); i++)
            {
                for (int j = 0; j < val.GetLength(1); j++)
                {
                    if (val[i, j] > max)
                        max = val[i, j];
                }
            }
            if (max == 0)
                max = 1;
            for (int i = 0; i < val.GetLength(0); i++)
            {
                for (int j = 0; j < val.GetLength(1); j++)
                {
                    c[i, j] =(int)(val[i, j] / max * 255);

                }
            }

           return c;
        }
        /// <summary>
        /// Complements each channel at full opacity; used for text against the background and for
        /// highlights.
        /// </summary>
        private Color invColor(Color c)
        {
            return Color.FromArgb(255-c.R,255-c.G,255-c.B);
        }
        /// <summary>
        /// Maps 0..255 to a colour. The default map runs blue to red to green: 0 gives (0,0,254),
        /// 127 gives (254,0,0) and 255 gives (1,254,0). Values outside 0..255 produce channel
        /// values that Color.FromArgb rejects with an exception.
        /// </summary>
        private Color calColor(int val, int colorMap)
        {
            int RED, GREEN, BLUE;
            if (colorMap == COLORMAP_DEFAULT)
            {
                if (val < 128)
                {
                    RED = val * 2;
                    GREEN = 0;
                    BLUE = (127 - val) * 2;
                }
                else
                {
                    RED = 255 - (val - 128) * 2;
                    GREEN = (val - 128) * 2;
                    BLUE = 0;
                }


            }
            else if (colorMap == COLORMAP_GRAY)//gray
            {
                RED = val;
                GREEN = val;
                BLUE = val;

            }
            else if(colorMap == COLORMAP_JET || colorMap == COLORMAP_INVERTJET)
            {
            	// The value is flipped, so high input lands at the blue end. Input 255 becomes 0
            	// and gives (0,0,127); input 0 becomes 255 and gives (128,0,0).
            	val = 255 - val;
			    if(val < 32)
			    {
				    RED = 0;
				    GREEN = 0;
				    BLUE = (int)((double)val/31.0 * 127.0 + 127.0);
			    }
			    else if(val < 96)
			    {
				    RED = 0;
				    GREEN = (int)((double)(val-32)/63.0 * 255.0);
				    BLUE = 255;
			    }
			    else if(val < 160)
			    {
				    RED = (int)((double)(val-96)/63.0 * 255.0);
				    GREEN = 255;
				    BLUE = 255 - (int)((double)(val-96)/63.0 * 255.0);
			    }
			    else if(val < 224)
			    {
				    RED = 255;
				    GREEN = 255 - (int)((double)(val-160)/63.0 * 255.0);
				    BLUE = 0;
			    }
			    else
			    {
				    RED = 255 - (int)((double)(val-224)/31.0 * 127.0);
				    GREEN = 0;
				    BLUE =0;
			    }

                // The inverted map is the complement of the jet colour for the same input.
                if (colorMap == COLORMAP_INVERTJET)
                {
                    RED = 255 - RED;
                    GREEN = 255 - GREEN;
                    BLUE = 255 - BLUE;
             
                }
            }
            else
            {
                throw new Exception("Invalid Colormap");
            }


            return Color.FromArgb(RED, GREEN, BLUE);
          
        }
        /// <summary>
        /// Draws on screen and into the back buffer at once, then keeps the buffer as the image so
        /// later repaints show the chart.
        /// </summary>
        public void DrawChart( Color bg,int cmap,double[,] val)
        {
            
            Graphics objGraphics;
            Graphics objGraphicsBitmap;

            objGraphics = optWorkSpace.CreateGraphics();
            _backbuffer = new Bitmap(optWorkSpace.Size.Width, optWorkSpace.Size.Height);
            objGraphicsBitmap = Graphics.FromImage(_backbuffer);
            DrawChart(ref objGraphics,ref objGraphicsBitmap,bg,cmap,val);
            objGraphics.Dispose();
            objGraphicsBitmap.Dispose();
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Draws only into the back buffer. pt picks the cell to highlight: pt.X is the 1-based row
        /// and pt.Y the 1-based column, and (-1,-1) means no highlight. top selects a cross on the
        /// top face rather than an inverted bar.
        /// </summary>
        public void DrawChart(Color bg, int cmap, double[,] val, Point pt,bool top)
        {
            Graphics objGraphicsBitmap;

            _backbuffer = new Bitmap(optWorkSpace.Size.Width, optWorkSpace.Size.Height);
            objGraphicsBitmap = Graphics.FromImage(_backbuffer);
            DrawChart_Buffer( ref objGraphicsBitmap, bg, cmap, val, pt,top);
            objGraphicsBitmap.Dispose();
        }

        void DrawChart(ref Graphics objGraphics,ref Graphics objGraphicsBitmap,  Color bg, int cmap,double[,] val)
        {
            
            save_cmap = cmap;

            objGraphics.Clear(bg);
            objGraphicsBitmap.Clear(bg);
            int col = 0;
            SolidBrush brush;
            int[,] val2 = scale255(val);
            int col_len = val2.GetLength(0);
            int row_len = val2.GetLength(1);
            // Centres the grid, assuming about 18 px per column, moves it 30 px left, then
            // subtracts the scroll offset. Example: width 576 with 20 columns gives (576 − 360) /
            // 2 − 30 = 78 at hsb 50, and −22 at hsb 60.
            int strX = (this.Size.Width - 18 * col_len) / 2 - 30 - (int)(((double)hsb.Value - 50) * (double)totalSizeX / 100);
            // Vertical counterpart with 10 px per row.
            int strY = (this.Size.Height - 10 * row_len) / 2 - (int)(((double)vsb.Value - 50) * (double)totalSizeY / 100);

            // i is 1-based because it drives both the 5 px per row sideways shear and the 10 px
            // row step; the data index is i − 1.
            for (int i = 1; i <= row_len; i++)
            {
                Point pt1 = new Point(20, 20);
                Point pt2 = new Point(40, 20);
                Point pt3 = new Point(45, 30);
                Point pt4 = new Point(25, 30);
                Point[] pts = { pt1, pt2, pt3, pt4 };

                objGraphics.SmoothingMode = SmoothingMode.AntiAlias;
                objGraphicsBitmap.SmoothingMode = SmoothingMode.AntiAlias;
               
                // j steps 13 px per column, and j / 13 recovers the column index.
                for (int j = 0; j < col_len * 13; j += 13)
                {
                    // The four points form a bar's top face: a 10 px top edge, with the bottom
                    // edge 3 px to the right and 5 px lower.
                    pts[0].X = strX + j + i * 5;
                    pts[1].X = strX + j + 10 + i * 5;
                    pts[2].X = strX + j + 13 + i * 5;
                    pts[3].X = strX + j + 3 + i * 5;
                    pts[0].Y = strY + 10 * i;
                    pts[1].Y = strY + 10 * i;
                    pts[2].Y = strY + 5 + 10 * i;
                    pts[3].Y = strY + 5 + 10 * i;

                    col = val2[j / 13, i - 1];
                    brush = new SolidBrush(calColor(col, cmap));
                    // Bar height is 0..50 layers; for example, a scaled 128 gives 25. Zero becomes
                    // one layer so that empty cells still show a face.
                    col = (int)((double)col / 255.0 * 50);
                    if (col == 0)
                        col = 1;

                    // Each layer repaints the face 1 px higher. Lower layers are hatched to form
                    // the bar body, and only the last layer is solid, forming the top.
                    for (int k = 0; k < col; k++)
                    {
                        // Row numbers are drawn beside the first column, and column numbers under
                        // the last row, once per bar.
                        if (k == 0 && j == 0){
                                objGraphics.DrawString(Convert.ToString(i), new Font("Tahoma", 6), new SolidBrush(invColor(bg)), pts[0].X - 15, pts[0].Y - 2);
                                objGraphicsBitmap.DrawString(Convert.ToString(i), new Font("Tahoma", 6), new SolidBrush(invColor(bg)), pts[0].X - 15, pts[0].Y - 2);
                        }
                        if (k == 0 && i == row_len){
                                objGraphics.DrawString(Convert.ToString(j / 13 + 1), new Font("Tahoma", 6), new SolidBrush(invColor(bg)), pts[0].X + 4, pts[0].Y + 10);
                                objGraphicsBitmap.DrawString(Convert.ToString(j / 13 + 1), new Font("Tahoma", 6), new SolidBrush(invColor(bg)), pts[0].X + 4, pts[0].Y + 10);
                        }
                        if (k == col - 1)
                        {

                            objGraphics.FillPolygon(brush, pts);
                            objGraphicsBitmap.FillPolygon(brush, pts);
                        }
                        else
                        {
                            objGraphics.FillPolygon(new HatchBrush(HatchStyle.SmallGrid, brush.Color), pts);
                            objGraphicsBitmap.FillPolygon(new HatchBrush(HatchStyle.SmallGrid, brush.Color), pts);
                        }

                        for (int l = 0; l < pts.Length; l++)
                            pts[l].Y -= 1;
                    }

                }
            }
            // Clears a strip 85 px wide on the right before drawing the colour bar and labels
            // there.
            objGraphicsBitmap.FillRectangle(new SolidBrush(bg), this.Size.Width-85, 0, this.Size.Width, this.Size.Height);
            objGraphics.FillRectangle(new SolidBrush(bg), this.Size.Width-85, 0, this.Size.Width, this.Size.Height);
            // One line per colour index, with 0 at y = 20 and 255 at y = 275.
            for (int i = 0; i < 256; i++)
            {

                objGraphics.DrawLine(new Pen(new SolidBrush(calColor(i,cmap)), 1), this.Size.Width-45,20 + i, this.Size.Width-55, 20 + i);
                objGraphicsBitmap.DrawLine(new Pen(new SolidBrush(calColor(i,cmap)), 1), this.Size.Width-45,20 + i, this.Size.Width-55, 20 + i);
            }
            for (int i = 0; i <= 256; i += 32)
            {
                // Labels every 32 indices show i / 256 × max × 100. Example: max 0.05 at i = 128
                // gives 2.500, and the last label, at i = 256, shows max × 100.
                double scaleVal = (double)i / 256.0 * max * 100;
                objGraphics.DrawString(scaleVal.ToString("###0.000"), new Font("Tahoma", 6), new SolidBrush(invColor(bg)), this.Size.Width -40,  17 + i);
                objGraphicsBitmap.DrawString(scaleVal.ToString("###0.000"), new Font("Tahoma", 6), new SolidBrush(invColor(bg)), this.Size.Width - 40, 17 + i);
            }


            objGraphics.DrawString("cm", new Font("Tahoma", 6), new SolidBrush(invColor(bg)), this.Size.Width - 55 , 281);
            objGraphicsBitmap.DrawString("cm", new Font("Tahoma", 6), new SolidBrush(invColor(bg)), this.Size.Width - 55,  281);
            objGraphics.DrawString("Thickness scale", new Font("Tahoma", 6), new SolidBrush(invColor(bg)), this.Size.Width - 75,  5);
            objGraphicsBitmap.DrawString("Thickness scale", new Font("Tahoma", 6), new SolidBrush(invColor(bg)), this.Size.Width - 75, 5);
            Image old = optWorkSpace.Image;
            optWorkSpace.Image = _backbuffer;
            if (old != null) old.Dispose();
        }
        /// <summary>
        /// Same layout as the on-screen drawing, but draws only into the bitmap and adds the cell
        /// highlight.
        /// </summary>
        void DrawChart_Buffer( ref Graphics objGraphicsBitmap,  Color bg, int cmap,double[,] val,Point pt,bool top)
        {

            save_cmap = cmap;
            objGraphicsBitmap.Clear(bg);
            int col = 0;
            SolidBrush brush;
            int[,] val2 = scale255(val);
            int col_len = val2.GetLength(0);
           
            int row_len = val2.GetLength(1);
            int strX = (this.Size.Width - 18 * col_len) / 2 - 30 - (int)(((double)hsb.Value - 50) * (double)totalSizeX / 100);
            int strY = (this.Size.Height - 10 * row_len) / 2 - (int)(((double)vsb.Value - 50) * (double)totalSizeY / 100);

            for (int i = 1; i <= row_len; i++)
            {
                Point pt1 = new Point(20, 20);
                Point pt2 = new Point(40, 20);
                Point pt3 = new Point(45, 30);
                Point pt4 = new Point(25, 30);
                Point[] pts = { pt1, pt2, pt3, pt4 };
               
                objGraphicsBitmap.SmoothingMode = SmoothingMode.AntiAlias;
  
                for (int j = 0; j < col_len * 13; j += 13)
                {
                    pts[0].X = strX + j + i * 5;
                    pts[1].X = strX + j + 10 + i * 5;
                    pts[2].X = strX + j + 13 + i * 5;
                    pts[3].X = strX + j + 3 + i * 5;
                    pts[0].Y = strY + 10 * i;
                    pts[1].Y = strY + 10 * i;
                    pts[2].Y = strY + 5 + 10 * i;
                    pts[3].Y = strY + 5 + 10 * i;
                 
                    
                    col = val2[j / 13, i - 1];
                    brush = new SolidBrush(calColor(col, cmap));
                    col = (int)((double)col / 255.0 * 50);
                  
                    // When top is false, the whole selected bar, body and face, is drawn in the
                    // complement of its colour.
                    if (pt.X == i && pt.Y == j / 13 + 1 && pt.X >= 0 && pt.Y >= 0 && !top)
                        brush = new SolidBrush(invColor(brush.Color));

                    if (col == 0)
                        col = 1;

                    for (int k = 0; k < col; k++)
                    {
                        if (k == 0 && j == 0)
                            objGraphicsBitmap.DrawString(Convert.ToString(i), new Font("Tahoma", 6), new SolidBrush(invColor(bg)), pts[0].X - 15, pts[0].Y - 2);

                        if (k == 0 && i == row_len)
                            objGraphicsBitmap.DrawString(Convert.ToString(j / 13 + 1), new Font("Tahoma", 6), new SolidBrush(invColor(bg)), pts[0].X + 4, pts[0].Y + 10);

                        if (k == col - 1)
                        {

                            objGraphicsBitmap.FillPolygon(brush, pts);
                            // When top is true, the bar keeps its colour and both diagonals of its
                            // top face are drawn 2 px wide in the complement colour.
                            if(pt.X == i && pt.Y == j / 13 + 1 && pt.X >= 0 && pt.Y >= 0)
                            {
                                if(top)
                                {
                                    objGraphicsBitmap.DrawLine(new Pen(new SolidBrush(invColor(brush.Color)), 2), pts[0],pts[2]);
                                    objGraphicsBitmap.DrawLine(new Pen(new SolidBrush(invColor(brush.Color)), 2), pts[1], pts[3]);   
                                }
        
                            }
                       
                           
                        }
                        else
                        {
                            objGraphicsBitmap.FillPolygon(new HatchBrush(HatchStyle.SmallGrid, brush.Color), pts);
                        }

                        for (int l = 0; l < pts.Length; l++)
                            pts[l].Y -= 1;
                    }

                }
            }
            objGraphicsBitmap.FillRectangle(new SolidBrush(bg), this.Size.Width - 85, 0, this.Size.Width, this.Size.Height);
            for (int i = 0; i < 256; i++)
            {

                objGraphicsBitmap.DrawLine(new Pen(new SolidBrush(calColor(i,cmap)), 1), this.Size.Width - 45, 20 + i, this.Size.Width - 55, 20 + i);
            }
            for (int i = 0; i <= 256; i += 32)
            {
                double scaleVal = (double)i / 256.0 * max * 100;
                objGraphicsBitmap.DrawString(scaleVal.ToString("###0.000"), new Font("Tahoma", 6), new SolidBrush(invColor(bg)), this.Size.Width - 40, 17 + i);
            }


            objGraphicsBitmap.DrawString("cm", new Font("Tahoma", 6), new SolidBrush(invColor(bg)), this.Size.Width - 55, 281);
            objGraphicsBitmap.DrawString("Thickness scale", new Font("Tahoma", 6), new SolidBrush(invColor(bg)), this.Size.Width - 75, 5);
            
            Image old = optWorkSpace.Image;
            optWorkSpace.Image = _backbuffer;
            if (old != null) old.Dispose();
        }

        /// <summary>
        /// th[i,j,*] holds thItr[i,j] echo indices for each cell. The first thItr entries are
        /// sorted in place, which changes the caller's array, and then averaged from index floor(n
        /// × 0.25) to floor(n × 0.75) inclusive. Example: n = 8 averages indices 2 to 6, five
        /// values. With n = 0 the loop still reads th[i,j,0] and divides by 1.
        /// </summary>
        public double[,] calThick(int[,,] th,int[,] thItr,double sonicSpd,double timeDelay,double sampling_rate)
        {
            double[,] Tval = new double[th.GetLength(0), th.GetLength(1)];
            for (int i = 0; i < Tval.GetLength(0); i++)
            {
                for (int j = 0; j < Tval.GetLength(1); j++)
                {
                    int p = 0;
                    int q;
                    for (; p < thItr[i, j] - 1; p++)
                    {
                        q = p + 1;
                        for (; q < thItr[i, j]; q++)
                        {
                            if (th[i, j, p] > th[i, j, q])
                                swap(ref th[i, j, p], ref th[i, j, q]);
                        }
                    }
                    double sum = 0;
                    int ct = 0;
                    for (int k = (int)(thItr[i, j] * 0.25); k <= (int)(thItr[i, j] * 0.75); k++)
                    {
                        sum += th[i, j, k];
                        ct++;
                    }
                    Tval[i, j] = sum / ct;
                }
            }
            for (int i = 0; i < Tval.GetLength(0); i++)
            {
                for (int j = 0; j < Tval.GetLength(1); j++)
                {
                    // Same round-trip formula as the waveform analyser: sample index over sampling
                    // rate, minus the delay, times speed, halved. Negative results are clamped to
                    // 0, which keeps scale255 and the bar heights non-negative.
                    Tval[i, j] = sonicSpd * (Tval[i, j] / sampling_rate - timeDelay) / 2.0;
                    if (Tval[i, j] < 0)
                        Tval[i, j] = 0;
                }
            }
            // Kept so that the scroll handlers can redraw without new data.
            thick = Tval;
            return Tval;
        }
        public void setBg(Color c)
        {
            this.optWorkSpace.BackColor = c;
        }

        public void setBitmap(Bitmap bm)
        {
            // The thumbnail is always 1.5 times the box height wide, 480 × 320 at the default
            // size, whatever the source image's proportions.
            Image old = this.optWorkSpace.Image;
            this.optWorkSpace.Image = bm.GetThumbnailImage(this.optWorkSpace.Height / 2 * 3, this.optWorkSpace.Height, null, IntPtr.Zero);
            if (old != null) old.Dispose();
        }
        private void swap(ref int a, ref int b)
        {
            int t;
            t = a;
            a = b;
            b = t;
        }

        /// <summary>
        /// Horizontal redraws are driven by ValueChanged instead, so this handler does nothing.
        /// </summary>
        private void hsb_Scroll(object sender, ScrollEventArgs e)
        {
        }

        /// <summary>
        /// The handler is attached after hsb.Value is set to 50, so construction does not trigger a
        /// redraw while thick is still null. Redraws on a black background with no highlight.
        /// </summary>
        private void hsb_ValueChanged(object sender, EventArgs e)
        {
            if (this.thick == null) return;
            DrawChart(Color.Black, save_cmap,this.thick, new Point(-1, -1), true);
        }

        /// <summary>
        /// Only user scrolling raises Scroll, so setting vsb.Value in code does not redraw the
        /// chart.
        /// </summary>
        private void vsb_Scroll(object sender, ScrollEventArgs e)
        {
            if (this.thick == null) return;
            DrawChart(Color.Black, save_cmap, this.thick, new Point(-1, -1), true);
        }

	}

}
