/*
 * Converts Avalonia key codes into the two forms the VNC session accepts: a NamedKey with a left,
 * right or standard location for control and structural keys, or a numeric X11 keysym for any key
 * in a lookup table. TryGetNamedKey is a fixed switch with no state. ToVncKeysym first applies
 * Shift overrides for letters and a US-style symbol row, then falls back to the static KeyToKeysym
 * table, and returns 0 when nothing matches. Neither method keeps state between calls, so they can
 * be called in any order.
 */
using Avalonia.Input;
using Daldevel.IronVnc;

namespace PririLix.IronVnc.Avalonia;

/// <summary>
/// Translates Avalonia keys into IronVnc <see cref="NamedKey"/>s,
/// key locations and X11 keysyms.
/// </summary>
internal static class KeyMapper
{
    /// <summary>
    /// Maps a structural/control <paramref name="key"/> to a <see cref="NamedKey"/>.
    /// Returns <c>false</c> when the key has no named equivalent.
    /// </summary>
    public static bool TryGetNamedKey(Key key, out NamedKey namedKey, out KeyLocation location)
    {
        // Both out values are assigned up front so every return path leaves them defined,
        // including the default false path; an unmatched key reports Standard and the default
        // NamedKey.
        location = KeyLocation.Standard;
        namedKey = default;

        // Only the six left/right modifier keys set a non-standard location. The Windows keys, F13
        // to F24, Space, letters, digits and keypad keys have no case here and return false, which
        // leaves them to ToVncKeysym.
        switch (key)
        {
            // Left and right variants collapse to one NamedKey and differ only by location; for
            // example, RightCtrl yields Control with KeyLocation.Right.
            case Key.LeftShift: namedKey = NamedKey.Shift; location = KeyLocation.Left; return true;
            case Key.RightShift: namedKey = NamedKey.Shift; location = KeyLocation.Right; return true;
            case Key.LeftCtrl: namedKey = NamedKey.Control; location = KeyLocation.Left; return true;
            case Key.RightCtrl: namedKey = NamedKey.Control; location = KeyLocation.Right; return true;
            case Key.LeftAlt: namedKey = NamedKey.Alt; location = KeyLocation.Left; return true;
            case Key.RightAlt: namedKey = NamedKey.Alt; location = KeyLocation.Right; return true;

            // Function keys keep the Standard location assigned above.
            case Key.F1: namedKey = NamedKey.F1; return true;
            case Key.F2: namedKey = NamedKey.F2; return true;
            case Key.F3: namedKey = NamedKey.F3; return true;
            case Key.F4: namedKey = NamedKey.F4; return true;
            case Key.F5: namedKey = NamedKey.F5; return true;
            case Key.F6: namedKey = NamedKey.F6; return true;
            case Key.F7: namedKey = NamedKey.F7; return true;
            case Key.F8: namedKey = NamedKey.F8; return true;
            case Key.F9: namedKey = NamedKey.F9; return true;
            case Key.F10: namedKey = NamedKey.F10; return true;
            case Key.F11: namedKey = NamedKey.F11; return true;
            case Key.F12: namedKey = NamedKey.F12; return true;

            case Key.Delete: namedKey = NamedKey.Delete; return true;
            case Key.PageUp: namedKey = NamedKey.PageUp; return true;
            case Key.PageDown: namedKey = NamedKey.PageDown; return true;
            case Key.Left: namedKey = NamedKey.ArrowLeft; return true;
            case Key.Up: namedKey = NamedKey.ArrowUp; return true;
            case Key.Right: namedKey = NamedKey.ArrowRight; return true;
            case Key.Down: namedKey = NamedKey.ArrowDown; return true;
            case Key.Back: namedKey = NamedKey.Backspace; return true;
            case Key.Escape: namedKey = NamedKey.Escape; return true;
            case Key.Enter: namedKey = NamedKey.Enter; return true;
            case Key.Insert: namedKey = NamedKey.Insert; return true;
            case Key.Home: namedKey = NamedKey.Home; return true;
            case Key.End: namedKey = NamedKey.End; return true;
            case Key.Pause: namedKey = NamedKey.Pause; return true;
            case Key.Tab: namedKey = NamedKey.Tab; return true;
            case Key.CapsLock: namedKey = NamedKey.CapsLock; return true;
            case Key.NumLock: namedKey = NamedKey.NumLock; return true;
            case Key.Scroll: namedKey = NamedKey.ScrollLock; return true;
            case Key.PrintScreen: namedKey = NamedKey.PrintScreen; return true;

            // Returning false leaves namedKey at its default, so callers must test the result
            // before using it.
            default:
                return false;
        }
    }

