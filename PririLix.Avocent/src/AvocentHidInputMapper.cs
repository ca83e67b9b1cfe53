using System;
using System.Collections.Generic;
using PririLix.Core;

namespace PririLix.Avocent;

/// <summary>
/// one HID key action for avocent's <c>SendHidKeyboardCommandTLV</c>: the HID usage byte plus a
/// press/release flag.
/// </summary>
/// <param name="Usage">the HID usage code.</param>
/// <param name="IsDown">whether this action is a press (<see langword="true"/>) or a release.</param>
public readonly record struct AvocentHidKeyAction(ushort Usage, bool IsDown);

/// <summary>
/// maps the session contract's X11 keysym vocabulary onto avocent's HID keyboard usage bytes,
/// including the shifted forms (uppercase letters and US-layout symbols) that need
/// <c>Left Shift</c> (0xE1) held around the key.
/// </summary>
public static class AvocentHidInputMapper
{
    /// <summary>
    /// Added around shifted keysyms by TryMapKeyCombo; RightShift is only checked, so an explicit
    /// right shift already satisfies a shifted key.
    /// </summary>
    private const ushort LeftShift = 0xE1;
    private const ushort RightShift = 0xE5;

    /// <summary>
    /// maps a single X11 keysym to its HID usage, plus whether producing it requires
    /// <c>Left Shift</c> held around it.
    /// </summary>
    /// <param name="keySym">the X11 keysym to map.</param>
    /// <param name="usage">the HID usage code when this method returns <see langword="true"/>.</param>
    /// <param name="requiresShift">
    /// whether the keysym normally needs <c>Left Shift</c> held — letting the caller fold that into
    /// a modifier set rather than deciding for itself. consumed by <see cref="TryMapKeyCombo"/>, which
    /// adds 225 (Left Shift) to the key's own modifier set whenever this is <see langword="true"/>.
    /// </param>
    /// <returns>
    /// <see langword="true"/> when the keysym is mapped; <see langword="false"/> for keysyms with
    /// no avocent HID equivalent (keypad digits and anything else outside this vocabulary).
    /// </returns>
    public static bool TryMapKeySym(uint keySym, out ushort usage, out bool requiresShift)
    {
        // lower a-z — unshifted 0x04-0x1D
        if (keySym is >= 0x61 and <= 0x7A)
        {
            // Example: 'c' (0x63) gives 0x04 + 2 = 0x06.
            usage = (ushort)(0x04 + (keySym - 0x61));
            requiresShift = false;
            return true;
        }

        // upper A-Z — same usage block, but with 225 (Left Shift) held
        if (keySym is >= 0x41 and <= 0x5A)
        {
            // Example: 'C' (0x43) gives the same 0x06, with shift required.
            usage = (ushort)(0x04 + (keySym - 0x41));
            requiresShift = true;
            return true;
        }

        // top-row digits 1-9 — unshifted 0x1E-0x26
        if (keySym is >= 0x31 and <= 0x39)
        {
            // Example: '1' gives 0x1E and '9' gives 0x26; '0' is handled below because HID puts it
            // after 9, at 0x27.
            usage = (ushort)(0x1E + (keySym - 0x31));
            requiresShift = false;
            return true;
        }

        // F1-F12 — 0x3A-0x45
        if (keySym is >= 0xFFBE and <= 0xFFC9)
        {
            // Example: F1 (0xFFBE) gives 0x3A and F12 (0xFFC9) gives 0x45.
            usage = (ushort)(0x3A + (keySym - 0xFFBE));
            requiresShift = false;
            return true;
        }

        // The range checks above run first. Shifted symbols reuse the usage of their unshifted
        // key. The raw control characters are accepted too, so TryMapText can pass '\n', '\r',
        // '\b' and '\t' straight through.
        switch (keySym)
        {
            case 0x30: // 0
                usage = 0x27; requiresShift = false; return true;
            case 0x20: // space
                usage = 0x2C; requiresShift = false; return true;

            // US layout
            case 0x2D: // -
                usage = 0x2D; requiresShift = false; return true;
            case 0x5F: // _
                usage = 0x2D; requiresShift = true; return true;
            case 0x3D: // =
                usage = 0x2E; requiresShift = false; return true;
            case 0x2B: // +
                usage = 0x2E; requiresShift = true; return true;
            case 0x5B: // [
                usage = 0x2F; requiresShift = false; return true;
            case 0x7B: // {
                usage = 0x2F; requiresShift = true; return true;
            case 0x5D: // ]
                usage = 0x30; requiresShift = false; return true;
            case 0x7D: // }
                usage = 0x30; requiresShift = true; return true;
            case 0x5C: // \
                usage = 0x31; requiresShift = false; return true;
            case 0x7C: // |
                usage = 0x31; requiresShift = true; return true;
            case 0x3B: // ;
                usage = 0x33; requiresShift = false; return true;
            case 0x3A: // :
                usage = 0x33; requiresShift = true; return true;
            case 0x27: // '
                usage = 0x34; requiresShift = false; return true;
            case 0x22: // "
                usage = 0x34; requiresShift = true; return true;
            case 0x60: // `
                usage = 0x35; requiresShift = false; return true;
            case 0x7E: // ~
                usage = 0x35; requiresShift = true; return true;
            case 0x2C: // ,
                usage = 0x36; requiresShift = false; return true;
            case 0x3C: // <
                usage = 0x36; requiresShift = true; return true;
            case 0x2E: // .
                usage = 0x37; requiresShift = false; return true;
            case 0x3E: // >
                usage = 0x37; requiresShift = true; return true;
            case 0x2F: // /
                usage = 0x38; requiresShift = false; return true;
            case 0x3F: // ?
                usage = 0x38; requiresShift = true; return true;
            case 0x21: // !
                // Shifted digit-row symbols reuse usages 0x1E-0x27 with shift, following the US
                // layout, so ')' shares 0x27 with '0'.
                usage = 0x1E; requiresShift = true; return true;
            case 0x40: // @
                usage = 0x1F; requiresShift = true; return true;
            case 0x23: // #
                usage = 0x20; requiresShift = true; return true;
            case 0x24: // $
                usage = 0x21; requiresShift = true; return true;
            case 0x25: // %
                usage = 0x22; requiresShift = true; return true;
            case 0x5E: // ^
                usage = 0x23; requiresShift = true; return true;
            case 0x26: // &
                usage = 0x24; requiresShift = true; return true;
            case 0x2A: // *
                usage = 0x25; requiresShift = true; return true;
            case 0x28: // (
                usage = 0x26; requiresShift = true; return true;
            case 0x29: // )
                usage = 0x27; requiresShift = true; return true;

            // enter/esc/backspace/tab
            case 0x0A:  // newline (the char literal '\n')
            case 0x0D:  // carriage return (the char literal '\r')
            case 0xFF0D: // X11 XK_Return
                usage = 0x28; requiresShift = false; return true;
            case 0xFF1B: // X11 XK_Escape
                usage = 0x29; requiresShift = false; return true;
            case 0x08:  // backspace (the char literal '\b')
            case 0xFF08: // X11 XK_BackSpace
                usage = 0x2A; requiresShift = false; return true;
            case 0x09:  // tab (the char literal '\t')
            case 0xFF09: // X11 XK_Tab
                usage = 0x2B; requiresShift = false; return true;

            // navigation
            case 0xFF63: // X11 XK_Insert
                usage = 0x49; requiresShift = false; return true;
            case 0xFF50: // X11 XK_Home
                usage = 0x4A; requiresShift = false; return true;
            case 0xFF55: // X11 XK_Page_Up
                usage = 0x4B; requiresShift = false; return true;
            // This is forward delete (0x4C), which is distinct from backspace (0x2A).
            case 0xFFFF: // X11 XK_Delete
                usage = 0x4C; requiresShift = false; return true;
            case 0xFF57: // X11 XK_End
                usage = 0x4D; requiresShift = false; return true;
            case 0xFF56: // X11 XK_Page_Down
                usage = 0x4E; requiresShift = false; return true;
            case 0xFF53: // X11 XK_Right
                usage = 0x4F; requiresShift = false; return true;
            case 0xFF51: // X11 XK_Left
                usage = 0x50; requiresShift = false; return true;
            case 0xFF54: // X11 XK_Down
                usage = 0x51; requiresShift = false; return true;
            case 0xFF52: // X11 XK_Up
                usage = 0x52; requiresShift = false; return true;
            case 0xFF67: // X11 XK_Menu
                usage = 0x65; requiresShift = false; return true;

            // modifiers
            case 0xFFE3: // X11 XK_Control_L
                // Modifiers occupy 0xE0-0xE7, the only range TryMapKeyCombo accepts as a modifier.
                usage = 0xE0; requiresShift = false; return true;
            case 0xFFE1: // X11 XK_Shift_L
                usage = 0xE1; requiresShift = false; return true;
            case 0xFFE9: // X11 XK_Alt_L
                usage = 0xE2; requiresShift = false; return true;
            case 0xFFEB: // X11 XK_Super_L
                usage = 0xE3; requiresShift = false; return true;
            case 0xFFE4: // X11 XK_Control_R
                usage = 0xE4; requiresShift = false; return true;
            case 0xFFE2: // X11 XK_Shift_R
                usage = 0xE5; requiresShift = false; return true;
            case 0xFFEA: // X11 XK_Alt_R
                usage = 0xE6; requiresShift = false; return true;
            case 0xFFEC: // X11 XK_Super_R
                usage = 0xE7; requiresShift = false; return true;

            // Both outputs are zeroed so a false return never leaves stale values.
            default:
                usage = 0;
                requiresShift = false;
                return false;
        }
    }

