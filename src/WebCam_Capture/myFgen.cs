using System;
using InstrumentDriverInterop.Ivi;

namespace WebCam_Capture
{
    /// <summary>
    /// Wraps an NI-FGEN generator that outputs sine bursts from a frequency list of (frequency,
    /// duration) pairs.
    /// </summary>
    public class myFgen
    {
        private const Int32 NIFGEN_VAL_OUTPUT_FREQLIS = 101;
        private const Int32 WAVFRM_SINE = 1;

        private const string CHAN_0 = "0";
        private const string CHAN_1 = "1";

        private niFgen my_niFgen;
        public double[] freq_lis = { 5000000, 0 };
        /// <summary>
        /// With the defaults a 5 MHz sine runs for 3 µs, then 0 Hz (no signal) for 192 µs, giving a
        /// burst every 195 µs.
        /// </summary>
        public double[] duration = { 0.000003, 0.000192 };
        public double amp = 10.0;
        public double offset = 0.0;
        public double phase = 0.0;

        private Int32 freq_lis_handle;

        public void Init(string resourceName)
        {
            // Opens the session with ID query on and without resetting the device.
            my_niFgen = new niFgen(resourceName, true, false);
        }
        public void Init()
        {
            my_niFgen = new niFgen("DAQ::1::INSTR", true, false);
        }

        /// <summary>
        /// This Config method configures the frequency and duration of burst signals through the given channel
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="f"></param>
        /// <param name="d"></param>
        public void Config(string channel, double[] f, double[] d)
        {
            // Frequencies and durations are paired by index, so the two arrays must be the same
            // length.
            if (f.Length != d.Length) { throw new Exception("Array length unmatched"); }
            // Output mode must be set to frequency list before the list is created and bound to
            // the channel.
            my_niFgen.ConfigureOutputMode(NIFGEN_VAL_OUTPUT_FREQLIS);
            // The returned status codes are not checked; driver failures surface only as
            // exceptions from the driver.
            my_niFgen.CreateFreqList(WAVFRM_SINE, f.Length, f, d, out freq_lis_handle);
            
            my_niFgen.ConfigureFreqList(channel, freq_lis_handle, amp, offset, phase);
        }

        /// <summary>
        /// This Config method configures the defined frequency and duration of burst signals through the given channel
        /// </summary>
        /// <param name="channel"></param>
        public void Config(string channel)
        {
            if (freq_lis.Length != duration.Length) { throw new Exception("Array length unmatched"); }
            my_niFgen.ConfigureOutputMode(NIFGEN_VAL_OUTPUT_FREQLIS);
            my_niFgen.CreateFreqList(WAVFRM_SINE, freq_lis.Length, freq_lis, duration, out freq_lis_handle);

            my_niFgen.ConfigureFreqList(channel, freq_lis_handle, amp, offset, phase);
        }

        /// <summary>
        /// This Config method configures the defined frequency and duration through channel_0
        /// </summary>
        public void ConfigDefault()
        {
                Config(CHAN_0);
        }

        public void Start()
        {
            my_niFgen.InitiateGeneration();
        }

        public void Stop()
        {
            // Stopping resets the whole device, so Config must be called again before the next
            // Start.
            my_niFgen.reset();
        }

        public double getActiveDuration()
        {
            // always use duration[0];
            return duration[0];
        }
    }
}
