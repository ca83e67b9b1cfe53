/*
 * Exposes a native file-transfer session's size, progress, name and ID as properties. Each
 * property queries the native context on every read, with no caching. Two static helpers format
 * byte counts and times by having native code write UTF-8 text into a temporary unmanaged buffer,
 * which is copied to a managed string and freed.
 */
using System;
using System.Runtime.InteropServices;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    public class NowFileTransferSession : NowObject
    {
        public UInt64 FileSize => NativeNow.NowFileTransferSessionContext_GetFileSize(this);

        public UInt64 TransferSize => NativeNow.NowFileTransferSessionContext_GetTransferSize(this);

        public string FileName => WaykMarshaller.GetUtf8String(NativeNow.NowFileTransferSessionContext_GetFileName(this));

        public UInt16 ID => NativeNow.NowFileTransferSessionContext_GetId(this);

        /// <summary>
        /// Formats the size into a 16-byte native buffer.
        /// </summary>
        public string FileSizeStr => GetSizeString(16, this.FileSize);

        public string TransferSizeStr => GetSizeString(16, this.TransferSize);

        public static string GetSizeString(int allocSize, ulong size)
        {
            // The buffer is freed right after its text is copied into a managed string, so the
            // returned string does not depend on it.
            var output = Marshal.AllocHGlobal(allocSize);
            NativeNow.NowFileTransfer_GetSizeString(size, output);
            var str = WaykMarshaller.GetUtf8String(output);
            Marshal.FreeHGlobal(output);

            return str;
        }

        public static string GetTimeString(ulong remainingTime, int level)
        {
            // Time strings get a fixed 128-byte buffer. The level argument is passed through
            // unchanged to the native formatter.
            var output = Marshal.AllocHGlobal(128);
            NativeNow.NowFileTransfer_GetTimeString(remainingTime, output, level);
            string str = WaykMarshaller.GetUtf8String(output);
            Marshal.FreeHGlobal(output);

            return str;
        }

        public NowFileTransferSession(IntPtr context) : base(context)
        {
        }
    }
}
