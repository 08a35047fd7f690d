using System;
using System.Windows.Forms;
using System.Drawing;

using InstrumentDriverInterop.Ivi;

namespace UT_Module
{
    /// <summary>
    /// Oscilloscope Control
    /// </summary>
    public class Oscilloscope : UserControl
    {
        private System.ComponentModel.IContainer components;
        private WaveFormAnalyzer wfa = new WaveFormAnalyzer();

        //Channel Defines//
        private const string CHAN_0 = "0";
        private const string CHAN_1 = "1";
        private const string CHAN_01 = "0,1";
        private const string CHAN_10 = "1,0";
        //Vertical Coupling Defines//
        private const int COUP_AC = 0;
        private const int COUP_DC = 1;
        //Probe Attenuation Define//
        private const double ATT_1 = 1.0;
        //Draw Grid Defines//
        private const int HOR_GRID_SIZE = 20;
        private const int VER_GRID_SIZE = 20;
        
        //Global Variables//
        private Bitmap _backBuffer;
        private niScope my_niScope;
        private PictureBox OSC;

        //Pen Settings//
        /// <summary>
        /// Green Pen
        /// </summary>
        private Pen PenGreen = new Pen(new SolidBrush(Color.Green), 1);
        /// <summary>
        /// Red Pen
        /// </summary>
        private Pen PenRed = new Pen(new SolidBrush(Color.Red), 1);
        /// <summary>
        /// Blue Pen
        /// </summary>
        private Pen PenBlue = new Pen(new SolidBrush(Color.Blue), 1);
        /// <summary>
        /// Silver Pen
        /// </summary>
        private Pen PenSilver = new Pen(new SolidBrush(Color.Silver), 1);
        /// <summary>
        /// High Light Pen
        /// </summary>
        private Pen PenLime = new Pen(new SolidBrush(Color.Lime), 2);

        private double[] WaveForm;
        private double[] Corr;
        private niScopeWfmInfo[] WaveForm_Info;
        private sbyte[] WaveForm_Bin;
        private double drawScaleChan0 = 1.0;
        private double drawScaleChan1 = 1.0;
        private System.Windows.Forms.Timer Fetch_Timer;
        private System.IO.StreamWriter sw;

        //Acqusiiton Settings//
        /// <summary>
        /// Number of Samples
        /// </summary>
        public int numOfSamples = 800;
        /// <summary>
        /// Vertical Range (Volt)//
        /// </summary>
        public double range = 10.0;
        /// <summary>
        /// Vertical Offset (Volt)
        /// </summary>
        public double offset = 0.0;
        /// <summary>
        /// Trigger Level (Percent)
        /// </summary>
        public double trig_level = 0.5;
        /// <summary>
        /// Sampling Rate (Hertz)
        /// </summary>
        public double sampling_rate = 20E6;
       
        private int maxCorr = 0;
        /// <summary>
        /// Correlation Threshold
        /// </summary>
        public double CorrThreshold = 40;
        /// <summary>
        /// Active Samples
        /// </summary>
        public int ActiveSamples = 65;

