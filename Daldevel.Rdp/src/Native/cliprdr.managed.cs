/*
 * Wraps a native clipboard handle from the DaldevelRdp library in a disposable class and forwards
 * each operation through the Ffi P/Invoke declarations. The Handle setter is the one place the
 * native clipboard is destroyed: the constructor assigns a fresh handle, and Dispose assigns zero,
 * which destroys the current one. String overloads turn names into temporary null-terminated UTF-8
 * buffers. Methods that return arrays copy the native result into managed memory before passing
 * the native buffer to NativeRdp.Ffi.Deallocate.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native
{
    public class Clipboard : IDisposable
    {
        /// <summary>
        /// An opaque 64-bit id kept on the native side; reads and writes go straight through with
        /// no caching here.
        /// </summary>
        public ulong Owner
        {
            get => Ffi.ClipboardGetOwner(this.Handle);
            set => Ffi.ClipboardSetOwner(this.Handle, value);
        }
        private IntPtr Handle
        {
            get => handle;

            // Assigning any value destroys the previously held clipboard first. A second Dispose
            // therefore finds zero and destroys nothing.
            set
            {
                if (this.handle != IntPtr.Zero)
                {
                    Ffi.ClipboardDestroy(this.handle);
                    this.handle = IntPtr.Zero;
                }

                handle = value;
            }
        }

        private IntPtr handle = IntPtr.Zero;

        public Clipboard()
        {
            this.Handle = Ffi.ClipboardCreate();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // No finalizer is declared, so the native clipboard is destroyed only when Dispose is
            // called.
            this.Handle = IntPtr.Zero;
        }

        /// <summary>
        /// Forwarded as is. Nothing here tracks lock state, so callers must pair Lock with Unlock
        /// themselves.
        /// </summary>
        public void Lock()
        {
            Ffi.ClipboardLock(this.Handle);
        }

        public void Unlock()
        {
            Ffi.ClipboardUnlock(this.Handle);
        }

        public bool Empty()
        {
            return Ffi.ClipboardEmpty(this.Handle);
        }

        public uint FormatCount()
        {
            return Ffi.ClipboardCountFormats(this.Handle);
        }

        public uint RegisteredFormatCount()
        {
            return Ffi.ClipboardCountRegisteredFormats(this.Handle);
        }

        public uint RegisterFormat(IntPtr pName)
        {
            return Ffi.ClipboardRegisterFormat(this.Handle, pName);
        }

        public uint RegisterFormat(string name)
        {
            // The cast allocates a null-terminated UTF-8 copy, and the implicit IntPtr conversion
            // passes its Handle. The using declaration frees the copy after the native call
            // returns. A null name becomes IntPtr.Zero.
            using var strWrapper = (CString)name;
            return this.RegisterFormat(strWrapper);
        }

        public uint GetFormatId(IntPtr pName)
        {
            return Ffi.ClipboardGetFormatId(this.Handle, pName);
        }

        public uint GetFormatId(string name)
        {
            // Uses the same temporary-buffer pattern as RegisterFormat(string).
            using var strWrapper = (CString)name;
            return this.GetFormatId(strWrapper);
        }

        public uint[] GetFormatIds()
        {
            // The native call returns the count and writes a buffer holding that many uint ids.
            // The ids are copied into a managed array before the buffer goes to Deallocate, so the
            // result stays valid afterwards.
            var count = Ffi.ClipboardGetFormatIds(this.Handle, out IntPtr pFormats);
            var result = pFormats.ToArray<uint>((int) count);
            NativeRdp.Ffi.Deallocate(pFormats);
            return result;
        }

        public uint[] GetRegisteredFormatIds()
        {
            // Follows the same copy-then-deallocate sequence as GetFormatIds.
            var count = Ffi.ClipboardGetRegisteredFormatIds(this.Handle, out IntPtr pFormats);
            var result = pFormats.ToArray<uint>((int) count);
            NativeRdp.Ffi.Deallocate(pFormats);
            return result;
        }

        public string GetFormatName(uint formatId)
        {
            // Decodes the native name as UTF-8 up to its terminator; a zero pointer gives null.
            return this.GetFormatNamePtr(formatId).FromCString();
        }

        public IntPtr GetFormatNamePtr(uint formatId)
        {
            return Ffi.ClipboardGetFormatName(this.Handle, formatId);
        }

        public byte[] GetData(uint formatId)
        {
            // The native call fills in size with the byte count of the returned buffer. A zero
            // pointer means no data for that format and yields null rather than an empty array.
            var size = 0u;
            var pDest = Ffi.ClipboardGetData(this.Handle, formatId, ref size);
            if (pDest == IntPtr.Zero)
            {
                return null;
            }

            var dest = new byte[size];
            // The bytes are copied before deallocation so the returned array owns them; for
            // example, a size of 12 gives a 12-byte array.
            Marshal.Copy(pDest, dest, 0, (int)size);
            NativeRdp.Ffi.Deallocate(pDest);

            return dest;
        }

        /// <summary>
        /// Returns the native buffer itself and reports its byte count through size. Unlike
        /// GetData, nothing here copies or deallocates the buffer.
        /// </summary>
        public IntPtr GetDataPtr(uint formatId, ref uint size)
        {
            return Ffi.ClipboardGetData(this.Handle, formatId, ref size);
        }

        public bool SetData(uint formatId, byte[] data)
        {
            // The array is pinned so the garbage collector cannot move it while native code reads
            // from its address. The pin is released once the native call returns.
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            var pData = handle.AddrOfPinnedObject();
            var result = this.SetData(formatId, pData, (uint)data.Length);
            handle.Free();
            
            return result;
        }

        public bool SetData(uint formatId, IntPtr data, uint length)
        {
            return Ffi.ClipboardSetData(this.Handle, formatId, data, length);
        }

        /// <summary>
        /// Cdecl signature for a synthesizer callback passed as pfnSynthesize to
        /// ClipboardRegisterSynthesizer. A delegate passed as a function pointer must stay
        /// referenced for as long as native code may call it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate IntPtr CLIPBOARD_SYNTHESIZE_FN(IntPtr clipboard, uint formatId, IntPtr data, ref uint pSize);

        /// <summary>
        /// Cdecl entry points in the DaldevelRdp library. Every entry except ClipboardCreate takes
        /// the clipboard handle as its first argument.
        /// </summary>
        internal static class Ffi
        {
            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_lock", CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClipboardLock(IntPtr clipboard);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_unlock", CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClipboardUnlock(IntPtr clipboard);

            /// <summary>
            /// The U1 marshalling reads a one-byte native bool instead of the default four-byte
            /// Win32 BOOL.
            /// </summary>
            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_empty", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            public static extern bool ClipboardEmpty(IntPtr clipboard);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_count_formats", CallingConvention = CallingConvention.Cdecl)]
            public static extern uint ClipboardCountFormats(IntPtr clipboard);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_get_format_ids", CallingConvention = CallingConvention.Cdecl)]
            public static extern uint ClipboardGetFormatIds(IntPtr clipboard, out IntPtr ppFormatIds);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_count_registered_formats", CallingConvention = CallingConvention.Cdecl)]
            public static extern uint ClipboardCountRegisteredFormats(IntPtr clipboard);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_get_registered_format_ids", CallingConvention = CallingConvention.Cdecl)]
            public static extern uint ClipboardGetRegisteredFormatIds(IntPtr clipboard, out IntPtr ppFormatIds);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_register_format", CallingConvention = CallingConvention.Cdecl)]
            public static extern uint ClipboardRegisterFormat(IntPtr clipboard, IntPtr name);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_register_synthesizer", CallingConvention = CallingConvention.Cdecl)]
            public static extern uint ClipboardRegisterSynthesizer(IntPtr clipboard, uint formatId, uint syntheticId, IntPtr pfnSynthesize);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_get_format_id", CallingConvention = CallingConvention.Cdecl)]
            public static extern uint ClipboardGetFormatId(IntPtr clipboard, IntPtr name);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_get_format_name", CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr ClipboardGetFormatName(IntPtr clipboard, uint formatId);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_get_data", CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr ClipboardGetData(IntPtr clipboard, uint formatId, ref uint pSize);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_set_data", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            public static extern bool ClipboardSetData(IntPtr clipboard, uint formatId, IntPtr data, uint size);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_get_owner", CallingConvention = CallingConvention.Cdecl)]
            public static extern ulong ClipboardGetOwner(IntPtr clipboard);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_set_owner", CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClipboardSetOwner(IntPtr clipboard, ulong ownerId);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_create", CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr ClipboardCreate();

            [DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_clipboard_destroy", CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClipboardDestroy(IntPtr clipboard);
        }
    }
}
