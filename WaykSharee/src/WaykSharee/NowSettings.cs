using System;
using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;


namespace WaykSharee
{
    /// <summary>
    /// Creates its own native settings with a zero flag and a null parent.
    /// </summary>
    internal class NowSettings : NowObject
    {
        public NowSettings()
            : base(NativeNow.NowSettings_New((uint)0, IntPtr.Zero))
        {
        }

        public string GetTargetHostName()
        {
            return WaykMarshaller.GetUtf8String(NativeNow.NowSettings_GetTargetHostname(NowPointer));
        }

        public int GetTargetPort()
        {
            // The unsigned native port is cast to int.
            return (int)NativeNow.NowSettings_GetTargetPort(NowPointer);
        }

        public void SetTargetHostName(string host)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(host))
                NativeNow.NowSettings_SetTargetHostname(NowPointer, ptr);
        }

        public void SetPreferRelay(bool preferRelay)
        {
            NativeNow.NowSettings_SetPreferRelay(NowPointer, preferRelay);
        }

        public bool GetPreferRelay()
        {
            return NativeNow.NowSettings_GetPreferRelay(NowPointer);
        }

        public void SetQualityMode(int mode)
        {
            // The mode int is cast straight to the enum without validation.
            NativeNow.NowSettings_SetQualityMode(NowPointer, (NowQualityMode)mode);
        }

        public void SetLoggingLevel(uint val)
        {
            NativeNow.NowSettings_SetLoggingLevel(NowPointer, val);
        }

        public string GetTargetId()
        {
            return WaykMarshaller.GetUtf8String(NativeNow.NowSettings_GetTargetId(NowPointer));
        }

        public void SetTargetId(string val)
        {
            // The value is marshalled as UTF-8 and released after the call.
            using (NativeUtf8String ptr = new NativeUtf8String(val))
                NativeNow.NowSettings_SetTargetId(NowPointer, ptr);
        }

        public void SetTargetPort(uint val)
        {
            NativeNow.NowSettings_SetTargetPort(NowPointer, val);
        }

        public void SetTargetPassword(string val)
        {
            using (NativeUtf8String ptr = new NativeUtf8String(val))
                NativeNow.NowSettings_SetTargetPassword(NowPointer, ptr);
        }

        public uint GetQualityMode()
        {
            return (uint)NativeNow.NowSettings_GetQualityMode(NowPointer);
        }

        public uint GetLoggingLevel()
        {
            return NativeNow.NowSettings_GetLoggingLevel(NowPointer);
        }
    }
}
