using Daldevel.IronVnc;

using PririLix.Core;
using PririLix.IronVnc.Core;
using PririLix.IronVnc.Core.Keyboard;

namespace PririLix.IronVnc.Avalonia.Keyboard;

/// <summary>
/// Translates AppKit key events (virtual key codes, their characters and the modifier flags) into
/// X keysyms. Keys that type a character send that character's keysym; the others come from the
/// key-code table. Option is Alt (as the variant maps it) and Command is Super, unless the host
/// overrides a modifier.
/// </summary>
internal sealed class MacKeyTranslator
{
    // NSEventModifierFlags bits of the modifier keys.
    private const ulong ShiftFlag = 1UL << 17;
    private const ulong ControlFlag = 1UL << 18;
    private const ulong OptionFlag = 1UL << 19;
    private const ulong CommandFlag = 1UL << 20;
    private const ushort CapsLockKeyCode = 0x39;

    private static readonly Dictionary<ushort, (ModifierClass Class, ulong Flag, uint Keysym)> Modifiers = new()
    {
        [0x38] = (ModifierClass.Shift, ShiftFlag, 0xFFE1),
        [0x3C] = (ModifierClass.Shift, ShiftFlag, 0xFFE2),
        [0x3B] = (ModifierClass.Ctrl, ControlFlag, 0xFFE3),
        [0x3E] = (ModifierClass.Ctrl, ControlFlag, 0xFFE4),
        [0x3A] = (ModifierClass.Alt, OptionFlag, XKeysymDefinitions.XK_Alt_L),
        [0x3D] = (ModifierClass.Alt, OptionFlag, XKeysymDefinitions.XK_Alt_R),
        [0x37] = (ModifierClass.Super, CommandFlag, 0xFFEB),
        [0x36] = (ModifierClass.Super, CommandFlag, 0xFFEC),
    };

    /// <summary>Keys that type no character, by AppKit virtual key code.</summary>
    private static readonly Dictionary<ushort, uint> SpecialKeys = new()
    {
        [0x24] = 0xFF0D, [0x30] = 0xFF09, [0x33] = 0xFF08, [0x35] = 0xFF1B, [0x4C] = 0xFF8D,
        [0x72] = 0xFF63, [0x73] = 0xFF50, [0x74] = 0xFF55, [0x75] = 0xFFFF, [0x77] = 0xFF57, [0x79] = 0xFF56,
        [0x7B] = 0xFF51, [0x7C] = 0xFF53, [0x7D] = 0xFF54, [0x7E] = 0xFF52,
        [0x7A] = 0xFFBE, [0x78] = 0xFFBF, [0x63] = 0xFFC0, [0x76] = 0xFFC1, [0x60] = 0xFFC2, [0x61] = 0xFFC3,
        [0x62] = 0xFFC4, [0x64] = 0xFFC5, [0x65] = 0xFFC6, [0x6D] = 0xFFC7, [0x67] = 0xFFC8, [0x6F] = 0xFFC9,
        [0x69] = 0xFFCA, [0x6B] = 0xFFCB, [0x71] = 0xFFCC,
        [0x41] = 0xFFAE, [0x43] = 0xFFAA, [0x45] = 0xFFAB, [0x4B] = 0xFFAF, [0x4E] = 0xFFAD, [0x51] = 0xFFBD,
        [0x52] = 0xFFB0, [0x53] = 0xFFB1, [0x54] = 0xFFB2, [0x55] = 0xFFB3, [0x56] = 0xFFB4, [0x57] = 0xFFB5,
        [0x58] = 0xFFB6, [0x59] = 0xFFB7, [0x5B] = 0xFFB8, [0x5C] = 0xFFB9,
    };

    private readonly VncKeyboard _keyboard;
    private readonly VncSession _session;
    private readonly ModifierOverrides _overrides;
    /// <summary>The keysym each held key went down with, so its release matches.</summary>
    private readonly Dictionary<ushort, uint> _down = new();

