/*
 * Contract that returns the GUF updates usable for a given camera.
 */
using System.Collections.Generic;

namespace GenICamFwUpdateGui.Models
{
    interface ICollectorGuf
    {
        IReadOnlyCollection<IGufUpdate> GetUpdatableUpdates(ICameraInfo cameraInfo);
    }
}
