using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native;

public partial class NativeRdp
{
    /// <summary>
    /// The engine's structs that the wrapper reads and writes, with the fields it uses, in the
    /// order it sets them.
    /// </summary>
    internal static partial class Ffi
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct DISPLAY_CONTROL_MONITOR_LAYOUT
        {
            public uint Flags;
            public int Left;
            public int Top;
            public uint Width;
            public uint Height;
            public uint PhysicalWidth;
            public uint PhysicalHeight;
            public uint Orientation;
            public uint DesktopScaleFactor;
            public uint DeviceScaleFactor;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct MONITOR_ATTRIBUTES
        {
            public uint PhysicalWidth;
            public uint PhysicalHeight;
            public uint Orientation;
            public uint DesktopScaleFactor;
            public uint DeviceScaleFactor;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct rdpMonitor
        {
            public int X;
            public int Y;
            public int Width;
            public int Height;
            public uint IsPrimary;
            public uint OrigScreen;
            public MONITOR_ATTRIBUTES Attributes;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct RDP_KEYBOARD_LAYOUT
        {
            public uint code;
            public nint name;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct SmartCardKeyInfo
        {
            public nint certPath;
            public nint keyPath;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct SmartCardCertInfo
        {
            [MarshalAs(UnmanagedType.LPWStr)] public string csp;
            [MarshalAs(UnmanagedType.LPWStr)] public string reader;
            public nint pkInitArgs;
            public uint slotId;
            public nint keyName;
            [MarshalAs(UnmanagedType.LPWStr)] public string containerName;
            public nint upn;
            public nint userHint;
            public nint domainHint;
            public nint subject;
            public nint issuer;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)] public byte[] sha1Hash;
            public nint certificate;
            public nint key_info;
        }
    }
}
