/*
 * Binds the video decoder. GetCodec fetches the codec handle from a sharee, SetSize and Reset
 * prepare it, and Decode writes a decoded rectangle into a pixel buffer owned by the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowCodec
    {
        /// <summary>
        /// dstStep is the row stride of dstData, the rectangle at x, y with size width by height is
        /// the target region, and srcSize tells the native side how many bytes of srcData to read
        /// for codecId.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowCodec_Decode", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Decode(IntPtr ctx, IntPtr dstData, UInt32 dstStep, int x, int y, int width, int height, IntPtr srcData, UInt32 srcSize, UInt16 codecId);

        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_GetCodec", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetCodec(IntPtr sharee);

        [DllImport("libDaldevelWayk", EntryPoint = "NowCodec_SetSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetSize(IntPtr input, UInt32 width, UInt32 height);

        [DllImport("libDaldevelWayk", EntryPoint = "NowCodec_Reset", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Reset(IntPtr codec);
    }
}
