/*
 * Checks that Host, built without a container as Program builds it, finds three cameras in a fixed
 * connection order and reports their model, serial and version.
 */
using GenICamFwUpdateGui.Models;
using System.Linq;
using Xunit;

namespace GenICamFwUpdateGui.Tests
{
    public class HostTests
    {
        [Fact]
        public void GetFoundCameras_ReturnsTheSampleCameras()
        {
            var cameras = new Host(null).GetFoundCameras();

            Assert.Equal(new[] { "GEV-0001", "GEV-0002", "U3V-0003" }, cameras.Select(c => c.ConnectionID));

            // No test updates U3V-0003, so it keeps the sample's version.
            var camera = cameras.Single(c => c.ConnectionID == "U3V-0003");
            Assert.Equal("ZX-200U", camera.DeviceModelName);
            Assert.Equal("SN20003", camera.SerialNumber);
            Assert.Equal("2.1.0", camera.DeviceVersion);
        }
    }
}