    /// <summary>
    /// Returns the X11 keysym for a key, or <c>0</c> when the key
    /// has none. With Shift held, letters resolve to their uppercase keysym
    /// and digits/punctuation to their shifted symbol.
    /// </summary>
    public static uint ToVncKeysym(Key key, KeyModifiers modifiers = KeyModifiers.None)
    {
        // Relies on Key.A through Key.Z being consecutive enum values: Shift+Key.C gives 'A' + 2 =
        // 0x43, the uppercase C keysym. Only the Shift bit is checked, so Control or Alt held
        // alongside Shift still yields uppercase.
        if ((modifiers & KeyModifiers.Shift) != 0
            && key >= Key.A && key <= Key.Z)
        {
            return (uint)((int)'A' + (key - Key.A));
        }

        // Shifted digit and punctuation keys resolve to the symbol on a US layout; for example,
        // Shift+D2 gives '@' (0x40) rather than '2'.
        if ((modifiers & KeyModifiers.Shift) != 0)
        {
            var shifted = key switch
            {
                Key.D1 => (uint)'!',
                Key.D2 => (uint)'@',
                Key.D3 => (uint)'#',
                Key.D4 => (uint)'$',
                Key.D5 => (uint)'%',
                Key.D6 => (uint)'^',
                Key.D7 => (uint)'&',
                Key.D8 => (uint)'*',
                Key.D9 => (uint)'(',
                Key.D0 => (uint)')',
                Key.OemMinus => (uint)'_',
                Key.OemPlus => (uint)'+',
                Key.OemOpenBrackets => (uint)'{',
                Key.OemCloseBrackets => (uint)'}',
                Key.OemPipe => (uint)'|',
                Key.OemSemicolon => (uint)':',
                Key.OemQuotes => (uint)'"',
                Key.OemComma => (uint)'<',
                Key.OemPeriod => (uint)'>',
                Key.OemQuestion => (uint)'?',
                Key.OemTilde => (uint)'~',
                _ => 0u,
            };

            // Zero means there is no shifted form, so keys not listed, such as Shift+F1 or
            // Shift+Enter, fall through to the unshifted table lookup below.
            if (shifted != 0)
            {
                return shifted;
            }
        }

        // Without Shift, or for a key with no shifted override, the table decides, and a key
        // absent from it maps to 0, the documented "no keysym" result.
        return KeyToKeysym.TryGetValue(key, out var keysym) ? keysym : 0u;
    }

