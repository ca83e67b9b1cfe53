/*
 * Numeric constants for building RDP keyboard and pointer input, plus a table that classifies
 * Apple keyboard type numbers as ANSI, ISO or JIS layouts. Each flag is a single distinct bit, so
 * flags combine with bitwise OR. The table maps an index to one of three layout codes.
 */
namespace Daldevel.RemoteConnections
{
    public class RDPConstants
    {
        /// <summary>
        /// Both constants hold 256 (0x100) but differ in type: KBDEXT is ushort and
        /// KBD_FLAGS_EXTENDED is int.
        /// </summary>
        public static readonly ushort KBDEXT = 256;
        public static readonly int KBD_FLAGS_EXTENDED = 256;
        /// <summary>
        /// Down (0x4000) and release (0x8000) are separate bits that combine with the extended bit.
        /// For example, an extended key release is 256 | 32768 = 33024.
        /// </summary>
        public static readonly int KBD_FLAGS_DOWN = 16384;
        public static readonly int KBD_FLAGS_RELEASE = 32768;

        /// <summary>
        /// PTRFLAGS_DOWN (0x8000) combines with one button bit, so a left press is 32768 | 4096 =
        /// 36864. In RDP, a button event without the down bit, such as 4096 alone, is a release.
        /// </summary>
        public static readonly int PTRFLAGS_DOWN = 32768;
        /// <summary>
        /// A plain move sets only this bit, 2048 (0x800).
        /// </summary>
        public static readonly int PTRFLAGS_MOVE = 2048;
        public static readonly int PTRFLAGS_LBUTTON = 4096;
        public static readonly int PTRFLAGS_RBUTTON = 8192;
        public static readonly int PTRFLAGS_MBUTTON = 16384;
        /// <summary>
        /// A wheel event sets 0x200. In RDP the low bits carry the rotation amount, and 0x100 marks
        /// that amount as negative. For example, 512 | 256 | 120 = 888.
        /// </summary>
        public static readonly int PTRFLAGS_WHEEL = 512;
        public static readonly int PTRFLAGS_WHEEL_NEGATIVE = 256;

        /// <summary>
        /// Two codes telling which key code set a value comes from: Apple virtual key codes (1) or
        /// evdev codes (2).
        /// </summary>
        public static readonly uint KEYCODE_TYPE_APPLE = 1;
        public static readonly uint KEYCODE_TYPE_EVDEV = 2;

        public static readonly uint APPLE_VK_ANSI_Grave = 50;
        public static readonly uint APPLE_VK_CapsLock = 57;
        public static readonly uint APPLE_VK_ISO_Section = 10;

        /// <summary>
        /// These three values, 0, 1 and 2, are the only ones stored in APPLE_KEYBOARDS.
        /// </summary>
        public static readonly int APPLE_KEYBOARD_TYPE_ANSI = 0;
        public static readonly int APPLE_KEYBOARD_TYPE_ISO = 1;
        public static readonly int APPLE_KEYBOARD_TYPE_JIS = 2;

        /// <summary>
        /// Indexed by keyboard type number, yielding a layout code. The table has 107 entries,
        /// indices 0 to 106, so callers must bound the index or get IndexOutOfRangeException. Every
        /// index up to 14 gives ANSI. Index 15 gives ISO, index 21 gives ISO and index 22 gives
        /// JIS. The field is readonly, but that only stops the array from being replaced; its
        /// elements can still be written.
        /// </summary>
        public static readonly int[] APPLE_KEYBOARDS = {
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_JIS,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_JIS,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_JIS,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_JIS,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_JIS,
            APPLE_KEYBOARD_TYPE_JIS,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_JIS,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_JIS,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_JIS,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_JIS,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_JIS,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_JIS,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_JIS,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_JIS,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ISO,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
            APPLE_KEYBOARD_TYPE_ANSI,
        };
    }
}
