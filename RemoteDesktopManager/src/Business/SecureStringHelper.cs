/*
 * Converts between plain strings and SecureString, and exposes a SecureString's text as unmanaged
 * Unicode memory. SecureStringHandle copies the text out on the first Value read, then zeroes and
 * frees it on Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;


namespace Daldevel.RemoteDesktopManager.Business
{
    public sealed class SecureStringHandle : IDisposable
    {
        private IntPtr? value;

        /// <summary>
        /// After Dispose the field holds IntPtr.Zero rather than null, so later reads return zero
        /// instead of allocating again.
        /// </summary>
        public IntPtr Value => value ?? InitializeHandle();

        public SecureString SecureString { get; private set; }

        public SecureStringHandle(SecureString secureString)
        {
            SecureString = secureString;
        }

        public IntPtr CreateCopy()
        {
            using (var copy = SecureString.Copy())
            {
                // The handle does not track this buffer, so the caller must free it; the
                // intermediate copy is disposed here.
                return Marshal.SecureStringToGlobalAllocUnicode(copy);
            }
        }

        private IntPtr InitializeHandle()
        {
            // A null SecureString caches IntPtr.Zero, which leaves Dispose nothing to free.
            value = (SecureString == null) ? IntPtr.Zero : Marshal.SecureStringToGlobalAllocUnicode(SecureString);
            return value.Value;
        }

        public void Dispose()
        {
            if (value.HasValue && value != IntPtr.Zero)
            {
                Marshal.ZeroFreeGlobalAllocUnicode(value.Value);
                value = IntPtr.Zero;
            }

            SecureString = null;
        }
    }

    public static class SecureStringHelper
    {
        public static SecureString FromString(string str)
        {
            if (str == null)
            {
                return null;
            }

            SecureString ss = new SecureString();

            foreach (char c in str)
            {
                ss.AppendChar(c);
            }

            return ss;
        }

        public static string ToString(SecureString secureString)
        {
            if (secureString == null)
            {
                return null;
            }

            using (var secureStringHandle = new SecureStringHandle(secureString))
            {
                // The managed string is built before the handle zeroes and frees the buffer.
                return Marshal.PtrToStringUni(secureStringHandle.Value);
            }
        }
    }
}
