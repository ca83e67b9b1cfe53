using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Daldevel.Wayk.Net {
    /// <summary>
    /// Tags callbacks that native code calls. Mono matches this attribute by its name, so a local
    /// declaration works. The type argument is accepted but not stored.
    /// </summary>
    class MonoPInvokeCallbackAttribute : Attribute {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }

    /// <summary>
    /// Owns an unmanaged, NUL-terminated UTF-8 copy of a string and must be disposed to free it. A
    /// null string gives a zero Handle and Length 0.
    /// </summary>
    public class NativeUtf8String : IDisposable {
        public NativeUtf8String(String str) {
            if (str == null) {
                Handle = System.IntPtr.Zero;
                return;
            }
            var encpdByteArray = System.Text.Encoding.UTF8.GetBytes(str);
            // Length counts bytes, not characters. For example, "é" encodes to 2 bytes, so the
            // buffer is 3 bytes with the terminator.
            Length = encpdByteArray.Length;
            this.Handle = Marshal.AllocHGlobal(Length + 1);
            System.Runtime.InteropServices.Marshal.Copy(encpdByteArray, 0, Handle, Length);
            // The trailing zero lets native code read the buffer as a C string.
            Marshal.WriteByte(Handle + Length, 0);
        }

        /// <summary>
        ///   Is Unmanaged memory handle
        /// </summary>
        public System.IntPtr Handle { get; protected set; }

        /// <summary>
        ///   Length of native UTF-8 string
        /// </summary>
        public int Length { get; private set; }

        #region - public Operator

        /// <summary>
        ///   Conversion operator for <see cref="System.IntPtr" /> type.
        /// </summary>
        public static implicit operator System.IntPtr(NativeUtf8String container) {
            // A null container passes a zero pointer to native code.
            if (container == null)
                return System.IntPtr.Zero;
            return container.Handle;
        }

        /// <summary>
        ///   Conversion operator from given C# String to new NativeUtf8String
        /// </summary>
        public static implicit operator NativeUtf8String(String str) {
            return new NativeUtf8String(str);
        }

        #endregion - public Operator

        /// <summary>
        ///   Cleanup memory manually
        /// </summary>
        public virtual void Dispose() {
            if (Handle != System.IntPtr.Zero) {
                Marshal.FreeHGlobal(Handle);
                // Clearing Handle makes a second Dispose do nothing instead of freeing twice.
                Handle = System.IntPtr.Zero;
            }
        }
    }
}
