/*
 * Wraps a native virtual clipboard. Format names map to numeric ids, aliases and synthesizers are
 * registered against those ids, and the data formats are set or read as id arrays. String
 * arguments are converted to UTF-8 only for the call, and arrays are pinned only while native code
 * runs. Lock and Unlock are separate calls, so the caller must pair them. Free releases the native
 * object directly.
 */
using System;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    /// <summary>
    /// Wayk virtualclipboard.h
    /// </summary>
    public class NowVirtualClipboard : NowObject
    {
        public uint SequenceNumber
        {
            get => NativeNow.NowVirtualClipboard_GetSequenceNumber(this);
            set => NativeNow.NowVirtualClipboard_SetSequenceNumber(this, value);
        }

        public NowVirtualClipboard() : base(NativeNow.NowVirtualClipboard_New())
        {
        }

        public void Lock()
        {
            NativeNow.NowVirtualClipboard_Lock(this);
        }

        public void Unlock()
        {
            NativeNow.NowVirtualClipboard_Unlock(this);
        }

        /// <summary>
        /// The caller supplies the buffer and its capacity in format ids. The return value is the
        /// native count.
        /// </summary>
        public uint GetRegisteredFormats(IntPtr formatIds, uint maxFormats)
        {
            return NativeNow.NowVirtualClipboard_GetRegisteredFormats(this, formatIds, maxFormats);
        }

        public uint RegisterFormat(string formatName)
        {
            using (NativeUtf8String formatNameUtf8 = formatName)
            {
                return NativeNow.NowVirtualClipboard_RegisterFormat(this, formatNameUtf8);
            }
        }

        public uint RegisterFormatAlias(string formatName, string aliasName)
        {
            using (NativeUtf8String formatNameUtf8 = formatName)
            using (NativeUtf8String aliasNameUtf8 = aliasName)
            {
                return NativeNow.NowVirtualClipboard_RegisterFormatAlias(this, formatNameUtf8, aliasNameUtf8);
            }
        }

        public bool RegisterSynthesizer(uint formatId, uint syntheticId, fnNowClipboardSynthesize synthesizeFunc)
        {
            // A null delegate becomes a zero pointer. The caller must keep the delegate referenced
            // for as long as native code may call it, because a function pointer does not keep its
            // delegate alive.
            return NativeNow.NowVirtualClipboard_RegisterSynthesizer(this, formatId, syntheticId, WaykMarshaller.GetDelegateAddress(synthesizeFunc));
        }

        public bool RegisterSynthesizerByName(string formatName, string syntheticName, fnNowClipboardSynthesize synthesizeFunc)
        {
            using (NativeUtf8String formatNameUtf8 = formatName)
            using (NativeUtf8String syntheticNameUtf8 = syntheticName)
            {
                return NativeNow.NowVirtualClipboard_RegisterSynthesizerByName(this, formatNameUtf8, syntheticNameUtf8, WaykMarshaller.GetDelegateAddress(synthesizeFunc));
            }
        }

        public uint GetFormatId(string formatName)
        {
            using (NativeUtf8String formatNameUtf8 = formatName)
            {
                return NativeNow.NowVirtualClipboard_GetFormatId(this, formatNameUtf8);
            }
        }

        /// <summary>
        /// Takes a name that is already a native string pointer, so no conversion is made.
        /// </summary>
        public uint GetFormatId(IntPtr pformatName)
        {
            return NativeNow.NowVirtualClipboard_GetFormatId(this, pformatName);
        }

        /// <summary>
        /// The native name is copied into a managed string. A zero pointer gives null.
        /// </summary>
        public string GetFormatName(uint formatId)
        {
            return WaykMarshaller.GetUtf8String(NativeNow.NowVirtualClipboard_GetFormatName(this, formatId));
        }

        public bool Empty()
        {
            return NativeNow.NowVirtualClipboard_Empty(this);
        }

        public unsafe bool SetDataFormats(uint[] formatIds)
        {
            // Pinning an empty array yields a null pointer, so an empty array sends a zero pointer
            // with a count of 0.
            fixed (void* pFormatIds = formatIds)
            {
                return NativeNow.NowVirtualClipboard_SetDataFormats(this, new IntPtr(pFormatIds), (uint)formatIds.Length);
            }
        }

        /// <summary>
        /// maxFormat is passed unchecked, so the caller must keep it no larger than
        /// formatIds.Length.
        /// </summary>
        public unsafe uint GetDataFormats(uint[] formatIds, uint maxFormat)
        {
            fixed (void* pFormatIds = formatIds)
            {
                return NativeNow.NowVirtualClipboard_GetDataFormats(this, new IntPtr(pFormatIds), maxFormat);
            }
        }

        /// <summary>
        /// dstData and dstSize are passed by reference so that native code can hand back the
        /// converted buffer and its size.
        /// </summary>
        public uint ConvertDataFormat(uint formatid, IntPtr srcData, uint srcSize, ref IntPtr dstData, ref uint dstSize)
        {
            return NativeNow.NowVirtualClipboard_ConvertDataFormat(this, formatid, srcData, srcSize, ref dstData, ref dstSize);
        }

        public void Free()
        {
            NativeNow.NowVirtualClipboard_Free(this);
        }
    }
}
