/*
 * Turns a cursor description read from unmanaged memory into an NSImage. CreateCursor marshals the
 * struct and, for colour and mono cursors, has the native helper write a pixel buffer into bmpData
 * from the XOR and AND masks. Alpha cursors, and any other type, use bmpData as delivered.
 * InitWithCGImage then copies those 32-bit pixels into a new buffer and wraps it as a CGImage.
 */
using System;
using System.Runtime.InteropServices;

using AppKit;

using CoreGraphics;

using Daldevel.Wayk.Native;

using Foundation;

namespace WaykSharee
{
    class CursorHelper
    {
        const int NOW_MOUSE_CURSOR_TYPE_MONO = 0x00;
        const int NOW_MOUSE_CURSOR_TYPE_COLOR = 0x01;
        const int NOW_MOUSE_CURSOR_TYPE_ALPHA = 0x02;

        /// <summary>
        /// Sequential layout with 2-byte packing puts type at 0, flags at 1, id at 2, hotX at 4,
        /// hotY at 6, width at 8 and height at 10. The three sizes sit at 12, 16 and 20, and the
        /// pointers start at 24, so reordering fields breaks the native read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct NowMouseCursorDef
        {
            public byte type;
            public byte flags;
            public UInt16 id;
            public UInt16 hotX;
            public UInt16 hotY;
            public UInt16 width;
            public UInt16 height;
            public UInt32 andSize;
            public UInt32 xorSize;
            public UInt32 bmpSize;
            public IntPtr andData;
            public IntPtr xorData;
            public IntPtr bmpData;
        }

        public static NSImage CreateCursor(IntPtr cursor)
        {
            NowMouseCursorDef mouseCursor = (NowMouseCursorDef)Marshal.PtrToStructure(cursor, typeof(NowMouseCursorDef));
            if (mouseCursor.type == NOW_MOUSE_CURSOR_TYPE_COLOR) {
                // bmpData is passed by ref so the helper can replace the pointer; the last
                // argument is 32 here and 1 for mono cursors.
                NativeNow.NowMouse_MakeAlphaFromCursor(ref mouseCursor.bmpData, mouseCursor.width, mouseCursor.height,false, mouseCursor.xorData, mouseCursor.xorSize, mouseCursor.andData, mouseCursor.andSize, 32);
            }
            else if (mouseCursor.type == NOW_MOUSE_CURSOR_TYPE_MONO) {
                NativeNow.NowMouse_MakeAlphaFromCursor(ref mouseCursor.bmpData, mouseCursor.width, mouseCursor.height, false, mouseCursor.xorData, mouseCursor.xorSize, mouseCursor.andData, mouseCursor.andSize, 1);
            }

            return InitWithCGImage(mouseCursor.bmpData, mouseCursor.width, mouseCursor.height);
        }

        public static NSImage InitWithCGImage(IntPtr data, int width, int height)
        {
            // Rows are assumed to be four bytes per pixel with no padding, so a 32 by 32 cursor
            // needs 4096 bytes and a stride of 128.
            int dataLength = width * height * 4;
            IntPtr dstData = Marshal.AllocHGlobal(dataLength);

            NativeNow.NowMouse_CopySwapRGB(dstData, width * 4, width, height, data, width * 4);

            CGDataProvider provider = new CGDataProvider (NSData.FromBytesNoCopy (dstData, (nuint)(uint)dataLength));
            CGColorSpace colorSpace = CGColorSpace.CreateDeviceRGB ();
            return new NSImage (new CGImage (width, height, 8, 32, width * 4, colorSpace, CGBitmapFlags.ByteOrderDefault | CGBitmapFlags.Last, provider, null, true, CGColorRenderingIntent.Default), new CGSize (width, height));
        }
    }    
}
