/*
 * Runs a real update pass: targets pair found cameras with sample updates chosen by file name,
 * UpdateManager applies them, and the test checks each result, the new version and the emptied
 * queue.
 */
using GenICamFwUpdateGui.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace GenICamFwUpdateGui.Tests
{
    public class UpdateManagerTests
    {
        /// <summary>
        /// Single throws unless exactly one camera and one fitting update match, so a changed
        /// sample set fails here before anything is applied.
        /// </summary>
        static UpdateTargetInfo Target(IReadOnlyCollection<ICameraInfo> cameras, string connectionID, string gufFileName)
        {
            var camera = cameras.Single(c => c.ConnectionID == connectionID);
            var update = new CollectorGuf(Path.Combine(AppContext.BaseDirectory, "sample"))
                .GetUpdatableUpdates(camera)
                .Single(u => Path.GetFileName(u.LocationPath) == gufFileName);

            return new UpdateTargetInfo(camera, update);
        }

        [Fact]
        public async Task ApplyRequest_UpdatesTheCameraThatFitsAndFailsTheOtherVendorsUpdate()
        {
            var host = new Host(null);
            var cameras = host.GetFoundCameras();
            var fitting = Target(cameras, "GEV-0001", "zx100_1.1.0.guf");
            // GEV-0002 is fitted by model and version only; the vendor is left to the device
            // check, which should refuse it.
            var otherVendor = Target(cameras, "GEV-0002", "zx100_oem_1.2.0.guf");
            var updateManager = new UpdateManager();
            updateManager.UpdateTargetInfos.Add(fitting);
            updateManager.UpdateTargetInfos.Add(otherVendor);

            await updateManager.ApplyRequest();

            Assert.Equal("Succeed", fitting.UpdateResult);
            Assert.Equal("1.1.0", host.GetFoundCameras().Single(c => c.ConnectionID == "GEV-0001").DeviceVersion);
            Assert.Equal("Failed", otherVendor.UpdateResult);
            Assert.Equal(string.Empty, fitting.Status);
            Assert.Equal(string.Empty, otherVendor.Status);
            // The queue is cleared after applying, so results are read through the references kept
            // above.
            Assert.Empty(updateManager.UpdateTargetInfos);
        }
    }
}
