/*
 * Defines blittable-style structs and byte-sized enums that mirror native layouts for interop
 * marshaling. The NowString structs hold a length byte followed by a fixed inline byte buffer, and
 * convert to managed strings by decoding only the first len bytes as UTF-8. The GUID struct and
 * the licence enums give typed views of values exchanged with native code.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
    /// <summary>
    /// Sequential layout places the one-byte length directly before a 16-byte inline array, so the
    /// struct marshals as 17 bytes with no pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NowString16
    {
        public byte len;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] str;

        /// <summary>
        /// Decodes only str[0..len), so trailing buffer bytes are ignored; len above 16, or a null
        /// str on a default struct, makes GetString throw. For example, len 3 over bytes
        /// 'a','b','c',0… yields "abc".
        /// </summary>
        public static implicit operator string (NowString16 str) => System.Text.Encoding.UTF8.GetString(str.str, 0, str.len);
        /// <summary>
        /// Routes through the implicit conversion above, so ToString and string assignment give the
        /// same text.
        /// </summary>
        public override string ToString() => this;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NowString32
    {
        public byte len;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] str;

        /// <summary>
        /// Same decoding as NowString16, bounded by the 32-byte buffer.
        /// </summary>
        public static implicit operator string (NowString32 str) => System.Text.Encoding.UTF8.GetString(str.str, 0, str.len);
        public override string ToString() => this;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NowString64
    {
        public byte len;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] str;

        public static implicit operator string (NowString64 str) => System.Text.Encoding.UTF8.GetString(str.str, 0, str.len);
        public override string ToString() => this;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NowString128
    {
        public byte len;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] str;

        public static implicit operator string (NowString128 str) => System.Text.Encoding.UTF8.GetString(str.str, 0, str.len);
        public override string ToString() => this;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NowString256
    {
        public byte len;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] str;

        public static implicit operator string (NowString256 str) => System.Text.Encoding.UTF8.GetString(str.str, 0, str.len);
        public override string ToString() => this;
    }

    public class NowProto
    {
        [Flags]
        public enum NowAssociateFlags : ushort
        {
            NOW_ASSOCIATE_FLAG_ACTIVE = 1,
        }
    }

    /// <summary>
    /// Field order and sizes (4, 2, 2, then 8 inline bytes) give a 16-byte sequential layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GUID
    {
        public uint data1;
        public ushort data2;
        public ushort data3;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] data4;
    }

    /// <summary>
    /// Bit flags, so values combine with bitwise OR, e.g. Trial | Server is 17.
    /// </summary>
    [Flags]
    public enum LicoriceFlags : byte
    {
        Trial = 1,
        Test = 2,
        Nfr = 4,
        Subscription = 8,
        Server = 16,
        /// <summary>
        /// Alias sharing the value 16 with Server; enum-to-string of 16 may print either name.
        /// </summary>
        TYPE_SERVER = Server,
    }

    public enum LicoriceProduct : byte
    {
        RemoteDesktopManager = 1,
        PasswordVaultManager = 2,
        OnlineDatabase = 3,
        PasswordServer = 4,
        PasswordServerCal = 5,
        WaykNow = 20,
        WaykDen = 21,
        WAYK_NOW = WaykNow,
    }

    public enum LicoriceTime : uint
    {
        Min = 1234567890,
        /// <summary>
        /// Equals uint.MaxValue, the largest value the uint backing type can hold.
        /// </summary>
        Infinite = 4294967295,
    }

    public enum LicoriceType : byte
    {
        None = 0,
        Free = 1,
        Basic = 2,
        Professional = 3,
        Enterprise = 4,
        Team = 5,
        Corporate = 6,
        Platinum = 7,
        Site = 10,
        Country = 11,
        Global = 12,
    }
}
