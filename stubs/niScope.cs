/*
 * Stand-in for the NI-SCOPE driver wrapper and the digitizer behind it, which need NI's Windows
 * driver and the device. It measures a signal that the user gives: the text file named by the
 * environment variable NISCOPE_SIGNAL, one sample a line, "channel 0 volts,channel 1 volts" in the
 * invariant culture; samples past its end are 0 V. The file is read again at each
 * InitiateAcquisition, and its first sample is taken as the trigger point. Only the members that
 * Oscilloscope calls are here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace InstrumentDriverInterop.Ivi
{
    /// <summary>
    /// Describes one fetched channel record; Gain is volts per 8-bit code.
    /// </summary>
    public struct niScopeWfmInfo
    {
        public double Gain;
    }

    /// <summary>
    /// Two-channel digitizer session, channels "0" and "1".
    /// </summary>
    public class niScope
    {
        private const double DEFAULT_RANGE = 10.0;
        private const double DEFAULT_SAMPLE_RATE = 10E6;
        private const int DEFAULT_RECORD_LENGTH = 1000;

        private readonly string signalFile;
        private double[] range;
        private double sampleRate;
        private int recordLength;
        private List<double[]> samples;

        /// <summary>
        /// Fails, as the driver does when it finds no instrument, if NISCOPE_SIGNAL names no file.
        /// </summary>
        public niScope(string resourceName, bool idQuery, bool resetDevice)
        {
            signalFile = Environment.GetEnvironmentVariable("NISCOPE_SIGNAL");
            if (signalFile == null || !File.Exists(signalFile))
                throw new Exception("No instrument at " + resourceName + ": NISCOPE_SIGNAL names no signal file");
            reset();
        }

        /// <summary>
        /// Only the range is kept: the signal file already holds the volts at the input.
        /// </summary>
        public void ConfigureChannel(string channelList, double range, double offset, int coupling, double probeAttenuation, bool enabled)
        {
            foreach (int c in channels(channelList))
                this.range[c] = range;
        }

        public void ConfigureAcquisitionType(int acquisitionType)
        {
        }

        /// <summary>
        /// The signal file starts at the trigger point, so there is nothing to set.
        /// </summary>
        public void ConfigureEdgeTriggerSource(string source, double level, int slope)
        {
        }

        public void ConfigureHorizontalTiming(double sampleRate, int numPoints, double refPosition, int numRecords, bool enforceRealtime)
        {
            this.sampleRate = sampleRate;
            recordLength = numPoints;
        }

        public void InitiateAcquisition()
        {
            samples = new List<double[]>();
            foreach (string line in File.ReadAllLines(signalFile))
            {
                if (line.Trim().Length == 0)
                    continue;
                string[] v = line.Split(',');
                samples.Add(new double[] { double.Parse(v[0], CultureInfo.InvariantCulture), double.Parse(v[1], CultureInfo.InvariantCulture) });
            }
        }

        /// <summary>
        /// Returns the configuration to the defaults and drops the acquired record.
        /// </summary>
        public void reset()
        {
            range = new double[] { DEFAULT_RANGE, DEFAULT_RANGE };
            sampleRate = DEFAULT_SAMPLE_RATE;
            recordLength = DEFAULT_RECORD_LENGTH;
            samples = new List<double[]>();
        }

        /// <summary>
        /// Acquires a record and puts the frequency of the k-th channel of the list into
        /// result[k]; only niScopeConstants.Frequency is measured.
        /// </summary>
        public void ReadMeasurement(string channelList, double timeout, int scalarMeasFunction, double[] result)
        {
            if (scalarMeasFunction != niScopeConstants.Frequency)
                throw new Exception("Measurement " + scalarMeasFunction + " is not supported");
            InitiateAcquisition();
            int[] chans = channels(channelList);
            for (int k = 0; k < chans.Length; k++)
                result[k] = frequency(chans[k]);
        }

        /// <summary>
        /// Fills numSamples codes per channel of the list, one channel after the other, and the
        /// gain of the k-th channel into info[k].
        /// </summary>
        public void FetchBinary8(string channelList, double timeout, int numSamples, sbyte[] waveform, niScopeWfmInfo[] info)
        {
            int[] chans = channels(channelList);
            for (int k = 0; k < chans.Length; k++)
            {
                info[k].Gain = range[chans[k]] / 256;
                for (int i = 0; i < numSamples; i++)
                {
                    double code = Math.Round(volts(chans[k], i) / info[k].Gain);
                    waveform[k * numSamples + i] = (sbyte)Math.Max(-128, Math.Min(127, code));
                }
            }
        }

        private double volts(int chan, int i)
        {
            return i < samples.Count ? samples[i][chan] : 0;
        }

        /// <summary>
        /// Counts the rising zero crossings of the record, placed between samples by linear
        /// interpolation; fewer than two give 0 Hz.
        /// </summary>
        private double frequency(int chan)
        {
            int crossings = 0;
            double first = 0, last = 0;
            for (int i = 1; i < recordLength; i++)
            {
                double a = volts(chan, i - 1);
                double b = volts(chan, i);
                if (a < 0 && b > 0)
                {
                    last = i - 1 + a / (a - b);
                    if (crossings == 0)
                        first = last;
                    crossings++;
                }
            }
            return crossings < 2 ? 0 : (crossings - 1) * sampleRate / (last - first);
        }

        private static int[] channels(string channelList)
        {
            string[] names = channelList.Split(',');
            int[] chans = new int[names.Length];
            for (int k = 0; k < names.Length; k++)
            {
                chans[k] = Convert.ToInt32(names[k].Trim());
                if (chans[k] < 0 || chans[k] > 1)
                    throw new Exception("Invalid channel " + names[k]);
            }
            return chans;
        }
    }
}
