/*
 * Holds the four identifying strings of one discovered camera. They are set once in the
 * constructor and stay read-only afterwards, and Host builds one per camera the library reports.
 */
namespace GenICamFwUpdateGui.Models
{
    class CameraInfo : ICameraInfo
    {
        public string DeviceModelName { get; } = "";
        public string ConnectionID { get; } = "";
        public string SerialNumber { get; } = "";
        public string DeviceVersion { get; } = "";

        public CameraInfo(
           in string modelName,
           in string connectionID,
           in string serialNumber,
           in string version)
        {
            DeviceModelName = modelName;
            ConnectionID = connectionID;
            SerialNumber = serialNumber;
            DeviceVersion = version;
        }
    }
}
