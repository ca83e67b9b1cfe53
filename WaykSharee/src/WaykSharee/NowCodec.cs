using System;
using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;


namespace WaykSharee
{
    /// <summary>
    /// Wraps the codec owned by the sharee.
    /// </summary>
    internal class NowCodec : NowObject
    {
        public NowCodec(IntPtr sharee)
            : base(NativeNow.NowSharee_GetCodec(sharee))
        {

        }

        /// <summary>
        /// Signed coordinates and sizes are cast to uint, so negative values wrap. dstStep is the
        /// destination row stride in bytes.
        /// </summary>
        public void Decode(IntPtr dstData, UInt32 dstStep, int x, int y, int width, int height, IntPtr srcData, UInt32 srcSize, ushort codecId)
        {
            NativeNow.NowCodec_Decode(NowPointer, dstData, dstStep, (uint)x, (uint)y, (uint)width, (uint)height, srcData, srcSize, codecId);
        }

        public void SetSize(UInt32 width, UInt32 height)
        {
            NativeNow.NowCodec_SetSize(NowPointer, width, height);
        }

        public void Reset()
        {
            NativeNow.NowCodec_Reset(NowPointer);
        }
    }

}
