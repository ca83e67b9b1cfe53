/*
 * Defines the structs and enum codes shared with a native VNC library. Both structs use Sequential
 * layout with Pack = 1, so fields sit back to back with no alignment padding and must match the
 * native layout byte for byte. The enums carry explicit, non-consecutive numbers, so members must
 * keep their values.
 */
using System;
using System.Runtime.InteropServices;
using Tie.Helpers;

namespace Tie.FreeVnc
{
    public enum FreeVncAuthenticationType
    {
        Invalid = 0,
        None = 1,
        Vnc = 2,
        Ultra = 17,
        Ard = 30,
        ArdAskObserve = 31,
        ArdAskControl = 32,
        MsLogon = 113
    }

    public enum FreeVncConnectionMode
    {
        Vnc = 1,
        Ard = 2
    };

    /// <summary>
    /// With Pack = 1, displayId starts at byte 10 after five UInt16 fields, displayFlags at 14,
    /// numberOfDisplays at 18 and displays at 20. ByValArray embeds exactly 25 elements inline.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FreeVncDisplayInfo2
    {
        public UInt16 version;
        public UInt16 globalDisplayWidth;
        public UInt16 globalDisplayHeight;
        public UInt16 globalBackingWidth;
        public UInt16 globalBackingHeight;
        public Int32 displayId;
        public UInt32 displayFlags;
        public UInt16 numberOfDisplays;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=25)]
        public FreeVncDisplay2[] displays;
    }

    /// <summary>
    /// Values match RFB encoding numbers; ZRLE is 16, written as 0x10.
    /// </summary>
    public enum FreeVncEncoding
    {
        Raw = 0x00,
        Hextile = 0x05,
        Zlib = 0x06,
        Tight = 0x07,
        Zrle = 0x10
    }

    public enum FreeVncQuality
    {
        Low = 0x01,
        Medium = 0x02,
        High = 0x03,
        Full = 0x04
    }

    public enum FreeVncSessionRequestType
    {
        AskToShare = 0,
        Share = 1,
        Virtual = 2
    };

    /// <summary>
    /// Packs to 16 bytes: four single bytes, three UInt16 maxima, three shift bytes and a 3-element
    /// inline padding array.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PixelFormat
    {
        public byte bitsPerPixel;
        public byte depth;
        public byte bigEndian;
        public byte trueColor;
        public UInt16 redMax;
        public UInt16 greenMax;
        public UInt16 blueMax;
        public byte redShift;
        public byte greenShift;
        public byte blueShift;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        public byte[] padding;
    }
}