        /// <summary>
        /// The flags are indexed as 0 for channel 0, 1 for channel 1, 2 for the correlation and its
        /// peak marker. Index 3 is not read by draw.
        /// </summary>
        private bool[] isDraw = { true, true, false, false };
        private bool isWrite = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public Oscilloscope()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dispose Function
        /// </summary>
        protected override void Dispose(bool disposing)        
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        
        #region "UI Controls+Settings"
        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.OSC = new System.Windows.Forms.PictureBox();
            this.Fetch_Timer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // OSC
            // 
            this.OSC.BackColor = System.Drawing.Color.Black;
            this.OSC.Location = new System.Drawing.Point(0, 0);
            this.OSC.Name = "OSC";
            this.OSC.Size = new System.Drawing.Size(800, 160);
            this.OSC.TabIndex = 0;
            this.OSC.TabStop = false;
            // 
            // Fetch_Timer
            // 
            this.Fetch_Timer.Tick += new System.EventHandler(this.Fetch_Timer_Tick);
            // 
            // Oscilloscope
            // 
            this.Controls.Add(this.OSC);
            this.Name = "Oscilloscope";
            this.Size = new System.Drawing.Size(800, 160);
            this.ResumeLayout(false);

        }
#endregion
        /// <summary>
        /// Initialize NI Scope
        /// </summary>
        public void Init()
        {
            // This uses a fixed default resource name. Both overloads open the session with ID
            // query on and without resetting the device.
            my_niScope = new niScope("DAQ::2", true, false);          
        }
        /// <summary>
        /// Initialize NI Scope
        /// </summary>
        /// <param name="resource_name">Resource Name</param>
        public void Init(string resource_name)
        {
            my_niScope = new niScope(resource_name, true, false);
        }
        /// <summary>
        /// Sets Oscilloscope To Default Configuration
        /// </summary>
        /// <remarks>
        /// When startup application and ready to acquire waveform, initialize the model first. And then call this function. 
        /// </remarks>  
        public void ConfigDefault()
        {
            // Both channels share one range, offset, DC coupling and a probe attenuation of 1.
            // Changing range or offset later has no effect until this is called again.
            my_niScope.ConfigureChannel(Oscilloscope.CHAN_01, range, offset, Oscilloscope.COUP_DC, Oscilloscope.ATT_1, true);
            my_niScope.ConfigureAcquisitionType(niScopeConstants.Normal);
            // Triggering is on the channel "1" edge with negative slope. trig_level is passed
            // through as-is to the driver.
            my_niScope.ConfigureEdgeTriggerSource(CHAN_1, trig_level, niScopeConstants.Negative);
            my_niScope.ConfigureHorizontalTiming(sampling_rate, numOfSamples, 0, 1, true);

            wfa.Sampling_Rate = sampling_rate;
            // The analyzer works on ActiveSamples points, not the full numOfSamples record.
            wfa.Samples = ActiveSamples;
        }
        /// <summary>
        /// Start Acquisition
        /// </summary>   
        /// <remarks>
        /// Call "Init" and configure the oscilloscope (for example with "ConfigDefault") before calling this function.
        /// </remarks>  
        public void Start()
        { 
            // A session from Init must exist before this, or my_niScope is null.
            my_niScope.InitiateAcquisition();
            Fetch_Timer.Enabled = true;

        }
        /// <summary>
        /// Stop Acquisition and Reset Oscilloscope
        /// </summary>     
        public void Stop()
        {
            Fetch_Timer.Enabled = false;
            my_niScope.reset();
        }
        /// <summary>
        /// Read Frequency
        /// </summary>
        /// <param name="chan">Channel Number</param>
        /// <returns>Frequency Value</returns>
        public double ReadFrequency(int chan)
        {
            double[] data = new double[1];
            my_niScope.ReadMeasurement(Convert.ToString(chan), 0.0, niScopeConstants.Frequency,data);
            return data[0];
        }
        /// <summary>
        /// Reset Oscilloscope
        /// </summary>
        public void Reset()
        {
            Fetch_Timer.Enabled = false;
            my_niScope.reset();
        }


        /// <summary>
        /// Read Signal
        /// </summary>
        /// <remarks>
        /// Read Signal "Number of Samples" per one channel
        /// </remarks>
        /// <param name="wav_chan_0">Waveform Channel 0</param>
        /// <param name="wav_chan_1">Waveform Channel 1</param>
        /// <param name="wav_info">Waveform Information</param>
        public void ReadSignal(double[] wav_chan_0,double[] wav_chan_1,niScopeWfmInfo[] wav_info)
        {
            // The destination arrays must hold at least numOfSamples items. This needs one
            // completed Acquire first, so that WaveForm is not null.
            for (int i = 0; i < numOfSamples; i++) wav_chan_0[i] = WaveForm[i];
            for (int i = 0; i < numOfSamples; i++) wav_chan_1[i] = WaveForm[i + numOfSamples];
            // This copies 2*numOfSamples info entries. wav_info must be at least that long.
            for (int i = 0; i < numOfSamples*2; i++) wav_info[i] = WaveForm_Info[i];
        }

