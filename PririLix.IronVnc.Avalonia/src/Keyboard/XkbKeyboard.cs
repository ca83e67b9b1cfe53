using System.Runtime.InteropServices;
using Avalonia.Input;
using PririLix.IronVnc.Core.Keyboard;

namespace PririLix.IronVnc.Avalonia.Keyboard;

/// <summary>
/// Resolves physical keys to X keysyms through libxkbcommon, with the keymap XKB's defaults name
/// (the XKB_DEFAULT_* environment variables, else the system's), so the remote side receives the
/// symbols of the local layout. Where libxkbcommon is missing nothing resolves and callers fall
/// back to their own mapping.
/// </summary>
internal static class XkbKeyboard
{
    private const string Library = "libxkbcommon.so.0";
    private static readonly object Gate = new();
    private static readonly Lazy<Keymap?> Map = new(Keymap.Create);

    /// <summary>The keysym the key gives with the held modifiers; false when XKB can't tell.</summary>
    public static bool TryResolveKeysym(PhysicalKey key, KeyModifiers modifiers, out uint keysym)
    {
        keysym = 0;
        if (!EvdevCodes.TryGetValue(key, out var evdev) || Map.Value is not { } map)
        {
            return false;
        }

        lock (Gate)
        {
            keysym = map.Resolve(evdev, modifiers);
        }

        return keysym != 0;
    }

    public static bool TryGetPcScanCode(PhysicalKey key, out ushort scanCode)
    {
        scanCode = 0;
        return EvdevCodes.TryGetValue(key, out var evdev) && PcScanCode.TryFromEvdev(evdev, out scanCode);
    }

    private sealed class Keymap
    {
        private readonly nint _state;
        private readonly uint _shift;
        private readonly uint _control;
        private readonly uint _alt;
        private readonly uint _super;

        private Keymap(nint keymap)
        {
            _state = xkb_state_new(keymap);
            _shift = 1u << (int)xkb_keymap_mod_get_index(keymap, "Shift");
            _control = 1u << (int)xkb_keymap_mod_get_index(keymap, "Control");
            _alt = 1u << (int)xkb_keymap_mod_get_index(keymap, "Mod1");
            _super = 1u << (int)xkb_keymap_mod_get_index(keymap, "Mod4");
        }

        public static Keymap? Create()
        {
            try
            {
                var context = xkb_context_new(0);
                var keymap = context == 0 ? 0 : xkb_keymap_new_from_names(context, 0, 0);
                return keymap == 0 ? null : new Keymap(keymap);
            }
            catch (Exception exception) when (exception is DllNotFoundException or EntryPointNotFoundException)
            {
                return null;
            }
        }

        /// <summary>XKB keycodes are evdev codes plus 8.</summary>
        public uint Resolve(int evdev, KeyModifiers modifiers)
        {
            var mask = ((modifiers & KeyModifiers.Shift) != 0 ? _shift : 0)
                | ((modifiers & KeyModifiers.Control) != 0 ? _control : 0)
                | ((modifiers & KeyModifiers.Alt) != 0 ? _alt : 0)
                | ((modifiers & KeyModifiers.Meta) != 0 ? _super : 0);
            xkb_state_update_mask(_state, mask, 0, 0, 0, 0, 0);
            return xkb_state_key_get_one_sym(_state, (uint)evdev + 8);
        }
    }

    [DllImport(Library)]
    private static extern nint xkb_context_new(int flags);

    [DllImport(Library)]
    private static extern nint xkb_keymap_new_from_names(nint context, nint names, int flags);

    [DllImport(Library)]
    private static extern nint xkb_state_new(nint keymap);

    [DllImport(Library)]
    private static extern uint xkb_keymap_mod_get_index(nint keymap, [MarshalAs(UnmanagedType.LPUTF8Str)] string name);

    [DllImport(Library)]
    private static extern int xkb_state_update_mask(nint state, uint depressedMods, uint latchedMods, uint lockedMods,
        uint depressedLayout, uint latchedLayout, uint lockedLayout);

    [DllImport(Library)]
    private static extern uint xkb_state_key_get_one_sym(nint state, uint keycode);

    /// <summary>Linux input event codes (linux/input-event-codes.h) of the physical keys.</summary>
    private static readonly Dictionary<PhysicalKey, int> EvdevCodes = BuildEvdevCodes();

