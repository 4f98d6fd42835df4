/*
 * Discovers cameras through the native library and returns their details as CameraInfo values.
 * FoundCameras first runs a search with the given timeout, then reads the found count. For each
 * index it fetches six text fields by key, using a length call followed by a buffer fill, plus the
 * camera type. The search results are held in the native library, and the index-based queries read
 * them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace LibZenvobexBase2Cs {
    public struct CameraInfo {
        public string ConnectionId { get; }
        public string ModelName { get; }
        public string SerialNo { get; }
        public string Version { get; }
        public string VenderName { get; }
        public string MacAddress { get; }
        public CameraType Type { get; }

        public CameraInfo(in string connectionID, in string modelName, in string serialNo, in string version, in string venderName, in string macAddress, in CameraType type) {
            ConnectionId = connectionID;
            ModelName = modelName;
            SerialNo = serialNo;
            Version = version;
            VenderName = venderName;
            MacAddress = macAddress;
            Type = type;
        }
    }

    public enum CameraType {
        DEVICE_GEV,
        DEVICE_U3V,
    }

    /// <summary>
    /// Only OK is named; any other native return code appears as an unnamed IResult value.
    /// </summary>
    enum IResult {
        OK = 0,
    }

    public class Host {
        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static private extern void SearchCamera(
            UInt32 search_timeout_ms
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static private extern UInt16 GetFoundCameraCounts();

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static private extern UInt16 GetCameraInfoValueLength(
            UInt16 camera_idx,
            [MarshalAs(UnmanagedType.LPStr)] string key
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static private extern IResult GetCameraInfoValue(
            UInt16 camera_idx,
            [MarshalAs(UnmanagedType.LPStr)] string key,
            [Out] byte[] value
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static private extern IResult GetCameraType(
            UInt16 camera_idx,
            out CameraType type
        );

        public IReadOnlyCollection<CameraInfo> FoundCameras(UInt32 search_timeout_ms) {
            var camList = new List<CameraInfo>();
            SearchCamera(search_timeout_ms);

            var camcounts = GetFoundCameraCounts();
            // These strings are both the keys sent to the native library and the dictionary keys
            // read when building each CameraInfo.
            var keys = new List<string>{"ConnectionID", "ModelName", "SerialNumber", "Version", "VenderName", "MacAddress"};
            // The dictionary is reused for every camera; each key in keys is overwritten per
            // camera, so no value carries over from the previous one.
            var kvals = new Dictionary<string, string>{{"ConnectionID", string.Empty}, {"ModelName", string.Empty}, {"SerialNo", string.Empty}, {"Version", string.Empty}, {"MacAddress", string.Empty}, {"VenderName", string.Empty}};
            for (UInt16 idx = 0; idx < camcounts; idx++) {
                foreach (var key in keys) {
                    var len = GetCameraInfoValueLength(idx, key);
                    // A length of 0 yields an empty buffer and so an empty string.
                    var buffer = new byte[len];
                    GetCameraInfoValue(idx, key, buffer);
                    kvals[key] = Encoding.ASCII.GetString(buffer);
                }

                // Reads the type by index into an enum where 0 is DEVICE_GEV and 1 is DEVICE_U3V.
                GetCameraType(idx, out var type);
                camList.Add(new CameraInfo(kvals["ConnectionID"], kvals["ModelName"], kvals["SerialNumber"], kvals["Version"], kvals["VenderName"], kvals["MacAddress"], type));
            }

            return camList;
        }
    }
}
