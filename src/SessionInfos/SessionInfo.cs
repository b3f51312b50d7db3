/*
 * Ties a session GUID to an index, a count and a native handle.
 */
using System;

namespace SessionInfos
{
    internal struct SessionInfo
    {
        public int Index;
        public Guid SessionId;
        public int Count;
        public IntPtr Handle;
    }
}