    public MacKeyTranslator(
        VncKeyboard keyboard,
        VncSession session,
        (NamedKey Key, KeyLocation Location)? ctrlOverride,
        (NamedKey Key, KeyLocation Location)? altOverride,
        (NamedKey Key, KeyLocation Location)? shiftOverride,
        (NamedKey Key, KeyLocation Location)? commandOverride)
    {
        _keyboard = keyboard ?? throw new ArgumentNullException(nameof(keyboard));
        _session = session ?? throw new ArgumentNullException(nameof(session));
        _overrides = new ModifierOverrides(ctrlOverride, altOverride, shiftOverride, commandOverride);
    }

    private bool IsConnected => _session.State == SessionState.Connected;

    /// <summary>A modifier key went down or up: a key not held is pressed, a held one released.</summary>
    public void HandleFlagsChanged(ushort keyCode, ulong modifierFlags)
    {
        if (!IsConnected)
        {
            return;
        }

        // AppKit reports Caps Lock only as it toggles; it is forwarded as one press and release.
        if (keyCode == CapsLockKeyCode)
        {
            if (_keyboard.Variant.ForwardLockKeys)
            {
                _keyboard.SendKeysym(XKeysymDefinitions.XK_Caps_Lock, isDown: true);
                _keyboard.SendKeysym(XKeysymDefinitions.XK_Caps_Lock, isDown: false);
            }

            return;
        }

        if (!Modifiers.TryGetValue(keyCode, out var modifier))
        {
            return;
        }

        var isDown = !_down.ContainsKey(keyCode) && (modifierFlags & modifier.Flag) != 0;
        if (_overrides.TrySend(_keyboard, modifier.Class, isDown))
        {
            return;
        }

        if (isDown)
        {
            var keysym = modifier.Keysym switch
            {
                XKeysymDefinitions.XK_Alt_L => _keyboard.Variant.LeftAltKeysym,
                XKeysymDefinitions.XK_Alt_R => _keyboard.Variant.RightAltKeysym,
                _ => modifier.Keysym,
            };
            _down[keyCode] = keysym;
            _keyboard.SendKeysym(keysym, isDown: true);
        }
        else if (_down.Remove(keyCode, out var pressed))
        {
            _keyboard.SendKeysym(pressed, isDown: false);
        }
    }

    public void HandleKeyDown(ushort keyCode, string? characters, string? charactersIgnoringModifiers, ulong modifierFlags)
    {
        if (!IsConnected)
        {
            return;
        }

        var keysym = ToKeysym(keyCode, characters, charactersIgnoringModifiers, modifierFlags);
        if (keysym == 0)
        {
            return;
        }

        // An auto-repeat that now types something else first releases what it pressed.
        if (_down.TryGetValue(keyCode, out var previous) && previous != keysym)
        {
            _keyboard.SendKeysym(previous, isDown: false);
        }

        _down[keyCode] = keysym;
        _keyboard.SendKeysym(keysym, isDown: true);
    }

    public void HandleKeyUp(ushort keyCode, string? characters, string? charactersIgnoringModifiers, ulong modifierFlags)
    {
        if (_down.Remove(keyCode, out var pressed))
        {
            _keyboard.SendKeysym(pressed, isDown: false);
        }
    }

    /// <summary>Releases every key still held, for example when capture stops.</summary>
    public void Reset()
    {
        foreach (var keysym in _down.Values)
        {
            _keyboard.SendKeysym(keysym, isDown: false);
        }

        _down.Clear();
        _overrides.ReleaseAll(_keyboard);
    }

    /// <summary>
    /// With Control or Command held AppKit's characters are control codes or shortcuts, so the
    /// key's plain character is sent; otherwise the character typed (Shift and Option included).
    /// </summary>
    private static uint ToKeysym(ushort keyCode, string? characters, string? charactersIgnoringModifiers, ulong modifierFlags)
    {
        if (SpecialKeys.TryGetValue(keyCode, out var special))
        {
            return special;
        }

        var text = (modifierFlags & (ControlFlag | CommandFlag)) != 0 || string.IsNullOrEmpty(characters)
            ? charactersIgnoringModifiers
            : characters;
        if (string.IsNullOrEmpty(text))
        {
            return 0;
        }

        var codePoint = char.ConvertToUtf32(text, 0);
        // Latin-1 keysyms equal their code point; others use the Unicode keysym range.
        return codePoint <= 0xFF ? (uint)codePoint : 0x01000000u | (uint)codePoint;
    }
}
