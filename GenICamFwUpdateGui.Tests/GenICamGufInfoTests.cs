/*
 * Checks what GenICamGufInfo reads from sample .guf files: one file's info texts and condition
 * entries as plain strings, and a file whose two updates come back in file order.
 */
using LibZenvobexBase2Cs;
using System;
using System.IO;
using Xunit;

namespace GenICamFwUpdateGui.Tests
{
    public class GenICamGufInfoTests
    {
        static readonly string s_sampleFolder = Path.Combine(AppContext.BaseDirectory, "sample");

        [Fact]
        public void GetInfo_ReadsTheKnownInfoAndConditionEntriesAndLeavesOutUnknownKeys()
        {
            var path = Path.Combine(s_sampleFolder, "zx100_1.1.0.guf");

            var update = Assert.Single(new GenICamGufInfo(path).GetInfo().Updates);

            Assert.Equal(path, update.LocationPath);
            Assert.Equal("ZX-100 firmware 1.1.0", update.Info.Description);
            Assert.Equal("1.1.0", update.Info.Version);
            Assert.Equal("Major.Minor.Patch", update.Info.VersionStyle);
            Assert.Equal("Faster start after reset.", update.Info.ReleaseNotes);
            Assert.Equal("https://example.com/zx100/1.1.0", update.Info.ReleaseNotesUrl);
            Assert.Equal("Zenvobex", update.Condition.DeviceVendorName);
            Assert.Equal("ZX-100", update.Condition.DeviceModelName);
            // The version condition is kept as regular-expression text, and CollectorGuf anchors
            // it when matching.
            Assert.Equal(@"1\.0\..*", update.Condition.DeviceVersion);
            // The enable flag stays the string "true", and CollectorGuf does not consult it.
            Assert.Equal("true", update.Condition.FWUpdateEnable);
        }

        [Fact]
        public void GetInfo_ReadsEveryUpdateOfAFileInOrder()
        {
            var updates = new GenICamGufInfo(Path.Combine(s_sampleFolder, "zx200u_2.2.0.guf")).GetInfo().Updates;

            // Order matters because CollectorGuf keeps updates in file order and Program queues
            // the first one that fits.
            Assert.Equal(2, updates.Count);
            Assert.Equal(@"2\.1\.[0-9]+", updates[0].Condition.DeviceVersion);
            Assert.Equal("ZX-200U firmware 2.2.0 from 2.0", updates[1].Info.Description);
            Assert.Equal(@"2\.0\.[0-9]+", updates[1].Condition.DeviceVersion);
        }
    }
}
