/*
 * Moves strings across the native boundary as null-terminated UTF-8. CString owns an AllocHGlobal
 * copy of a managed string and converts implicitly to its pointer, so callers can write using var
 * p = (CString)s and pass p to P/Invoke. FromCString goes the other way, decoding native bytes
 * into a string.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Daldevel.Rdp.Native
{
    public class CString : IDisposable
    {
        private readonly bool zeroOnDispose;

        public IntPtr Handle { get; private set; }

        public int Length { get; private set; }

        public CString(string str) : this(str, false)
        {
        }

        public CString(string str, bool zeroOnDispose)
        {
            this.zeroOnDispose = zeroOnDispose;
            this.Handle = IntPtr.Zero;

            // A null string leaves Handle at zero and Length at 0, and the implicit IntPtr
            // conversion passes that on as a null pointer.
            if (str != null)
            {
                var bytes = Encoding.UTF8.GetBytes(str);
                // Length is the UTF-8 byte count, not the character count: "é" gives 2, and the
                // block is 3 bytes with the terminator.
                this.Length = bytes.Length;
                this.Handle = Marshal.AllocHGlobal(this.Length + 1);
                Marshal.Copy(bytes, 0, this.Handle, this.Length);
                Marshal.WriteByte(this.Handle + this.Length, 0);
            }
        }

        public virtual unsafe void Dispose()
        {
            if (this.Handle != IntPtr.Zero)
            {
                // Overwrites all Length + 1 bytes before freeing, when the constructor asked for
                // it.
                if (this.zeroOnDispose)
                {
                    var span = new Span<byte>(this.Handle.ToPointer(), this.Length + 1);
                    span.Clear();
                }

                Marshal.FreeHGlobal(this.Handle);
                // Resetting to zero makes a repeated Dispose do nothing.
                this.Handle = IntPtr.Zero;
            }
        }

        public static implicit operator IntPtr(CString container)
        {
            return container != null ? container.Handle : IntPtr.Zero;
        }

        public static implicit operator CString(string str)
        {
            return new CString(str);
        }
    }

    public static class CStringExtensions
    {
        public static unsafe string FromCString(this IntPtr ptr, int length = 0)
        {
            if (ptr == IntPtr.Zero)
            {
                return null;
            }

            // A length of 0 means scan to the terminator. A nonzero length reads exactly that many
            // bytes, embedded NULs included.
            if (length == 0)
            {
                var pBuffer = (byte*)ptr.ToPointer();
                while (pBuffer[length] != 0)
                {
                    length++;
                }
            }

            // A first byte of NUL gives string.Empty, while null is returned only for a zero
            // pointer.
            if (length == 0)
            {
                return string.Empty;
            }

            var buffer = new byte[length];
            Marshal.Copy(ptr, buffer, 0, length);
            return Encoding.UTF8.GetString(buffer, 0, length);
        }
    }
}