    /// <summary>
    /// Lookup table read only by ToVncKeysym. Char entries widen implicitly to their code point, so
    /// [Key.A] = 'a' stores 0x61.
    /// </summary>
    private static readonly Dictionary<Key, uint> KeyToKeysym = new()
    {
        // Letters (lowercase base keysym; Shift+letter resolves to uppercase
        // in ToVncKeysym).
        [Key.A] = 'a', [Key.B] = 'b', [Key.C] = 'c', [Key.D] = 'd', [Key.E] = 'e',
        [Key.F] = 'f', [Key.G] = 'g', [Key.H] = 'h', [Key.I] = 'i', [Key.J] = 'j',
        [Key.K] = 'k', [Key.L] = 'l', [Key.M] = 'm', [Key.N] = 'n', [Key.O] = 'o',
        [Key.P] = 'p', [Key.Q] = 'q', [Key.R] = 'r', [Key.S] = 's', [Key.T] = 't',
        [Key.U] = 'u', [Key.V] = 'v', [Key.W] = 'w', [Key.X] = 'x', [Key.Y] = 'y',
        [Key.Z] = 'z',

        // Digits
        [Key.D0] = '0', [Key.D1] = '1', [Key.D2] = '2', [Key.D3] = '3', [Key.D4] = '4',
        [Key.D5] = '5', [Key.D6] = '6', [Key.D7] = '7', [Key.D8] = '8', [Key.D9] = '9',

        // Modifiers
        [Key.LeftCtrl] = 0xFFE3, [Key.RightCtrl] = 0xFFE4,
        [Key.LeftShift] = 0xFFE1, [Key.RightShift] = 0xFFE2,
        [Key.LeftAlt] = 0xFFE9, [Key.RightAlt] = 0xFFEA,
        [Key.LWin] = 0xFFEB, [Key.RWin] = 0xFFEC,
        [Key.CapsLock] = 0xFFE5,

        // Function keys
        [Key.F1] = 0xFFBE, [Key.F2] = 0xFFBF, [Key.F3] = 0xFFC0, [Key.F4] = 0xFFC1,
        [Key.F5] = 0xFFC2, [Key.F6] = 0xFFC3, [Key.F7] = 0xFFC4, [Key.F8] = 0xFFC5,
        [Key.F9] = 0xFFC6, [Key.F10] = 0xFFC7, [Key.F11] = 0xFFC8, [Key.F12] = 0xFFC9,
        [Key.F13] = 0xFFCA, [Key.F14] = 0xFFCB, [Key.F15] = 0xFFCC, [Key.F16] = 0xFFCD,
        [Key.F17] = 0xFFCE, [Key.F18] = 0xFFCF, [Key.F19] = 0xFFD0, [Key.F20] = 0xFFD1,
        [Key.F21] = 0xFFD2, [Key.F22] = 0xFFD3, [Key.F23] = 0xFFD4, [Key.F24] = 0xFFD5,

        // Navigation
        [Key.Left] = 0xFF51, [Key.Up] = 0xFF52, [Key.Right] = 0xFF53, [Key.Down] = 0xFF54,
        [Key.PageUp] = 0xFF55, [Key.PageDown] = 0xFF56, [Key.Home] = 0xFF50, [Key.End] = 0xFF57,
        [Key.Insert] = 0xFF63, [Key.Delete] = 0xFFFF, [Key.Back] = 0xFF08,

        // Whitespace / control
        [Key.Enter] = 0xFF0D, [Key.Escape] = 0xFF1B, [Key.Space] = 0x0020,
        [Key.Tab] = 0xFF09, [Key.PrintScreen] = 0xFF61, [Key.NumLock] = 0xFF7F,
        [Key.Pause] = 0xFF13, [Key.Scroll] = 0xFF14,

        // Punctuation (ASCII printable mapping for common chars)
        [Key.OemMinus] = '-', [Key.OemPlus] = '=', [Key.OemOpenBrackets] = '[',
        [Key.OemCloseBrackets] = ']', [Key.OemPipe] = '\\', [Key.OemSemicolon] = ';',
        [Key.OemQuotes] = '\'', [Key.OemComma] = ',', [Key.OemPeriod] = '.',
        [Key.OemQuestion] = '/', [Key.OemTilde] = '`',

        // Keypad
        [Key.NumPad0] = 0xFFB0, [Key.NumPad1] = 0xFFB1, [Key.NumPad2] = 0xFFB2,
        [Key.NumPad3] = 0xFFB3, [Key.NumPad4] = 0xFFB4, [Key.NumPad5] = 0xFFB5,
        [Key.NumPad6] = 0xFFB6, [Key.NumPad7] = 0xFFB7, [Key.NumPad8] = 0xFFB8,
        [Key.NumPad9] = 0xFFB9, [Key.Decimal] = 0xFFAE, [Key.Divide] = 0xFFAF,
        [Key.Multiply] = 0xFFAA, [Key.Subtract] = 0xFFAD, [Key.Add] = 0xFFAB,
    };
}
