/*
 * Read-only identity of a camera: model, connection ID, serial and firmware version.
 */
namespace GenICamFwUpdateGui.Models
{
    interface ICameraInfo
    {
        string DeviceModelName { get; }
        string ConnectionID { get; }
        string SerialNumber { get; }
        string DeviceVersion { get; }
    }
}
