/*
 * Wraps a SecureString and turns it on demand into a zero-terminated Unicode global allocation.
 * Value creates that allocation on first read and caches it, and Dispose zeroes and frees it.
 * CreateCopy returns a separate allocation that Dispose never touches.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WaykSharee
{
    internal sealed class SecureStringHandle : IDisposable
    {
        /// <summary>
        /// Null means no allocation has been made yet. IntPtr.Zero means the SecureString was null
        /// or Dispose has run, and in both cases Value keeps returning zero without allocating
        /// again.
        /// </summary>
        IntPtr? value;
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
                return Marshal.SecureStringToGlobalAllocUnicode(copy);
            }
        }

        IntPtr InitializeHandle()
        {
            value = SecureString == null ? IntPtr.Zero : Marshal.SecureStringToGlobalAllocUnicode(SecureString);
            return value.Value;
        }

        public void Dispose()
        {
            if (value != null && value != IntPtr.Zero)
            {
                Marshal.ZeroFreeGlobalAllocUnicode(value.Value);
                value = IntPtr.Zero;
            }

            SecureString = null;
        }
    }
}
