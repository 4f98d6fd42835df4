using LibZenvobexBase2Cs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace GenICamFwUpdateGui.Models
{
    /// <summary>
    /// Reads every .guf file of one folder and keeps the updates whose conditions fit a camera.
    /// </summary>
    class CollectorGuf : ICollectorGuf
    {
        readonly string _gufFolder;

        public CollectorGuf(string gufFolder)
        {
            _gufFolder = gufFolder;
        }

        /// <summary>
        /// Files are read in name order on each call. Vendor is not compared here; the device
        /// refuses an update whose vendor does not fit when it is checked.
        /// </summary>
        public IReadOnlyCollection<IGufUpdate> GetUpdatableUpdates(ICameraInfo cameraInfo)
        {
            var gufPaths = Directory.GetFiles(_gufFolder, "*.guf");
            Array.Sort(gufPaths, StringComparer.Ordinal);

            List<IGufUpdate> updatableUpdates = new List<IGufUpdate>();

            foreach (var gufPath in gufPaths)
            {
                using var gufInfo = new GenICamGufInfo(gufPath);

                foreach (var update in gufInfo.GetInfo().Updates)
                {
                    if (IsMatch(update.Condition.DeviceModelName, cameraInfo.DeviceModelName)
                        && IsMatch(update.Condition.DeviceVersion, cameraInfo.DeviceVersion))
                    {
                        updatableUpdates.Add(update);
                    }
                }
            }

            return updatableUpdates;
        }

        /// <summary>
        /// A condition is a regular expression over the whole value; an empty one matches any.
        /// </summary>
        static bool IsMatch(string condition, string value)
        {
            return condition == string.Empty || Regex.IsMatch(value, "^(?:" + condition + ")$");
        }
    }
}