        /// <summary>
        /// Read Signal
        /// </summary>
        /// <remarks>
        /// Read Signal "Number of Samples" per one channel
        /// </remarks>
        /// <param name="wav_chan_0">Waveform Channel 0</param>
        /// <param name="wav_chan_1">Waveform Channel 1</param>
        public void ReadSignal(double[] wav_chan_0, double[] wav_chan_1)
        {
            for (int i = 0; i < numOfSamples; i++) wav_chan_0[i] = WaveForm[i];
            for (int i = 0; i < numOfSamples; i++) wav_chan_1[i] = WaveForm[i + numOfSamples];
        }

        private void Fetch_Timer_Tick(object sender, EventArgs e)
        {
            Acquire();
        }

        private void Acquire()
        {          
            // Each tick builds new buffers and restarts the acquisition before fetching. The
            // layout is channel 0 in the first numOfSamples slots and channel 1 in the next
            // numOfSamples, so every array is 2*numOfSamples long.
            WaveForm = new double[2*numOfSamples];            
            WaveForm_Info = new niScopeWfmInfo[2*numOfSamples];
            my_niScope.InitiateAcquisition();    
            
            WaveForm_Bin = new sbyte[2 * numOfSamples];
            // Raw 8-bit codes are fetched for both channels into one buffer, channel 0 first, and
            // are scaled to volts below.
            my_niScope.FetchBinary8(CHAN_01, 0.0, numOfSamples, WaveForm_Bin, WaveForm_Info);
      
            for (int i = 0; i < numOfSamples; i++)
            { 
                // Each channel is scaled by its own gain, taken from WaveForm_Info[0] and
                // WaveForm_Info[1]. For example, a code of -64 with a gain of 0.05 gives -3.2 V.
                WaveForm[i] = WaveForm_Bin[i] * WaveForm_Info[0].Gain;
                WaveForm[i + numOfSamples] = WaveForm_Bin[i + numOfSamples] * WaveForm_Info[1].Gain;
            }
            
            // draw() computes Corr, so writeFile must run after it. Without that order, the first
            // write would find Corr null.
            draw();
            if (isWrite == true) writeFile();
        }

        /// <summary>
        /// Sets the information that write file. This function should be called before call 'writeFile' function.
        /// </summary>
        /// <param name="filename">Absolute file path.</param>
        public void writeFileStart(string filename)
        {
            // An existing file is overwritten. Every later tick appends a header line, one row per
            // sample and a blank line as a block separator. A file still open is closed first.
            if (sw != null) sw.Close();
            sw = new System.IO.StreamWriter(filename, false);
            isWrite = true;
        }
        /// <summary>
        /// Stops the write process.
        /// </summary>
        public void writeFileStop()
        {
            isWrite = false;
            // Clearing isWrite first means no further tick writes to the writer while it is
            // closing.
            sw.Close();
        }
        private void writeFile()
        {
            sw.WriteLine("Channel 0,Channel 1,Correlation");
            for (int i = 0; i < numOfSamples; i++) sw.WriteLine(Convert.ToString(WaveForm[i]) + "," + Convert.ToString(WaveForm[i + numOfSamples]) + "," + Convert.ToString(Corr[i]));
            sw.WriteLine("");
        }

