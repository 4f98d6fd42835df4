/*
 * Holds one native firmware-update session, created from a connection ID and an update file path.
 * Each public method is forwarded to the native function of the same name on that session. The
 * public methods share names with the private imports, and the calls that pass the IntPtr resolve
 * to the imports. The handle in updator is the only state, so every call must come between
 * construction and Dispose.
 */
using GenICamFwUpdateGui.Models;
using System;
using System.Runtime.InteropServices;

namespace LibZenvobexBase2Cs {
    public class GenICamUpdate : IUpdatableChecker, IDisposable {
        /// <summary>
        /// Native session handle from GenICamFwupdate, freed by Dispose or the finalizer.
        /// </summary>
        private IntPtr updator;

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static private extern IntPtr GenICamFwupdate(
            [MarshalAs(UnmanagedType.LPStr)] string connectionId,
            [MarshalAs(UnmanagedType.LPStr)] string gufpath
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static private extern void DeleteUpdator(
            IntPtr p
        );

        /// <summary>
        /// I1 marshals the native return as a one-byte boolean, where nonzero is true.
        /// </summary>
        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static private extern bool IsUpdatable(
            IntPtr p
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static private extern Int32 GetMaximumExecutionTimeoutMs(
            IntPtr p
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static private extern bool Update(
            IntPtr p
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static private extern bool DeviceReset(
            IntPtr p
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static private extern Int32 GetDiscoveryDelayMsAfterReset(
            IntPtr p
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static private extern bool IsBootDone(
            IntPtr p
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static private extern bool IsSucceed(
            IntPtr p
        );

        /// <summary>
        /// The native session is created once here and freed by Dispose, or else by the finalizer.
        /// </summary>
        public GenICamUpdate(in string connectionId, in string gufPath) {
            // The in modifier only keeps the parameters from being reassigned here; both strings
            // are marshaled as ANSI LPStr.
            updator = GenICamFwupdate(connectionId, gufPath);
        }

        ~GenICamUpdate() {
            DeleteUpdator(updator);
        }

        /// <summary>
        /// Frees the native session at once; no method may be called on this object after it.
        /// </summary>
        public void Dispose() {
            DeleteUpdator(updator);
            // Keeps the finalizer from calling DeleteUpdator on the already freed handle.
            GC.SuppressFinalize(this);
        }

        public bool IsUpdatable() {
            return IsUpdatable(updator);
        }

        public int GetMaximumExecutionTimeoutMs() {
            return GetMaximumExecutionTimeoutMs(updator);
        }

        public bool Update() {
            return Update(updator);
        }

        public int GetDiscoveryDelayMsAfterReset() {
            return GetDiscoveryDelayMsAfterReset(updator);
        }

        /// <summary>
        /// Reads the session's discovery delay before issuing the reset and returns it in
        /// milliseconds; the boolean from the native reset is not passed back to the caller.
        /// </summary>
        public int DeviceReset() {
            var delay = GetDiscoveryDelayMsAfterReset(updator);
            DeviceReset(updator);
            return delay;
        }

        public bool IsBootDone() {
            return IsBootDone(updator);
        }

        public bool IsSucceed() {
            return IsSucceed(updator);
        }

    }
}
