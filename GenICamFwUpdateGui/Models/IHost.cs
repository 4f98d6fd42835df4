/*
 * Contract for discovering cameras; Host implements it with the library.
 */
using System.Collections.Generic;

namespace GenICamFwUpdateGui.Models
{
    interface IHost
    {        
        IReadOnlyCollection<ICameraInfo> GetFoundCameras();
    }
}
