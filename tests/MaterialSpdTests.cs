using System;
using System.IO;
using UT_Module;
using Xunit;

namespace UltrasonicScanner.Tests
{
    public class MaterialSpdTests
    {
        /// <summary>
        /// MaterialSpd reads C:\WINDOWS\system32\Material.Mat; under Mono on Linux that is a file
        /// of that literal name in the working folder.
        /// </summary>
        public MaterialSpdTests()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Material.Mat"), @"C:\WINDOWS\system32\Material.Mat", true);
        }

        [Fact]
        public void GetSpeedFindsAListedMaterialInAnyCase()
        {
            MaterialSpd mat = new MaterialSpd();
            Assert.Equal(5920, mat.getSpeed("sTeEl"));
            Assert.Equal(5790, mat.getSpeed("STAINLESS STEEL"));
            Assert.Equal(1480, mat.getSpeed("water"));
            Assert.Equal("Material not found", Assert.ThrowsAny<Exception>(() => mat.getSpeed("Cheese")).Message);
        }
    }
}
