/*
 * Helpers for native interop. They turn delegates into function pointers, read zero-terminated
 * UTF-8 strings from unmanaged memory and copy structs from pointers. Each helper maps a zero
 * pointer to a null result rather than dereferencing it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Daldevel.Wayk.Net
{
    /// <summary>
    /// Helper class for wayk native
    /// </summary>
    public static class WaykMarshaller
    {
        public const int NOW_MAX_PATH = 512;

        /// <summary>
        /// A null delegate gives IntPtr.Zero rather than an exception.
        /// </summary>
        public static IntPtr GetDelegateAddress(Delegate delegateFunc)
        {
            IntPtr functionPointer = IntPtr.Zero;
            if (delegateFunc == null)
                return functionPointer;
            return Marshal.GetFunctionPointerForDelegate(delegateFunc);
        }

        public static unsafe string GetUtf8String(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return null;
            }

            int size = 0;
            byte* pSize = (byte*)ptr;
            // The scan has no limit, so ptr must point to zero-terminated memory. For example, the
            // bytes 'h', 'i', 0 give a size of 2.
            while (pSize[size] != 0)
            {
                ++size;
            }

            // A leading zero byte gives an empty string rather than null, so callers can tell an
            // empty string from a zero pointer.
            if (size == 0)
            {
                return string.Empty;
            }

            byte[] utf8 = new byte[size];
            Marshal.Copy(ptr, utf8, 0, size);

            return GetUtf8String(utf8, 0, size);
        }

        /// <summary>
        /// A zero pointer gives null. Otherwise the struct is copied out of unmanaged memory.
        /// </summary>
        public static T? PtrToStructure<T>(IntPtr ptr) where T : struct
        {
            return (ptr == IntPtr.Zero) ? null
                                        : (T?)Marshal.PtrToStructure(ptr, typeof(T));
        }

        public static string GetUtf8String(byte[] data, int offset, int length)
        {
            return Encoding.UTF8.GetString(data, offset, length);
        }
    }
}
