/*
 * Checks myFgen's burst setup through the niFgen class, whose InitiateGeneration prints each
 * started burst.
 */
using System;
using System.IO;
using WebCam_Capture;
using Xunit;

namespace UltrasonicScanner.Tests
{
    public class MyFgenTests
    {
        [Fact]
        public void SendsTheConfiguredBurstUntilStopped()
        {
            myFgen fgen = new myFgen();
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // Output is captured and restored in finally, so a failed assertion does not leave
            // later tests writing into this StringWriter.
            Console.SetOut(output);
            try
            {
                fgen.Init();
                fgen.ConfigDefault();
                fgen.Start();
                fgen.Config("1", new double[] { 2E6, 0 }, new double[] { 1E-05, 2E-4 });
                fgen.Start();
                fgen.Stop();
                // Start after Stop throws, and the output keeps only the two earlier starts.
                Assert.ThrowsAny<Exception>(() => fgen.Start());
            }
            finally
            {
                Console.SetOut(console);
            }

            // Init() with no resource uses DAQ::1::INSTR; the default burst is 5 MHz for 3 µs,
            // then 0 Hz for 192 µs, on channel 0 at 10 V.
            Assert.Equal("DAQ::1::INSTR channel 0 amplitude 10 V: (5000000 Hz, 3E-06 s) (0 Hz, 0.000192 s)" + Environment.NewLine
                + "DAQ::1::INSTR channel 1 amplitude 10 V: (2000000 Hz, 1E-05 s) (0 Hz, 0.0002 s)" + Environment.NewLine, output.ToString());
            Assert.Equal(3E-06, fgen.getActiveDuration());
        }

        [Fact]
        public void ConfigRefusesArraysOfDifferentLengths()
        {
            myFgen fgen = new myFgen();
            fgen.Init("PXI1Slot3");
            Assert.Equal("Array length unmatched", Assert.ThrowsAny<Exception>(() => fgen.Config("0", new double[] { 5E6, 0 }, new double[] { 3E-6 })).Message);
            // A one-element freq_lis makes ConfigDefault fail the same way, so ConfigDefault reads
            // that field.
            fgen.freq_lis = new double[] { 5E6 };
            Assert.Equal("Array length unmatched", Assert.ThrowsAny<Exception>(() => fgen.ConfigDefault()).Message);
        }
    }
}
