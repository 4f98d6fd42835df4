/*
 * Maps an update's info key/value pairs onto five read-only text properties and ignores unknown
 * keys. A missing key leaves its property as an empty string.
 */
using GenICamFwUpdateGui.Models;
using System.Collections.Generic;

namespace LibZenvobexBase2Cs {
    public class Info : IUpdateInfo {
        public string Description { get; } = string.Empty;
        public string Version { get; } = string.Empty;
        public string VersionStyle { get; } = string.Empty;
        public string ReleaseNotes { get; } = string.Empty;
        public string ReleaseNotesUrl { get; } = string.Empty;

        /// <summary>
        /// Each property can only be set here, so an Info never changes after construction.
        /// </summary>
        internal Info(IReadOnlyDictionary<string, string> entries) {
            foreach (var entry in entries) {
                switch (entry.Key) {
                    case "Description":
                        Description = entry.Value;
                        break;
                    case "Version":
                        Version = entry.Value;
                        break;
                    case "VersionStyle":
                        VersionStyle = entry.Value;
                        break;
                    case "ReleaseNotes":
                        ReleaseNotes = entry.Value;
                        break;
                    // The incoming key is spelled ReleaseNotesURL while the property is
                    // ReleaseNotesUrl; the switch compares exactly, so only this spelling fills
                    // it.
                    case "ReleaseNotesURL":
                        ReleaseNotesUrl = entry.Value;
                        break;
                }
            }
        }
    }
}
