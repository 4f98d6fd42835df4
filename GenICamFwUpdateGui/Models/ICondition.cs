/*
 * Device vendor, model and version fields attached to a GUF update.
 */
namespace GenICamFwUpdateGui.Models
{
    interface ICondition
    {
        string DeviceVendorName { get; }
        string DeviceModelName { get; }
        string DeviceVersion { get; }
    }
}
