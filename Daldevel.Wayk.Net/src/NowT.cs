/*
 * Holds the handle native code returns for a string, passed as UTF-8. Implicit conversions let an
 * instance be passed where an IntPtr is expected and read back as a managed string. Dispose does
 * nothing, so no native memory is released here. T does the same lookup in one call and returns
 * only the resulting string.
 */
using System;
using System.Text;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    /// <summary>
    /// Wayk NOW_T
    /// </summary>
    public class NowT : IDisposable
    {
        public IntPtr Handle { get; protected set; }

        public NowT(string t)
        {
            // The temporary UTF-8 copy lasts only for the native call. Only the returned handle is
            // kept.
            using (NativeUtf8String tmp = t)
            {
                Handle = NativeNow.NowT(tmp);
            }
        }

        public static implicit operator IntPtr(NowT nowT)
        {
            return nowT.Handle;
        }

        public static implicit operator NowT(string str)
        {
            return new NowT(str);
        }

        public static implicit operator string(NowT nowT)
        {
            return WaykMarshaller.GetUtf8String(nowT);
        }

        public override string ToString()
        {
            return this;
        }

        public static unsafe string T(string name)
        {
            // The extra byte stays zero and ends the string for native code. For example, "ab"
            // becomes 3 bytes: 'a', 'b', 0.
            byte[] data = new byte[Encoding.UTF8.GetByteCount(name) + 1];
            Encoding.UTF8.GetBytes(name).CopyTo(data, 0);
            // Pinning stops the collector from moving the array while native code reads it.
            fixed (byte* namePtr = data)
            {
                string tName = WaykMarshaller.GetUtf8String(NativeNow.NowT((IntPtr)namePtr));
                return tName;
            }
        }

        public void Dispose()
        {
            return;
        }
    }
}