    /// <summary>
    /// maps an X11 keysym to a sequence of HID key actions — left-shift for shifted keysyms, then
    /// the key itself, then release in reverse order, so one keysym becomes one complete
    /// press-then-release gesture ready to send.
    /// </summary>
    /// <param name="keySym">the X11 keysym to map.</param>
    /// <param name="actions">the produced action sequence; empty when this method returns <see langword="false"/>.</param>
    /// <returns>
    /// <see langword="true"/> when the keysym is mappable; <see langword="false"/> when it has no
    /// HID equivalent.
    /// </returns>
    public static bool TryMapKeyPress(uint keySym, out AvocentHidKeyAction[] actions)
        => TryMapKeyCombo(keySym, ReadOnlySpan<uint>.Empty, out actions);

    /// <summary>
    /// maps a primary keysym plus optional modifier keysyms (ctrl/alt/shift/super) to a complete
    /// press-modifiers + press-key + release-key + release-modifiers sequence.
    /// </summary>
    /// <param name="keySym">the primary keysym to map.</param>
    /// <param name="modifiers">
    /// modifier keysyms held around the primary key. duplicates of each other and of the primary
    /// key's own shift requirement are de-duplicated; an unmappable or non-modifier keysym fails
    /// the whole call.
    /// </param>
    /// <param name="actions">the produced action sequence; empty when this method returns <see langword="false"/>.</param>
    /// <returns>
    /// <see langword="true"/> when the primary keysym (and every modifier) is mappable;
    /// <see langword="false"/> otherwise.
    /// </returns>
    public static bool TryMapKeyCombo(uint keySym, ReadOnlySpan<uint> modifiers, out AvocentHidKeyAction[] actions)
    {
        // Set up front so every false return below leaves actions empty.
        actions = Array.Empty<AvocentHidKeyAction>();

        if (!TryMapKeySym(keySym, out var usage, out var requiresShift))
        {
            return false;
        }

        var modifierUsages = new List<ushort>();
        foreach (var modifier in modifiers)
        {
            // The modifier's own shift requirement is ignored; only its usage matters.
            if (!TryMapKeySym(modifier, out var modUsage, out _))
            {
                return false;
            }

            // A non-modifier such as 'a' passed as a modifier fails the whole call instead of
            // being held.
            if (modUsage is < 0xE0 or > 0xE7)
            {
                return false; // not actually a HID modifier usage
            }

            // Duplicates collapse and the first-seen order is kept, which fixes the press order;
            // [Ctrl_L, Ctrl_L] yields a single 0xE0 press.
            if (!modifierUsages.Contains(modUsage))
            {
                modifierUsages.Add(modUsage);
            }
        }

        // the key itself is already among the held modifiers
        if (modifierUsages.Contains(usage))
        {
            // Otherwise the same usage would be pressed a second time inside its own hold and
            // released before the outer hold ends.
            return false;
        }

        // Left Shift is appended last, so it is pressed after the explicit modifiers and released
        // before them. Example: Ctrl_L + 'A' gives E0 down, E1 down, 04 down, 04 up, E1 up, E0 up.
        if (requiresShift && !modifierUsages.Contains(LeftShift) && !modifierUsages.Contains(RightShift))
        {
            modifierUsages.Add(LeftShift);
        }

        var sequence = new List<AvocentHidKeyAction>();
        foreach (var modUsage in modifierUsages)
        {
            sequence.Add(new AvocentHidKeyAction(modUsage, IsDown: true));
        }

        sequence.Add(new AvocentHidKeyAction(usage, IsDown: true));
        sequence.Add(new AvocentHidKeyAction(usage, IsDown: false));

        // Releases walk the list backwards so holds nest, with the last pressed released first.
        for (var index = modifierUsages.Count - 1; index >= 0; index--)
        {
            sequence.Add(new AvocentHidKeyAction(modifierUsages[index], IsDown: false));
        }

        actions = sequence.ToArray();
        return true;
    }

