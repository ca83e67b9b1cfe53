/*
 * Binds two native pixel helpers for cursor images: one builds an alpha bitmap from XOR and AND
 * mask data, and the other copies pixels between buffers with given row steps.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowMouse
    {
        /// <summary>
        /// bmpData is passed by reference so the native call can return the address of the bitmap
        /// it produced.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowMouse_MakeAlphaFromCursor", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MakeAlphaFromCursor(ref IntPtr bmpData, UInt16 width, UInt16 height, bool premultiplied, IntPtr pXorData, UInt32 pXorSize, IntPtr pAndData, UInt32 pAndSize, int bpp);

        [DllImport("libDaldevelWayk", EntryPoint = "NowMouse_CopySwapRGB", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CopySwapRGB(IntPtr dstata, int dstStep, int width, int height, IntPtr srcData, int srcStep);
    }
}