        /// <summary>
        /// This runs on every tick. It allocates a new Bitmap and Graphics each time, computes the
        /// correlation, paints the grid, waves and correlation, then shows the image and releases
        /// the one it replaces.
        /// </summary>
        private void draw()
        {
            //Create Backbuffer//
            Bitmap oldBuffer = _backBuffer;
            _backBuffer = new Bitmap(OSC.Size.Width, OSC.Size.Height);
            //Create Graphics Object//
            Graphics gfx = Graphics.FromImage(_backBuffer);           
            //Get Height and Width//
            int nHeight = _backBuffer.Height;
            int nWidth = _backBuffer.Width;

            //Clear// 
            gfx.Clear(OSC.BackColor);

            //Initial Settings == Calculate Correlation//
            Corr = new double[numOfSamples];
            double[] chan_0 = new double[numOfSamples];
            double[] chan_1 = new double[numOfSamples];
            for (int i = 0; i < numOfSamples; i++)
            {
                // The halves are crossed here. chan_1 takes the channel 0 samples and chan_0 takes
                // the channel 1 samples before the correlation is computed.
                chan_1[i] = WaveForm[i];
                chan_0[i] = WaveForm[i+numOfSamples];
            }
            int corrIndex = 0;
            wfa.calCorrelation(chan_0, chan_1, Corr, ActiveSamples);
            // corrIndex is filled by calThick. It is later used as the x pixel of the highlight
            // line, so it is drawn as a sample index.
            wfa.calThick(Corr, CorrThreshold, out corrIndex);
            //Drawing Grids//
            for (int i = 0; i < nHeight; i += HOR_GRID_SIZE)
            {
                gfx.DrawLine(PenGreen, 0, i, nWidth, i);
            }
            for (int i = 0; i < nWidth; i += VER_GRID_SIZE)
            {
                gfx.DrawLine(PenGreen, i, 0, i, nHeight);
            }

            //Drawing Wave Form//
            if (isDraw[0] == true)
                for (int i = 1; i < numOfSamples; i++)
                {
                    // Each sample index is one pixel in x. y is volts times scale times 20 pixels
                    // per grid, negated because screen y grows downward, offset to mid-height. For
                    // example, 1 V at scale 1 sits 20 px above the 80 px centre line.
                    gfx.DrawLine(PenRed, i, (int)(-WaveForm[i - 1] * drawScaleChan0 * VER_GRID_SIZE + (nHeight / 2)), i + 1, (int)(-WaveForm[i] * drawScaleChan0 * VER_GRID_SIZE) + (nHeight / 2));
                }
            if (isDraw[1] == true)
                for (int i = numOfSamples + 1; i < (2 * numOfSamples); i++)
                {
                    // The channel 1 half is shifted back by numOfSamples so that it overlays
                    // channel 0 on the same x axis.
                    gfx.DrawLine(PenBlue, i - numOfSamples, (int)(-WaveForm[i - 1] * drawScaleChan1 * VER_GRID_SIZE + (nHeight / 2)), i - numOfSamples + 1, (int)(-WaveForm[i] * drawScaleChan1 * VER_GRID_SIZE) + (nHeight / 2));
                }
           
            if (isDraw[2] == true)
            {
                // The correlation magnitude is drawn in raw units above the centre line, with no
                // scaling.
                for (int i = 1; i < numOfSamples; i++) gfx.DrawLine(PenSilver, i, (int)(-(Math.Abs(Corr[i - 1])) + (nHeight / 2)), i + 1, (int)(-(Math.Abs(Corr[i]))) + (nHeight / 2));
                // An absolute value is always >= 0, so the marker is always drawn.
                if (Math.Abs(corrIndex) >= 0)
                {
                    gfx.DrawLine(PenLime, corrIndex, 0, corrIndex, nHeight);
                    maxCorr = corrIndex;

                }
            }
            gfx.Dispose();
            OSC.Image = _backBuffer;
            if (oldBuffer != null) oldBuffer.Dispose();
            // The timer is re-enabled here. Acquisition therefore keeps running after any draw,
            // even if Stop disabled the timer before this point.
            Fetch_Timer.Enabled = true;
        }

