using System.Text;
using PririLix.Core;
using PririLix.IronVnc.Core;

namespace PririLix.IronVnc.Avalonia.Keyboard;

internal class WindowsKeyTranslator
{
    // X11 XK_VoidSymbol, used here to mark a key as not held.
    private const uint XkVoidSymbol = 0x00FF_FFFF;

    /// <summary>
    /// High bit of a GetKeyboardState-style byte means the key is down. The low bit is the toggle
    /// bit.
    /// </summary>
    private const byte DownMask = 0x80;
    private const byte ReverseDownMask = 0x7F;

    // Win32 VK codes for Pause and Print Screen.
    private const uint VkPause = 0x13;
    private const uint VkSnapshot = 0x2C;

    // X11 keysyms for Pause and Print.
    private const uint XkPause = 0xFF13;
    private const uint XkPrint = 0xFF61;

    // Shift keys are forwarded to the remote and also passed on to the local system.
    private static readonly uint[] ShiftKeys =
    [
        0x10, 0xA0, 0xA1,
    ];

    private readonly Core.Keyboard.VncKeyboard _keyboard;
    private readonly VncSession _session;
    private readonly ModifierOverrides _overrides;

    // Per-VK keysym the client currently has down, or XkVoidSymbol if up.
    // Lets Reset release tracked keys when capture detaches mid-press.
    private readonly uint[] _keyState = new uint[256];

    // Per-VK scan code mirrored from _keyState so Reset/up events reuse the
    // original scan code.
    private readonly ushort[] _scanCodes = new ushort[256];

    // Lock-key toggle state, seeded from the Windows lock-key state on focus
    // gain and flipped on each local press.
    private readonly Dictionary<uint, bool> _modifierStates = new()
    {
        [0x14] = false, // VK_CAPITAL
        [0x90] = false, // VK_NUMLOCK
        [0x91] = false, // VK_SCROLL
    };

    public WindowsKeyTranslator(Core.Keyboard.VncKeyboard keyboard, VncSession session, ModifierOverrides? overrides = null)
    {
        _keyboard = keyboard ?? throw new ArgumentNullException(nameof(keyboard));
        _session = session ?? throw new ArgumentNullException(nameof(session));
        _overrides = overrides ?? ModifierOverrides.None;
        // Every VK starts as not held.
        for (var i = 0; i < _keyState.Length; i++)
        {
            _keyState[i] = XkVoidSymbol;
        }
    }

    private bool IsConnected => _session.State == SessionState.Connected;

    protected virtual int ToUnicode(uint vkCode, uint scanCode, byte[] kbState, StringBuilder sb, int size, uint flags)
        => Win32Keyboard.ToUnicode(vkCode, scanCode, kbState, sb, size, flags);

    /// <summary>
    /// Overrides take precedence; SendKey runs only when no override applies. Both return whether
    /// to suppress the key locally. Nothing is sent, and nothing is suppressed, while the session
    /// is not connected.
    /// </summary>
    public bool HandleKeyDown(uint vkCode, uint scanCode, bool extended)
        => IsConnected && (TrySendOverride(vkCode, isDown: true) || SendKey(vkCode, scanCode, extended, down: true));

    public bool HandleKeyUp(uint vkCode, uint scanCode, bool extended)
        => IsConnected && (TrySendOverride(vkCode, isDown: false) || SendKey(vkCode, scanCode, extended, down: false));

    /// <summary>
    /// Re-reads the OS lock-key toggle state for Caps/NumLock/ScrollLock.
    /// </summary>
    public void OnFocusGained()
    {
        // The keys are copied first, because assigning through the indexer while enumerating the
        // dictionary would invalidate the enumerator.
        foreach (var vk in new List<uint>(_modifierStates.Keys))
        {
            // GetKeyState's low bit is the toggle state.
            _modifierStates[vk] = (Win32Keyboard.GetKeyState((int)vk) & 1) != 0;
        }
    }

