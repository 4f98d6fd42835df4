/*
 * Signals an aborted update and carries the UpdateProgress stage where it stopped.
 */
using System;

namespace GenICamFwUpdateGui.Models
{
    class UpdateException : Exception
    {
        public UpdateException(UpdateProgress progress) 
        { 
            Progress = progress; 
        }
        public UpdateProgress Progress { get; }
    }
}
