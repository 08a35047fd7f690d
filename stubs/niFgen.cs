/*
 * Stand-in for the NI-FGEN driver wrapper and the signal generator behind it, which need NI's
 * Windows driver and the device. It keeps what it is told as the device would and refuses what the
 * device refuses with an exception; InitiateGeneration writes the generated steps to standard
 * output. Only the members that myFgen calls are here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace InstrumentDriverInterop.Ivi
{
    public class niFgen
    {
        private const int OUTPUT_FREQ_LIST = 101;

        private readonly string resourceName;
        private int outputMode;
        private int lastHandle;
        private Dictionary<int, double[][]> freqLists;
        private string channel;
        private int channelHandle;
        private double amplitude;

        public niFgen(string resourceName, bool idQuery, bool resetDevice)
        {
            this.resourceName = resourceName;
            reset();
        }

        public void ConfigureOutputMode(int outputMode)
        {
            this.outputMode = outputMode;
        }

        /// <summary>
        /// Keeps the first length (frequency, duration) pairs under a new handle; needs the
        /// frequency-list output mode.
        /// </summary>
        public int CreateFreqList(int waveform, int frequencyListLength, double[] frequencyArray, double[] durationArray, out int frequencyListHandle)
        {
            if (outputMode != OUTPUT_FREQ_LIST)
                throw new Exception("Output mode is not frequency list");
            if (frequencyListLength < 1 || frequencyListLength > frequencyArray.Length || frequencyListLength > durationArray.Length)
                throw new Exception("Invalid frequency list length " + frequencyListLength);
            double[] f = new double[frequencyListLength];
            double[] d = new double[frequencyListLength];
            for (int i = 0; i < frequencyListLength; i++)
            {
                if (frequencyArray[i] < 0 || durationArray[i] <= 0)
                    throw new Exception("Invalid frequency list entry " + i);
                f[i] = frequencyArray[i];
                d[i] = durationArray[i];
            }
            frequencyListHandle = ++lastHandle;
            freqLists[frequencyListHandle] = new double[][] { f, d };
            return 0;
        }

        public int ConfigureFreqList(string channelName, int frequencyListHandle, double amplitude, double dcOffset, double startPhase)
        {
            if (!freqLists.ContainsKey(frequencyListHandle))
                throw new Exception("Unknown frequency list handle " + frequencyListHandle);
            if (channelName != "0" && channelName != "1")
                throw new Exception("Invalid channel " + channelName);
            channel = channelName;
            channelHandle = frequencyListHandle;
            this.amplitude = amplitude;
            return 0;
        }

        /// <summary>
        /// Writes one line: the resource, the channel, the amplitude and each generated step.
        /// </summary>
        public void InitiateGeneration()
        {
            if (channel == null)
                throw new Exception("No channel configured");
            double[][] list = freqLists[channelHandle];
            CultureInfo inv = CultureInfo.InvariantCulture;
            string line = resourceName + " channel " + channel + " amplitude " + amplitude.ToString(inv) + " V:";
            for (int i = 0; i < list[0].Length; i++)
                line += " (" + list[0][i].ToString(inv) + " Hz, " + list[1][i].ToString(inv) + " s)";
            Console.WriteLine(line);
        }

        /// <summary>
        /// Stops generation and drops the lists and the configuration.
        /// </summary>
        public void reset()
        {
            outputMode = 0;
            freqLists = new Dictionary<int, double[][]>();
            channel = null;
        }
    }
}