    /// <summary>
    /// Releases every key the remote is currently holding because of this
    /// translator, and any host-chosen modifier-override state. VK/scancode
    /// entries are cleared so a subsequent hook fires (e.g. after capture is
    /// re-enabled) start from a clean state.
    /// </summary>
    public void Reset()
    {
        for (uint vk = 0; vk < _keyState.Length; vk++)
        {
            if (_keyState[vk] == XkVoidSymbol)
            {
                continue;
            }

            // The up reuses the keysym and scan code stored at press time, so it matches the down
            // even if layout or modifiers have since changed.
            _keyboard.SendPhysicalKey(_keyState[vk], _scanCodes[vk], isDown: false);
            _keyState[vk] = XkVoidSymbol;
            _scanCodes[vk] = 0;
        }

        _overrides.ReleaseAll(_keyboard);
    }

    private void PressKey(uint vkCode, uint keysym, ushort scanCode)
    {
        // Re-press without an intervening release (typical at OS auto-repeat)
        // must still emit a fresh down so the server sees a repeat.
        ReleaseKey(vkCode);

        _keyState[vkCode] = keysym;
        _scanCodes[vkCode] = scanCode;
        _keyboard.SendPhysicalKey(keysym, scanCode, isDown: true);
    }

    private void ReleaseKey(uint vkCode)
    {
        if (_keyState[vkCode] != XkVoidSymbol)
        {
            _keyboard.SendPhysicalKey(_keyState[vkCode], _scanCodes[vkCode], isDown: false);
            _keyState[vkCode] = XkVoidSymbol;
            _scanCodes[vkCode] = 0;
        }
    }

    /// <summary>
    /// Scan codes outside 0x01..0x7F yield 0, meaning no physical code. Extended keys get the 0xE0
    /// prefix in the high byte; for example, scan 0x1D extended gives 0xE01D.
    /// </summary>
    internal static ushort ToPcScanCode(uint vkCode, uint scanCode, bool extended)
    {
        // Pause and Print Screen get fixed PC scan codes regardless of what
        // the hook reports for them.
        switch (vkCode)
        {
            case VkPause:
                return 0xE11D;
            case VkSnapshot:
                return 0x54;
        }

        if (scanCode is < 0x01 or > 0x7F)
        {
            return 0;
        }

        const ushort extendedMask = 0xE000;
        return extended ? (ushort)(extendedMask | scanCode) : (ushort)scanCode;
    }

    private bool HasKeySym(uint vkCode) => _keyState[vkCode] != XkVoidSymbol;

    private bool TrySendOverride(uint vkCode, bool isDown)
    {
        var modifier = ClassOf(vkCode);
        // Lock keys and non-modifiers are class None and never reach the override table.
        return modifier != ModifierClass.None && _overrides.TrySend(_keyboard, modifier, isDown);
    }

    private static ModifierClass ClassOf(uint vkCode) => vkCode switch
    {
        0x10 or 0xA0 or 0xA1 => ModifierClass.Shift,
        0x11 or 0xA2 or 0xA3 => ModifierClass.Ctrl,
        0x12 or 0xA4 or 0xA5 => ModifierClass.Alt,
        0x5B or 0x5C => ModifierClass.Super,
        _ => ModifierClass.None,
    };

    // Caps / NumLock / ScrollLock keysyms.
    private static uint LockKeysym(uint vkCode) => vkCode switch
    {
        0x14 => 0xFFE5, // XK_Caps_Lock
        0x90 => 0xFF7F, // XK_Num_Lock
        0x91 => 0xFF14, // XK_Scroll_Lock
        _ => throw new ArgumentOutOfRangeException(nameof(vkCode), vkCode, "not a lock key"),
    };

    private static bool GetKeyState(byte[] kbState, uint vkCode)
        => (kbState[vkCode] & DownMask) == DownMask;

