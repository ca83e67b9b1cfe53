/*
 * Holds a cursor image as bytes together with its size and hotspot. The unmanaged constructor
 * copies length bytes from a native buffer into Data and keeps the pointer and length. The managed
 * constructor stores the given array as it is.
 */
using System;
using System.Runtime.InteropServices;

using AppKit;

using CoreGraphics;

using Daldevel.Wayk.Native;

using Foundation;

using WaykView;

namespace WaykSharee
{
    public class ShareeCursor
    {
        internal IntPtr Handle { get; }

        internal Int32 Length { get; }

        public byte[] Data { get; }

        public Int32 Width { get; }

        public Int32 Height { get; }

        public Int32 HotX { get; }

        public Int32 HotY { get; }

        /// <summary>
        /// Unmanaged
        /// </summary>
        public ShareeCursor(IntPtr buffer, Int32 length, Int32 width, Int32 height, Int32 hotX, Int32 hotY) : this(null, width, height, hotX, hotY)
        {
            // The pointer is kept but never freed by this class; the caller still owns that
            // memory.
            Handle = buffer;
            Length = length;

            Data = new byte[length];
            Marshal.Copy (buffer, Data, 0, length);
        }

        /// <summary>
        /// Managed 
        /// </summary>
        public ShareeCursor(byte[] data, Int32 width, Int32 height, Int32 hotX, Int32 hotY)
        {
            // The array reference is stored without copying, so later changes by the caller show
            // through; Handle and Length stay at their defaults.
            Data = data;
            Width = width;
            Height = height;
            HotX = hotX;
            HotY = hotY;
        }
    }
}