    /// <summary>
    /// maps a whole text string to a press/release sequence, typing each character in order.
    /// '\n' and "\r\n" both produce one <c>Return</c> press/release; '\r' alone produces one too.
    /// </summary>
    /// <param name="text">the text to type.</param>
    /// <param name="actions">the produced action sequence; empty when this method returns <see langword="false"/>.</param>
    /// <param name="unsupportedIndex">
    /// the character index of the first reject when this method returns <see langword="false"/>;
    /// <c>-1</c> when the text maps in full, or because <paramref name="text"/> was <see langword="null"/>.
    /// </param>
    /// <returns>
    /// <see langword="true"/> when every character maps cleanly; <see langword="false"/> at the
    /// first character with no HID equivalent — non-ASCII, unmapped control codes, or anything
    /// <see cref="TryMapKeyPress(uint, out AvocentHidKeyAction[])"/> rejects.
    /// </returns>
    public static bool TryMapText(string text, out AvocentHidKeyAction[] actions, out int unsupportedIndex)
    {
        actions = Array.Empty<AvocentHidKeyAction>();
        // Both outputs are set before the null check, so null text returns false with empty
        // actions and index -1.
        unsupportedIndex = -1;

        if (text is null)
        {
            return false;
        }

        var sequence = new List<AvocentHidKeyAction>();
        for (var index = 0; index < text.Length; index++)
        {
            // Characters above 127 are rejected before mapping because a char is used directly as
            // a keysym. U+FF0D, for instance, would otherwise be read as XK_Return, and U+FFBE as
            // F1.
            if (text[index] > 127
                || !TryMapKeyPress(text[index], out var charActions))
            {
                // reject the whole string rather than send a partial one
                unsupportedIndex = index;
                return false;
            }

            sequence.AddRange(charActions);

            // treat "\r\n" as one Return press — skip the '\n' since the '\r' already mapped
            if (text[index] == '\r' && index + 1 < text.Length && text[index + 1] == '\n')
            {
                // The loop's own increment then steps past the '\n'. "\r\r\n" therefore gives two
                // Returns: the lone '\r', then the pair.
                index++;
            }
        }

        actions = sequence.ToArray();
        return true;
    }
}