    private static void SetKeyState(byte[] kbState, uint vkCode, bool down)
    {
        if (down)
        {
            kbState[vkCode] |= DownMask;
        }
        else
        {
            kbState[vkCode] &= ReverseDownMask;
        }
    }

    private byte[] GetKeyboardState()
    {
        var kbState = new byte[256];

        for (var i = 0; i < _keyState.Length; i++)
        {
            // Only keys held by this translator count as down. The real OS keyboard state is not
            // consulted.
            kbState[i] = _keyState[i] == XkVoidSymbol ? (byte)0 : DownMask;
        }

        // Fold held left/right modifiers into the generic VK so the ToUnicode lookup sees them down.
        if (HasKeySym(0xA0) || HasKeySym(0xA1))
        {
            SetKeyState(kbState, 0x10, true);
        }

        if (HasKeySym(0xA2) || HasKeySym(0xA3))
        {
            SetKeyState(kbState, 0x11, true);
        }

        if (HasKeySym(0xA4) || HasKeySym(0xA5))
        {
            SetKeyState(kbState, 0x12, true);
        }

        // Caps/Num/Scroll toggle membership feeds the ToUnicode lookup.
        foreach (var lock64 in _modifierStates)
        {
            if (lock64.Value)
            {
                // Set to the toggle bit alone. A toggled lock key is therefore shown as on, not as
                // held.
                kbState[lock64.Key] = 0x01;
            }
        }

        return kbState;
    }

