/*
 * Discovers cameras through the library host and copies each reported record into a CameraInfo, so
 * callers see only the ICameraInfo view.
 */
using Prism.Ioc;
using System.Collections.Generic;
using LibZenvobexHost = LibZenvobexBase2Cs.Host;

namespace GenICamFwUpdateGui.Models
{
    class Host : IHost
    {
        readonly IContainerProvider _containerProvider;

        public IReadOnlyCollection<ICameraInfo> GetFoundCameras()
        {
            var appSettings = new AppSettings();

            var host = new LibZenvobexHost();

            // The timeout comes from AppSettings.FindTimeoutMs, and every call makes a new library
            // host and runs a new search instead of reusing one.
            var foundCameraInfos = host.FoundCameras(appSettings.FindTimeoutMs);

            List<CameraInfo> foundCameras = new List<CameraInfo>();

            foreach (var camInfo in foundCameraInfos)
            {
                foundCameras.Add(
                    new CameraInfo(
                        camInfo.ModelName,
                        camInfo.ConnectionId,
                        camInfo.SerialNo,
                        camInfo.Version));
            }

            return foundCameras;
        }

        public Host(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
        }
    }
}
