/*
 * Wraps a native parser handle for an update file and turns its contents into a GufInfo. GetInfo
 * asks the parser for the number of updates, and for each index reads two separate key/value
 * tables through CreateInfoEntry and CreateConditions: info entries and conditions. Each entry is
 * fetched in two native calls, one for the byte length and one that fills a buffer of exactly that
 * length, then decoded as ASCII. All calls share the handle in _parser, so they must come after
 * construction and before Dispose.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace LibZenvobexBase2Cs {
    /// <summary>
    /// Reads an update file through a native parser handle that lives until Dispose or the
    /// finalizer releases it.
    /// </summary>
    public class GenICamGufInfo : IDisposable {
        /// <summary>
        /// Native parser handle from GufFileParser; it is passed to every native call and released
        /// by Dispose or the finalizer.
        /// </summary>
        private IntPtr _parser;
        /// <summary>
        /// Kept so each Update built by GetInfo can report which file it came from.
        /// </summary>
        private readonly string _gufPath;

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr GufFileParser(
            [MarshalAs(UnmanagedType.LPStr)] string gufpath
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private Int32 DeleteParser(
            IntPtr p
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private UInt16 GetUpdateCounts(
            IntPtr p
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private UInt16 GetInfoEntryCounts(
            IntPtr p,
            UInt16 updateIdx
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private UInt16 GetInfoEntryKeyLength(
            IntPtr p,
            UInt16 updateIdx,
            UInt16 entryIdx
        );

        /// <summary>
        /// Writes the key bytes into a caller-allocated buffer whose size comes from
        /// GetInfoEntryKeyLength for the same pair of indices.
        /// </summary>
        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private IResult GetInfoEntryKey(
            IntPtr p,
            UInt16 updateIdx,
            UInt16 entryIdx,
            [Out] byte[] value
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private UInt16 GetInfoEntryValueLength(
            IntPtr p,
            UInt16 updateIdx,
            UInt16 entryIdx
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private IResult GetInfoEntryValue(
            IntPtr p,
            UInt16 updateIdx,
            UInt16 entryIdx,
            [Out] byte[] value
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private UInt16 GetConditionCounts(
            IntPtr p,
            UInt16 updateIdx
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private UInt16 GetConditionKeyLength(
            IntPtr p,
            UInt16 updateIdx,
            UInt16 entryIdx
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private IResult GetConditionKey(
            IntPtr p,
            UInt16 updateIdx,
            UInt16 entryIdx,
            [Out] byte[] value
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private UInt16 GetConditionValueLength(
            IntPtr p,
            UInt16 updateIdx,
            UInt16 entryIdx
        );

        [DllImport("libZenvobexBase2.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private IResult GetConditionValue(
            IntPtr p,
            UInt16 updateIdx,
            UInt16 entryIdx,
            [Out] byte[] value
        );

        /// <summary>
        /// The native parser is created here and released by Dispose, or else by the finalizer, so
        /// the handle stays valid for every GetInfo call until then.
        /// </summary>
        public GenICamGufInfo(string path) {
            _gufPath = path;
            _parser = GufFileParser(_gufPath);
        }

        ~GenICamGufInfo() {
            DeleteParser(_parser);
        }

        /// <summary>
        /// Releases the native parser and its file at once; GetInfo may not be called after it.
        /// </summary>
        public void Dispose() {
            DeleteParser(_parser);
            // Without this the finalizer would run later and call DeleteParser a second time on
            // the same handle.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each call re-reads the parser and returns a fresh GufInfo; with an update count of zero
        /// the loop is skipped and Updates is empty.
        /// </summary>
        public GufInfo GetInfo() {
            var gufinfo = new GufInfo();
            var updates = GetUpdateCounts(_parser);
            // Indices run from 0 to count minus one, so a count of 2 gives updates 0 and 1, each
            // with its own info and condition tables.
            for (ushort update_idx = 0; update_idx < updates; update_idx++) {
                var info = new Info(CreateInfoEntry(update_idx));
                var cond = new Condition(CreateConditions(update_idx));
                var update = new Update(info, cond, _gufPath);
                gufinfo.AddUpdate(update);
            }

            return gufinfo;
        }

        /// <summary>
        /// Collects every info entry of one update into a dictionary, which Info then maps onto its
        /// properties.
        /// </summary>
        private Dictionary<string, string> CreateInfoEntry(UInt16 updateIdx) {
            var dict = new Dictionary<string, string>();
            var entry_counts = GetInfoEntryCounts(_parser, updateIdx);
            for (UInt16 entry_idx = 0; entry_idx < entry_counts; entry_idx++) {
                var keyLength = GetInfoEntryKeyLength(_parser, updateIdx, entry_idx);
                // A length of 0 gives an empty array and so an empty string.
                var keyBuffer = new byte[keyLength];
                GetInfoEntryKey(_parser, updateIdx, entry_idx, keyBuffer);
                // Encoding.ASCII replaces each byte above 127 with '?'.
                var key = Encoding.ASCII.GetString(keyBuffer);

                var valueLength = GetInfoEntryValueLength(_parser, updateIdx, entry_idx);
                var valueBuffer = new byte[valueLength];
                GetInfoEntryValue(_parser, updateIdx, entry_idx, valueBuffer);
                var value = Encoding.ASCII.GetString(valueBuffer);

                // Add throws ArgumentException if the same key appears twice within one update,
                // which aborts the whole GetInfo call.
                dict.Add(key, value);
            }
            return dict;
        }

        /// <summary>
        /// Follows the same two-call pattern as CreateInfoEntry, but over the condition table,
        /// whose entries feed Condition.
        /// </summary>
        private Dictionary<string, string> CreateConditions(UInt16 updateIdx) {
            var dict = new Dictionary<string, string>();
            var entry_counts = GetConditionCounts(_parser, updateIdx);
            for (UInt16 entry_idx = 0; entry_idx < entry_counts; entry_idx++) {
                var keyLength = GetConditionKeyLength(_parser, updateIdx, entry_idx);
                var keyBuffer = new byte[keyLength];
                GetConditionKey(_parser, updateIdx, entry_idx, keyBuffer);
                var key = Encoding.ASCII.GetString(keyBuffer);

                var valueLength = GetConditionValueLength(_parser, updateIdx, entry_idx);
                var valueBuffer = new byte[valueLength];
                GetConditionValue(_parser, updateIdx, entry_idx, valueBuffer);
                var value = Encoding.ASCII.GetString(valueBuffer);

                // A duplicated condition key throws here in the same way.
                dict.Add(key, value);
            }

            return dict;
        }
    }
}