    private bool SendKey(uint vkCode, uint scanCode, bool extended, bool down)
    {
        // _keyState and _scanCodes are indexed by VK, so codes of 256 and up must be rejected
        // before any lookup.
        if (vkCode >= _keyState.Length)
        {
            return false;
        }

        // Everything except Shift is suppressed locally. Shift is forwarded and also left to the
        // local system.
        var shouldSuppress = Array.IndexOf(ShiftKeys, vkCode) < 0;

        if (!down)
        {
            if (HasKeySym(vkCode))
            {
                ReleaseKey(vkCode);
            }
            else if (!_modifierStates.ContainsKey(vkCode) || _keyboard.Variant.ForwardLockKeys)
            {
                var special = MapSpecialKey(vkCode, extended);
                if (special == 0)
                {
                    // Re-resolve through ToUnicode with the keyboard state we
                    // would have used on key-down — modifier state in the up
                    // event may have shifted by the time we observe it.
                    var releaseSb = new StringBuilder();
                    var releaseState = GetKeyboardState();
                    var releaseCount = ToUnicode(vkCode, 0, releaseState, releaseSb, 5, 0);
                    // -1 means a dead key; the second call clears it from the layout state.
                    // releaseCount stays -1, so the base-key fallback below is used.
                    if (releaseCount == -1)
                    {
                        ToUnicode(vkCode, 0, releaseState, releaseSb, 5, 0);
                    }

                    if (releaseCount > 0 && releaseSb.Length > 0)
                    {
                        TryMapKeySym(releaseSb[0], out special);
                    }
                    else
                    {
                        TryMapVirtualKeyToBase(vkCode, out special);
                    }
                }

                if (special != 0)
                {
                    _keyboard.SendKeysym(special, isDown: false);
                }
            }

            // Lock keys are always passed to the local system so its own toggle state stays in
            // step with _modifierStates.
            return shouldSuppress && !_modifierStates.ContainsKey(vkCode);
        }

        // 0 means no physical scan code is sent.
        var scanCodeForDown = _keyboard.UsePhysicalKeys ? ToPcScanCode(vkCode, scanCode, extended) : (ushort)0;
        // Keys lifted by the releaser are pressed again when this method returns, after the new
        // key has been pressed.
        using var keyReleaser = new KeyReleaser(this);

        var x11Keysym = MapSpecialKey(vkCode, extended);
        if (x11Keysym == 0)
        {
            var sb = new StringBuilder();
            var kbState = GetKeyboardState();
            // kbState is the copy later checked for Ctrl/Alt and used for the Ctrl-free retries.
            SetKeyState(kbState, vkCode, true);

            var count = ToUnicode(vkCode, 0, GetKeyboardState(), sb, 5, 0);

            // A dead key returns -1; call once more to clear it from the layout state.
            if (count == -1)
            {
                ToUnicode(vkCode, 0, GetKeyboardState(), sb, 5, 0);
                sb.Clear();
            }

            if (count < 1)
            {
                if (_modifierStates.ContainsKey(vkCode))
                {
                    // Toggled before sending, so the flip is recorded even when the lock key
                    // itself is not forwarded.
                    _modifierStates[vkCode] = !_modifierStates[vkCode];

                    // Deliver the lock key to the remote when the variant
                    // forwards lock keys or a physical scan code is available.
                    if (_keyboard.Variant.ForwardLockKeys || scanCodeForDown != 0)
                    {
                        PressKey(vkCode, LockKeysym(vkCode), scanCodeForDown);
                    }

                    // Lock keys always pass through locally.
                    return false;
                }

                // No character under the current modifiers: fall back to the
                // unmodified base key, or to the character without Ctrl.
                var isCtrlKey = GetKeyState(kbState, 0x11);
                var isAltKey = GetKeyState(kbState, 0x12);

                // With both Ctrl and Alt held and no character, the unmodified base key is sent.
                // For VK 0x41 that is keysym 0x61.
                if (isCtrlKey && isAltKey && TryMapVirtualKeyToBase(vkCode, out x11Keysym))
                {
                    PressKey(vkCode, x11Keysym, scanCodeForDown);
                    return shouldSuppress;
                }

                if (isCtrlKey)
                {
                    sb.Clear();
                    SetKeyState(kbState, 0xA2, false);
                    SetKeyState(kbState, 0xA3, false);
                    SetKeyState(kbState, 0x11, false);
                    if (ToUnicode(vkCode, 0, kbState, sb, 5, 0) >= 1)
                    {
                        var ch = sb.Length == 0 ? 0u : sb[0];
                        if (TryMapKeySym(ch, out ch))
                        {
                            PressKey(vkCode, ch, scanCodeForDown);
                            return shouldSuppress;
                        }
                    }

                    if (TryMapVirtualKeyToBase(vkCode, out x11Keysym))
                    {
                        PressKey(vkCode, x11Keysym, scanCodeForDown);
                        return shouldSuppress;
                    }
                }

                // A key with no character and no fallback is swallowed without sending anything.
                return true;
            }

            {
                var ch = sb.Length == 0 ? 0u : sb[0];
                if (TryMapKeySym(ch, out ch))
                {
                    x11Keysym = ch;
                    // The character came from the Ctrl+Alt (AltGr) layer. Left Ctrl and both Alts
                    // are lifted on the remote so it receives the plain character and not a
                    // Ctrl+Alt chord.
                    if (GetKeyState(kbState, 0x11) && GetKeyState(kbState, 0x12))
                    {
                        keyReleaser.SetKeys([0xA2, 0xA4, 0xA5]);
                        keyReleaser.Release();
                    }
                }
                else if (GetKeyState(kbState, 0x11))
                {
                    SetKeyState(kbState, 0xA2, false);
                    SetKeyState(kbState, 0xA3, false);
                    SetKeyState(kbState, 0x11, false);
                    sb.Clear();
                    ToUnicode(vkCode, 0, kbState, sb, 5, 0);
                    var ch2 = sb.Length == 0 ? 0u : sb[0];
                    if (TryMapKeySym(ch2, out ch2))
                    {
                        x11Keysym = ch2;
                    }
                    else if (!TryMapVirtualKeyToBase(vkCode, out x11Keysym))
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        // Ctrl+Alt+End is sent as Delete; the End scan code is dropped.
        if (vkCode == 0x23 && x11Keysym == 0xFFFF)
        {
            scanCodeForDown = 0;
        }

        // PressKey first releases any earlier tracked press of this VK, so auto-repeat yields
        // up/down pairs.
        PressKey(vkCode, x11Keysym, scanCodeForDown);
        return shouldSuppress;
    }

    /// <summary>
    /// Temporarily lifts held modifiers so the printed character comes out
    /// as itself instead of a Ctrl/Alt combination. <see cref="Release"/>
    /// sends key-up for the given keys that are held in <c>_keyState</c>;
    /// on dispose those keys are pressed again.
    /// </summary>
    private sealed class KeyReleaser : IDisposable
    {
        private readonly WindowsKeyTranslator _owner;
        private readonly List<(uint Keysym, ushort Scan)> _heldKeys = [];
        private uint[] _vkCodes = [];

        public KeyReleaser(WindowsKeyTranslator owner)
        {
            _owner = owner;
        }

        public void SetKeys(uint[] vkCodes) => _vkCodes = vkCodes;

        public void Release()
        {
            foreach (var vk in _vkCodes)
            {
                // Only keys actually held are lifted and recorded, so Dispose re-presses exactly
                // those.
                if (_owner._keyState[vk] != XkVoidSymbol)
                {
                    var keysym = _owner._keyState[vk];
                    var scan = _owner._scanCodes[vk];
                    _heldKeys.Add((keysym, scan));
                    _owner._keyboard.SendPhysicalKey(keysym, scan, isDown: false);
                }
            }
        }

        public void Dispose()
        {
            foreach (var (keysym, scan) in _heldKeys)
            {
                _owner._keyboard.SendPhysicalKey(keysym, scan, isDown: true);
            }
        }
    }

    private static bool TryMapKeySym(uint charCode, out uint keysym)
    {
        // Control characters have no printable keysym; the caller falls back instead.
        if (charCode is < 0x20 or (>= 0x7F and <= 0x9F))
        {
            keysym = 0;
            return false;
        }

        // X11 maps printables below 0x100 to themselves; everything above
        // takes the Unicode-bit-24 form.
        keysym = charCode is >= 0x00 and <= 0xFF
            ? charCode
            : 0x01000000 | charCode;
        return true;
    }

    private uint MapSpecialKey(uint vk, bool extended)
    {
        uint keysym = vk switch
        {
            0x08 => 0xFF08, // VK_BACK -> XK_BackSpace
            0x09 => 0xFF09, // VK_TAB -> XK_Tab
            VkPause => XkPause, // VK_PAUSE -> XK_Pause
            VkSnapshot => XkPrint, // VK_SNAPSHOT -> XK_Print
            0x0D => 0xFF0D, // VK_RETURN -> XK_Return
            0x1B => 0xFF1B, // VK_ESCAPE -> XK_Escape
            0x24 => 0xFF50, // VK_HOME -> XK_Home
            0x25 => 0xFF51, // VK_LEFT -> XK_Left
            0x26 => 0xFF52, // VK_UP -> XK_Up
            0x27 => 0xFF53, // VK_RIGHT -> XK_Right
            0x28 => 0xFF54, // VK_DOWN -> XK_Down
            0x21 => 0xFF55, // VK_PRIOR (Page Up) -> XK_Prior
            0x22 => 0xFF56, // VK_NEXT (Page Down) -> XK_Next
            0x23 => 0xFF57, // VK_END -> XK_End
            0x2D => 0xFF63, // VK_INSERT -> XK_Insert
            0x2E => 0xFFFF, // VK_DELETE -> XK_Delete
            0x5B => 0xFFEB, // VK_LWIN -> XK_Super_L
            0x5C => 0xFFEC, // VK_RWIN -> XK_Super_R
            0x5D => 0xFFEE, // VK_APPS -> XK_Hyper_L
            0x10 => 0xFFE1, // VK_SHIFT -> XK_Shift_L
            0xA0 => extended ? 0xFFE2u : 0xFFE1u, // VK_LSHIFT -> XK_Shift_L, XK_Shift_R when extended
            0xA1 => 0xFFE2, // VK_RSHIFT -> XK_Shift_R
            0x11 => 0xFFE3, // VK_CONTROL -> XK_Control_L
            0xA2 => extended ? 0xFFE4u : 0xFFE3u, // VK_LCONTROL -> XK_Control_L, XK_Control_R when extended
            0xA3 => 0xFFE4, // VK_RCONTROL -> XK_Control_R
            0x12 => _keyboard.Variant.LeftAltKeysym, // VK_MENU -> the variant's left Alt keysym
            0xA4 => extended ? _keyboard.Variant.RightAltKeysym : _keyboard.Variant.LeftAltKeysym,
            0xA5 => _keyboard.Variant.RightAltKeysym,
            0x70 => 0xFFBE, // VK_F1 -> XK_F1
            0x71 => 0xFFBF, // VK_F2 -> XK_F2
            0x72 => 0xFFC0, // VK_F3 -> XK_F3
            0x73 => 0xFFC1, // VK_F4 -> XK_F4
            0x74 => 0xFFC2, // VK_F5 -> XK_F5
            0x75 => 0xFFC3, // VK_F6 -> XK_F6
            0x76 => 0xFFC4, // VK_F7 -> XK_F7
            0x77 => 0xFFC5, // VK_F8 -> XK_F8
            0x78 => 0xFFC6, // VK_F9 -> XK_F9
            0x79 => 0xFFC7, // VK_F10 -> XK_F10
            0x7A => 0xFFC8, // VK_F11 -> XK_F11
            0x7B => 0xFFC9, // VK_F12 -> XK_F12
            0x6A => 0xFFAA, // VK_MULTIPLY -> XK_KP_Multiply
            0x6B => 0xFFAB, // VK_ADD -> XK_KP_Add
            0x6D => 0xFFAD, // VK_SUBTRACT -> XK_KP_Subtract
            0x6E => 0xFFAE, // VK_DECIMAL -> XK_KP_Decimal
            0x6F => 0xFFAF, // VK_DIVIDE -> XK_KP_Divide
            _ => 0u,
        };

        // Only the left Ctrl and left Alt VKs are checked.
        if (keysym == 0xFF57 && _keyState[0xA2] != XkVoidSymbol && _keyState[0xA4] != XkVoidSymbol)
        {
            keysym = 0xFFFF; // Ctrl+Alt+End is sent as Delete.
        }

        return keysym;
    }

    private static bool TryMapVirtualKeyToBase(uint vk, out uint keysym)
    {
        keysym = vk switch
        {
            >= 0x41 and <= 0x5A => (uint)char.ToLowerInvariant((char)vk),
            >= 0x60 and <= 0x69 => 0xFFB0 + (vk - 0x60),
            >= 0x30 and <= 0x39 => 0x30 + (vk - 0x30),
            0x20 => 0x20, // VK_SPACE -> XK_space
            0xBD => 0x2D, // VK_OEM_MINUS -> XK_minus
            0xBB => 0x3D, // VK_OEM_PLUS -> XK_equal
            0xDB => 0x5B, // VK_OEM_4 -> XK_bracketleft
            0xDD => 0x5D, // VK_OEM_6 -> XK_bracketright
            0xDC => 0x5C, // VK_OEM_5 -> XK_backslash
            0xE2 => 0x5C, // VK_OEM_102 -> XK_backslash
            0xBA => 0x3B, // VK_OEM_1 -> XK_semicolon
            0xDE => 0x27, // VK_OEM_7 -> XK_apostrophe
            0xBC => 0x2C, // VK_OEM_COMMA -> XK_comma
            0xBE => 0x2E, // VK_OEM_PERIOD -> XK_period
            0xBF => 0x2F, // VK_OEM_2 -> XK_slash
            0xC0 => 0x60, // VK_OEM_3 -> XK_grave
            _ => 0u,
        };

        return keysym != 0;
    }
}
