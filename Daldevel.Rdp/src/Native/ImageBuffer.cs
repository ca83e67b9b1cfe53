/*
 * Exposes a block of bytes as a pointer and a length, either by pinning a managed array or by
 * wrapping a native pointer. Dispose releases whichever hold it has and then zeroes both values.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native
{
    public class ImageBuffer : IDisposable
    {
        public nint Handle { get; private set; }

        public nuint Length { get; private set; }

        public bool Valid => Handle != IntPtr.Zero && Length > 0;

        private readonly bool owner;

        private GCHandle gcHandle;

        public ImageBuffer(byte[] data)
        {
            // Pinning keeps the array's address fixed until Dispose frees the handle.
            gcHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
            Handle = gcHandle.AddrOfPinnedObject();
            Length = (uint)data.Length;
            owner = false;
        }

        public ImageBuffer(nint handle, nuint length)
        : this(handle, length, false)
        {
        }

        internal ImageBuffer(nint handle, nuint length, bool owner)
        {
            Handle = handle;
            Length = length;
            // Only an owning buffer calls libc free on its pointer during Dispose.
            this.owner = owner;
        }

        public unsafe Span<byte> AsSpan()
        {
            if (Handle == IntPtr.Zero || Length == 0)
            {
                return Span<byte>.Empty;
            }

            return new Span<byte>(Handle.ToPointer(), (int)Length);
        }

        public void Dispose()
        {
            if (owner && Handle != IntPtr.Zero)
            {
                free(Handle);
            }

            if (gcHandle.IsAllocated)
            {
                gcHandle.Free();
            }

            // Zeroing here makes a second Dispose do nothing, because the handle check and
            // IsAllocated both come out false.
            Handle = IntPtr.Zero;
            Length = 0;
        }

        [DllImport("libc", CallingConvention = CallingConvention.Cdecl)]
        private static extern void free(nint ptr);
    }
}
