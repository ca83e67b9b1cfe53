namespace PririLix.ILo.Input;

/// <summary>
/// The keys held on the host, as an 8-byte HID boot keyboard report: modifier bits, a reserved
/// byte, then up to six key usages. Callers serialize access.
/// </summary>
internal sealed class ILoKeyboard
{
    private const int ReportLength = 8;
    private const int FirstSlot = 2;
    private readonly byte[] report = new byte[ReportLength];

    /// <summary>Whether any key or modifier is held.</summary>
    public bool AnyPressed => report.AsSpan().IndexOfAnyExcept((byte)0) >= 0;

    /// <summary>Presses a key and returns the new report. A seventh key is dropped.</summary>
    public byte[] KeyDown(byte usage)
    {
        if (HidUsage.IsModifier(usage))
        {
            report[0] |= HidUsage.ModifierBit(usage);
        }
        else if (report.AsSpan(FirstSlot).IndexOf(usage) < 0)
        {
            var free = report.AsSpan(FirstSlot).IndexOf(HidUsage.None);
            if (free >= 0)
            {
                report[FirstSlot + free] = usage;
            }
        }

        return CurrentReport();
    }

    /// <summary>Releases a key and returns the new report; the later keys move up a slot.</summary>
    public byte[] KeyUp(byte usage)
    {
        if (HidUsage.IsModifier(usage))
        {
            report[0] &= (byte)~HidUsage.ModifierBit(usage);
        }
        else
        {
            var slot = report.AsSpan(FirstSlot).IndexOf(usage);
            if (slot >= 0)
            {
                report.AsSpan(FirstSlot + slot + 1).CopyTo(report.AsSpan(FirstSlot + slot));
                report[ReportLength - 1] = HidUsage.None;
            }
        }

        return CurrentReport();
    }

    /// <summary>Releases everything and returns the all-zero report.</summary>
    public byte[] ReleaseAll()
    {
        Array.Clear(report);
        return CurrentReport();
    }

    /// <summary>A copy of the report of the keys held now.</summary>
    public byte[] CurrentReport() => (byte[])report.Clone();

    /// <summary>A report holding one key under the given modifier bits.</summary>
    public static byte[] BuildSingle(byte modifiers, byte usage)
    {
        var single = new byte[ReportLength];
        single[0] = modifiers;
        single[FirstSlot] = usage;
        return single;
    }
}
