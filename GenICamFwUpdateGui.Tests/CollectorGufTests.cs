/*
 * Checks which updates CollectorGuf picks from the sample folder for a camera. Only the model name
 * and version matter, since those are the only fields it compares. Results come in ordinal
 * file-name order.
 */
using GenICamFwUpdateGui.Models;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace GenICamFwUpdateGui.Tests
{
    public class CollectorGufTests
    {
        readonly CollectorGuf _collector = new CollectorGuf(Path.Combine(AppContext.BaseDirectory, "sample"));

        string[] UpdatableFiles(string modelName, string version)
        {
            return _collector.GetUpdatableUpdates(new CameraInfo(modelName, "GEV-9999", "SN99999", version))
                .Select(u => Path.GetFileName(u.LocationPath))
                .ToArray();
        }

        [Fact]
        public void GetUpdatableUpdates_ReturnsTheUpdatesWhoseModelAndVersionFit()
        {
            // '1' sorts before 'o' ordinally, so zx100_1.1.0.guf is listed first.
            Assert.Equal(new[] { "zx100_1.1.0.guf", "zx100_oem_1.2.0.guf" }, UpdatableFiles("ZX-100", "1.0.3"));

            // The version condition must match the whole version; the other vendor's update has
            // none, so it fits any version.
            Assert.Equal(new[] { "zx100_oem_1.2.0.guf" }, UpdatableFiles("ZX-100", "11.0.0"));

            var update = Assert.Single(_collector.GetUpdatableUpdates(new CameraInfo("ZX-200U", "U3V-9999", "SN99999", "2.0.7")));
            Assert.Equal("ZX-200U firmware 2.2.0 from 2.0", update.Info.Description);
        }

        [Fact]
        public void GetUpdatableUpdates_IsEmptyForAnotherModelOrAVersionThatNoConditionMatches()
        {
            // ZX-1000 is not taken by a ZX-100 condition, because matching covers the whole name.
            Assert.Empty(UpdatableFiles("ZX-1000", "1.0.0"));
            // Unanchored, 2\.1\.[0-9]+ would find 2.1.0 inside 12.1.0, but anchoring leaves this
            // empty.
            Assert.Empty(UpdatableFiles("ZX-200U", "12.1.0"));
        }
    }
}
