using GenICamFwUpdateGui.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace GenICamFwUpdateGui
{
    /// <summary>
    /// Console start in place of the GUI's windows: finds the cameras, queues the first update
    /// that fits each one and runs them all at once.
    /// </summary>
    static class Program
    {
        static async Task<int> Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: GenICamFwUpdateGui <folder of .guf files>");
                return 2;
            }

            // Host only keeps the container; this start has none.
            var cameras = new Host(null).GetFoundCameras();

            if (cameras.Count == 0)
            {
                Console.WriteLine("No camera was found.");
                return 0;
            }

            var collector = new CollectorGuf(args[0]);
            var updateManager = new UpdateManager();
            // ApplyRequest empties UpdateTargetInfos, so the results are read from this list.
            var targets = new List<UpdateTargetInfo>();

            foreach (var camera in cameras)
            {
                Console.WriteLine("{0} {1} {2} {3}",
                    camera.ConnectionID, camera.DeviceModelName, camera.SerialNumber, camera.DeviceVersion);

                var updates = collector.GetUpdatableUpdates(camera);

                foreach (var update in updates)
                {
                    Console.WriteLine("    {0} {1} {2}",
                        Path.GetFileName(update.LocationPath), update.Info.Version, update.Info.Description);
                }

                if (updates.Count > 0)
                {
                    var target = new UpdateTargetInfo(camera, updates.First());
                    targets.Add(target);
                    updateManager.UpdateTargetInfos.Add(target);
                }
            }

            await updateManager.ApplyRequest();

            foreach (var target in targets)
            {
                Console.WriteLine("{0} {1}", target, target.UpdateResult);
            }

            return 0;
        }
    }
}