    private static Dictionary<PhysicalKey, int> BuildEvdevCodes()
    {
        var codes = new Dictionary<PhysicalKey, int>();
        void Row(int first, params PhysicalKey[] keys)
        {
            foreach (var key in keys)
            {
                codes[key] = first++;
            }
        }

        Row(1, PhysicalKey.Escape, PhysicalKey.Digit1, PhysicalKey.Digit2, PhysicalKey.Digit3, PhysicalKey.Digit4,
            PhysicalKey.Digit5, PhysicalKey.Digit6, PhysicalKey.Digit7, PhysicalKey.Digit8, PhysicalKey.Digit9,
            PhysicalKey.Digit0, PhysicalKey.Minus, PhysicalKey.Equal, PhysicalKey.Backspace, PhysicalKey.Tab,
            PhysicalKey.Q, PhysicalKey.W, PhysicalKey.E, PhysicalKey.R, PhysicalKey.T, PhysicalKey.Y, PhysicalKey.U,
            PhysicalKey.I, PhysicalKey.O, PhysicalKey.P, PhysicalKey.BracketLeft, PhysicalKey.BracketRight,
            PhysicalKey.Enter, PhysicalKey.ControlLeft, PhysicalKey.A, PhysicalKey.S, PhysicalKey.D, PhysicalKey.F,
            PhysicalKey.G, PhysicalKey.H, PhysicalKey.J, PhysicalKey.K, PhysicalKey.L, PhysicalKey.Semicolon,
            PhysicalKey.Quote, PhysicalKey.Backquote, PhysicalKey.ShiftLeft, PhysicalKey.Backslash, PhysicalKey.Z,
            PhysicalKey.X, PhysicalKey.C, PhysicalKey.V, PhysicalKey.B, PhysicalKey.N, PhysicalKey.M, PhysicalKey.Comma,
            PhysicalKey.Period, PhysicalKey.Slash, PhysicalKey.ShiftRight, PhysicalKey.NumPadMultiply, PhysicalKey.AltLeft,
            PhysicalKey.Space, PhysicalKey.CapsLock, PhysicalKey.F1, PhysicalKey.F2, PhysicalKey.F3, PhysicalKey.F4,
            PhysicalKey.F5, PhysicalKey.F6, PhysicalKey.F7, PhysicalKey.F8, PhysicalKey.F9, PhysicalKey.F10,
            PhysicalKey.NumLock, PhysicalKey.ScrollLock, PhysicalKey.NumPad7, PhysicalKey.NumPad8, PhysicalKey.NumPad9,
            PhysicalKey.NumPadSubtract, PhysicalKey.NumPad4, PhysicalKey.NumPad5, PhysicalKey.NumPad6, PhysicalKey.NumPadAdd,
            PhysicalKey.NumPad1, PhysicalKey.NumPad2, PhysicalKey.NumPad3, PhysicalKey.NumPad0, PhysicalKey.NumPadDecimal);
        Row(86, PhysicalKey.IntlBackslash, PhysicalKey.F11, PhysicalKey.F12);
        Row(96, PhysicalKey.NumPadEnter, PhysicalKey.ControlRight, PhysicalKey.NumPadDivide, PhysicalKey.PrintScreen,
            PhysicalKey.AltRight);
        Row(102, PhysicalKey.Home, PhysicalKey.ArrowUp, PhysicalKey.PageUp, PhysicalKey.ArrowLeft, PhysicalKey.ArrowRight,
            PhysicalKey.End, PhysicalKey.ArrowDown, PhysicalKey.PageDown, PhysicalKey.Insert, PhysicalKey.Delete);
        Row(117, PhysicalKey.NumPadEqual);
        Row(119, PhysicalKey.Pause);
        Row(125, PhysicalKey.MetaLeft, PhysicalKey.MetaRight, PhysicalKey.ContextMenu);
        Row(183, PhysicalKey.F13, PhysicalKey.F14, PhysicalKey.F15, PhysicalKey.F16, PhysicalKey.F17, PhysicalKey.F18,
            PhysicalKey.F19, PhysicalKey.F20, PhysicalKey.F21, PhysicalKey.F22, PhysicalKey.F23, PhysicalKey.F24);
        return codes;
    }
}
