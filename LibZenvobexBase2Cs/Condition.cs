/*
 * Builds one update's device-matching values from key/value pairs. It takes the four known keys
 * and ignores any other key. A key absent from the pairs leaves its property as an empty string.
 */
using GenICamFwUpdateGui.Models;
using System.Collections.Generic;

namespace LibZenvobexBase2Cs {
    public class Condition : ICondition {
        public string DeviceVendorName { get; } = string.Empty;

        public string DeviceModelName { get; } = string.Empty;

        public string DeviceVersion { get; } = string.Empty;

        public string FWUpdateEnable { get; } = string.Empty;

        internal Condition(IReadOnlyDictionary<string, string> entries) {
            foreach (var entry in entries) {
                // Matching is exact and case-sensitive, so a key that differs only in case is
                // skipped.
                switch (entry.Key) {
                    case "DeviceVendorName":
                        DeviceVendorName = entry.Value;
                        break;
                    case "DeviceModelName":
                        DeviceModelName = entry.Value;
                        break;
                    case "DeviceVersion":
                        DeviceVersion = entry.Value;
                        break;
                    case "FWUpdateEnable":
                        FWUpdateEnable = entry.Value;
                        break;
                }
            }
        }
    }
}
