/*
 * Wraps a SecureString with a lazily allocated unmanaged UTF-16 copy. The first read of Value
 * allocates it, later reads return the same pointer, and Dispose zeroes and frees it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Tie.Misc;

namespace Tie.Misc
{
    public sealed class SecureStringHandle : IDisposable
    {
        public IntPtr Value
        {
            get
            {
                return value ?? InitializeHandle();
            }
        }

        public SecureString SecureString { get; private set; }

        private IntPtr? value;

        public SecureStringHandle(SecureString secureString)
        {
            SecureString = secureString;
        }

        /// <summary>
        /// Each call allocates a fresh buffer that Dispose does not track, so the caller must
        /// release it, for example with Marshal.ZeroFreeGlobalAllocUnicode.
        /// </summary>
        public IntPtr CreateCopy()
        {
            using (var copy = SecureString.Copy())
            {
                return Marshal.SecureStringToGlobalAllocUnicode(copy);
            }
        }

        private IntPtr InitializeHandle()
        {
            value = (SecureString != null) ? Marshal.SecureStringToGlobalAllocUnicode(SecureString) : IntPtr.Zero;
            return value.Value;
        }

        public void Dispose()
        {
            if (value.HasValue && value.Value != IntPtr.Zero)
            {
                Marshal.ZeroFreeGlobalAllocUnicode(value.Value);
                // Storing Zero rather than null makes a second Dispose a no-op. With SecureString
                // cleared as well, Value reads Zero after disposal whether or not it was read
                // before.
                value = IntPtr.Zero;
            }

            // The SecureString is dropped, not disposed; it stays owned by whoever passed it in.
            SecureString = null;
        }
    }
}
