/*
 * Wraps a native codec context. SetSize sets the dimensions, and Decode hands a source buffer and
 * a target region (x, y, width, height) in the destination to the native decode-and-record call.
 * Reset resets the codec, and IsSupported asks about a codec id cast to UInt16.
 */
using System;

using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net {
    public class NowCodec : NowObject {
        public NowCodec(IntPtr context) : base(context) { }

        public void SetSize(UInt32 width, UInt32 height) {
            NativeNow.NowCodec_SetSize(this, width, height);
        }

        public void Decode(IntPtr destination, UInt32 dstStep, UInt32 x, UInt32 y, UInt32 width, UInt32 height,
            IntPtr source, UInt32 sourceSize, UInt16 codecId) {
            NativeNow.NowCodec_DecodeAndRecord(this, destination, dstStep, x, y, width, height, source, sourceSize,
                codecId);
        }

        public void Reset() {
            NativeNow.NowCodec_Reset(this);
        }

        public bool IsSupported(CodecId codecId) => NativeNow.NowCodec_IsSupported(this, (UInt16)codecId);
    }
}
