namespace PririLix.IronVnc.Core.Keyboard;

/// <summary>
/// Translation between X11/evdev keycodes and PC (IBM XT/AT) set-1 scan codes.
/// </summary>
public static class PcScanCode
{
    /// <summary>Pause pseudo scan code.</summary>
    public const ushort Pause = 0xE11D;
    public const ushort PrintScreen = 0x54;

    /// <summary>
    /// Converts an evdev code (X11 keycode minus 8) to the equivalent PC scan
    /// code: codes 1-88 are identical, 89-95 and codes from 128 on are looked
    /// up one by one, and 96-127 come from the extended table. Returns false
    /// when the code has no scan code.
    /// </summary>
    public static bool TryFromEvdev(int evdevCode, out ushort xtScanCode)
    {
        // Evdev 30 gives scan code 30 (0x1E). The cast cannot truncate in this range.
        if (evdevCode is >= 1 and <= 88)
        {
            xtScanCode = (ushort)evdevCode;
            return true;
        }
        if (evdevCode is >= 89 and <= 95)
        {
            xtScanCode = evdevCode switch
            {
                89 => (ushort)0x73,
                90 => 0x78,
                91 => 0x77,
                92 => 0x79,
                93 => (ushort)0x70,
                94 => 0x7B,
                _ => 0,
            };
            // Code 95 falls to the default of zero, so it reports false.
            return xtScanCode != 0;
        }
        if (evdevCode is >= 96 and < 128)
        {
            // The index is evdevCode - 96, so evdev 99 reads entry 3, which is 0x0054. The table
            // must keep exactly 32 entries to match this range.
            xtScanCode = EvdevExtendedTable[evdevCode - 96];
            return xtScanCode != 0;
        }
        // Codes from 128 up, along with zero and negative codes, end up here. Any code not listed
        // gives zero and returns false.
        xtScanCode = evdevCode switch
        {
            128 => (ushort)0xE068,
            129 => 0xE005,
            130 => 0xE006,
            131 => 0xE007,
            133 => 0xE078,
            134 => 0x64,
            135 => 0x65,
            136 => 0xE041,
            137 => 0xE03C,
            138 => 0xE075,
            140 => 0xE021,
            142 => 0xE05F,
            143 => 0xE063,
            155 => 0xE06C,
            156 => 0xE066,
            157 => 0xE06B,
            158 => 0xE06A,
            159 => 0xE069,
            163 => 0xE019,
            164 => 0xE022,
            165 => 0xE010,
            166 => 0xE024,
            172 => 0xE032,
            173 => 0xE067,
            179 => 0xE076,
            180 => 0xE07B,
            183 => 0x5D,
            184 => 0x5E,
            185 => 0x5F,
            186 => 0x55,
            187 => 0xE003,
            188 => 0xE077,
            189 => 0xE004,
            190 => 0x5A,
            191 => 0x74,
            192 => 0xE079,
            193 => 0x6D,
            194 => 0x6F,
            217 => 0xE065,
            226 => 0xE06D,
            _ => 0,
        };
        return xtScanCode != 0;
    }

    /// <summary>
    /// The QEMU keycode for a PC scan code: the Pause pseudo key (0xE11D)
    /// becomes 198, 0xE037 becomes 0x54, and any other 0xE0xx scan code has
    /// its prefix folded into bit 0x80.
    /// </summary>
    public static uint ToQemuKeycode(ushort xtScanCode)
    {
        if (xtScanCode == Pause)
            return 198;
        if (xtScanCode == 0xE037)
            return 0x54;
        // For example, 0xE048 gives (0x48 & 0x7F) | 0x80 = 0xC8. Codes without the 0xE0 prefix,
        // including 0xE1xx values other than Pause, pass through unchanged.
        return (xtScanCode & 0xFF00) == 0xE000 ? (uint)((xtScanCode & 0x7F) | 0x80) : xtScanCode;
    }

    /// <summary>
    /// Scan codes for evdev codes 96-127; zero where the key has no scan code.
    /// </summary>
    private static ushort[] BuildEvdevExtendedTable() => new ushort[]
    {
        0xE01C, 0xE01D, 0xE035, 0x0054, 0xE038, 0x0000, 0xE047, 0xE048,
        0xE049, 0xE04B, 0xE04D, 0xE04F, 0xE050, 0xE051, 0xE052, 0xE053,
        0x0000, 0xE020, 0xE02E, 0xE030, 0xE05E, 0x0059, 0x0000, 0xE11D,
        0x0000, 0x007E, 0x0072, 0x0071, 0x007D, 0xE05B, 0xE05C, 0xE05D,
    };

    /// <summary>
    /// Built once when the type initialises. The const fields above do not depend on it.
    /// </summary>
    private static readonly ushort[] EvdevExtendedTable = BuildEvdevExtendedTable();
}