        //Methods//
        /// <summary>
        /// Control Acquisition Interval 
        /// </summary>
        /// <param name="t">Time (Millisecond)</param>
        public void setRedrawTime(int t)
        {
            Fetch_Timer.Interval = t;
        }
        /// <summary>
        /// Control Oscilloscope Drawing Scale
        /// </summary>
        /// <param name="chan">Channel Number</param>
        /// <param name="scale">Scale Value</param>
        public void setScale(int chan, double scale)
        {
            if (chan == 0) drawScaleChan0 = scale;
            else if (chan == 1) drawScaleChan1 = scale;
            else throw new Exception("Invalid channel");
        }
        /// <summary>
        /// Reads Oscilloscope Drawing Scale
        /// </summary>
        /// <param name="chan">Channel Number</param>
        /// <returns>Scale Value</returns>
        public double getScale(int chan)
        { 
            if (chan == 0) return drawScaleChan0;
            else if (chan == 1) return drawScaleChan1;
            else throw new Exception("Invalid channel");
        }
        /// <summary>
        /// Switch Drawing On/Off
        /// </summary>
        /// <param name="itemNum">Item Type</param>
        /// <param name="val">True(On)/False(Off)</param>
        public void setDrawGraph(int itemNum, bool val)
        {
            if (itemNum >= isDraw.Length || itemNum < 0) throw new Exception("Invalid item number");
            else isDraw[itemNum] = val;
        }
        /// <summary>
        /// Reads On/Off status of Drawing
        /// </summary>
        /// <param name="itemNum">Item Type</param>
        /// <returns>True(On)/False(Off)</returns>
        public bool getDrawGraph(int itemNum)
        {
            if (itemNum >= isDraw.Length || itemNum < 0) throw new Exception("Invalid item number");
            else return isDraw[itemNum] ;
        }
        /// <summary>
        /// Gets the Maximum Index of the Correlation
        /// </summary>
        /// <returns>Maximum Correlation Index</returns>
        public int getMaxCorr()
        {
            return maxCorr;
        }
        /// <summary>
        /// Read Thickness
        /// </summary>
        /// <returns>Thickness</returns>        
        public double getThick()
        {
            // The computation uses the Corr from the latest draw. Before the first tick, Corr is
            // null.
            return wfa.calThick(Corr, this.CorrThreshold);
        }
        /// <summary>
        /// Get Max Correlation
        /// </summary>
        /// <returns>Max Correlation</returns>
        public int getCorr()
        {
            return wfa.getCorr(Corr, this.CorrThreshold);
        }
        /// <summary>
        /// Sets the Sonic Speed of Probe
        /// </summary>
        /// <param name="SonicSpd">Sonic Speed</param>
        public void setSonicSpd(double SonicSpd)
        {
            wfa.Sonic_Speed = SonicSpd;
        }
        /// <summary>
        /// Get Sonic Speed of Probe
        /// </summary>
        /// <returns>Sonic Speed</returns>
        public double getSonicSpd()
        {
            return wfa.Sonic_Speed;
        }
        /// <summary>
        /// Gets Probe Delay
        /// </summary>
        /// <returns>Probe Delay</returns>
        public double getProbeDelay()
        {
            return wfa.Probe_Delay_Time;
        }
    }
    /// <summary>
    /// Material Specified
    /// </summary>
    /// <remarks>
    /// It is for referring the Material Sound Speed file.
    /// </remarks>
    public class MaterialSpd
    {
        private string[] MatName = new string[1000];
        private int MatPnt = 0;
        private double[] MatSpd = new double[1000];

        public MaterialSpd()
        {
            // Each line is read as name=speed until a line that is exactly "[END]". A file without
            // that line will make read null and fail at the Split.
            System.IO.StreamReader sr = new System.IO.StreamReader(@"C:\WINDOWS\system32\Material.Mat");
            string[] parsing;
            string read = sr.ReadLine();
            while (read != "[END]")
            {
                parsing = read.Split('=');
                // Only 1000 entries fit. A line with no '=' fails on parsing[1].
                MatName[MatPnt] = parsing[0];
                MatSpd[MatPnt] = Convert.ToDouble(parsing[1]);
                MatPnt++;                
                read = sr.ReadLine();
            }
            sr.Close();

            // This sorts by first character only, so names with the same first letter keep no
            // defined order among themselves. An empty name fails on index 0.
            for (int i = 0; i < MatPnt - 1; i++)
            {
                for(int j=i+1;j<MatPnt;j++)
                    if (MatName[i].ToCharArray()[0] > MatName[j].ToCharArray()[0])
                    {
                        string n = MatName[i];
                        MatName[i] = MatName[j];
                        MatName[j] = n;
                        double s = MatSpd[i];
                        MatSpd[i] = MatSpd[j];
                        MatSpd[j] = s;                   
                    }
            }
        }
        /// <summary>
        /// Get the sound speed of specified material
        /// </summary>
        /// <param name="mat_name">Material Name</param>
        /// <returns>Sound Speed (meter per sec)</returns>
        public double getSpeed(string mat_name)
        {
            for (int i = 0; i < MatPnt; i++)
            {
                // The lookup ignores case and returns the first match. If no name matches, it
                // throws.
                if (mat_name.ToUpper() == MatName[i].ToUpper()) return MatSpd[i];
            }
            throw new Exception("Material not found");
        }
    }
}
