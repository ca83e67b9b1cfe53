using Avalonia.Input;

using Daldevel.IronVnc;

using PririLix.IronVnc.Core;
using PririLix.IronVnc.Core.Keyboard;

using System;
using System.Collections.Generic;

namespace PririLix.IronVnc.Avalonia.Keyboard;

/// <summary>
/// Picks the platform capture surface (and the keysym translator, on Linux).
///
/// On Windows capture is gated by the consumer's
/// <see cref="KeyboardVariant.CaptureSystemKeys"/> alone.
/// </summary>
internal static class KeyboardControllerFactory
{
    public static IKeyboardController? Create(
        VncSession session,
        VncKeyboard keyboard,
        Func<bool> isCaptureAllowed,
        bool captureSystemKeys,
        ModifierOverrides overrides)
    {
        // Windows capture needs no keysym translator; when system keys are not captured, no
        // controller is made and keys reach Avalonia as usual.
        if (OperatingSystem.IsWindows())
        {
            return captureSystemKeys
                ? new WindowsKeyboardController(session, keyboard, isCaptureAllowed, overrides)
                : null;
        }
        if (OperatingSystem.IsMacOS())
        {
            return new MacKeyboardController(
                session, keyboard, isCaptureAllowed,
                overrides.Ctrl, overrides.Alt, overrides.Shift, overrides.Super);
        }

        // Linux gets no controller here; its keys go through the translator from CreateTranslator
        // instead.
        return null;
    }

    public static LinuxKeyTranslator? CreateTranslator(VncKeyboard keyboard, ModifierOverrides overrides) =>
        OperatingSystem.IsLinux() ? new LinuxKeyTranslator(keyboard, overrides) : null;
}

/// <summary>
/// Translates Avalonia key events into keysyms, consulting XKB.
/// </summary>
internal sealed class LinuxKeyTranslator
{
    // Lock key whose state is kept on the client side unless forwarding is enabled.
    private const uint ShiftLock = 0xFFE6;

    // Level shifts that are never sent as bare keysyms unless they come from physical input.
    private const uint IsoLevel3Shift = 0xFE03;
    private const uint IsoLevel5Shift = 0xFE11;

    // The legacy Mode_switch keysym, treated like the level shifts.
    private const uint ModeSwitch = 0xFF7E;

    private readonly VncKeyboard _keyboard;
    private readonly ModifierOverrides _overrides;
    /// <summary>
    /// Remembers the keysym and scan code each held key was pressed with, so the release matches
    /// the press even if modifiers changed in between.
    /// </summary>
    private readonly Dictionary<PhysicalKey, (uint Keysym, ushort ScanCode)> _downKeys = new();
    /// <summary>
    /// Keys whose first press XKB could not resolve; they stay with the fallback path until
    /// released, even if later repeats do resolve.
    /// </summary>
    private readonly HashSet<PhysicalKey> _fallbackKeys = new();

    public LinuxKeyTranslator(VncKeyboard keyboard, ModifierOverrides? overrides = null)
    {
        _keyboard = keyboard ?? throw new ArgumentNullException(nameof(keyboard));
        _overrides = overrides ?? ModifierOverrides.None;
    }

    private static ModifierClass ClassOf(PhysicalKey physicalKey) => physicalKey switch
    {
        PhysicalKey.MetaLeft or PhysicalKey.MetaRight => ModifierClass.Super,
        PhysicalKey.ControlLeft or PhysicalKey.ControlRight => ModifierClass.Ctrl,
        PhysicalKey.AltLeft or PhysicalKey.AltRight => ModifierClass.Alt,
        PhysicalKey.ShiftLeft or PhysicalKey.ShiftRight => ModifierClass.Shift,
        _ => ModifierClass.None
    };

    private bool TrySendOverride(PhysicalKey physicalKey, bool isDown)
    {
        var cls = ClassOf(physicalKey);
        return cls != ModifierClass.None && _overrides.TrySend(_keyboard, cls, isDown);
    }

    public bool HandleKeyDown(PhysicalKey physicalKey, KeyModifiers modifiers)
    {
        // A modifier with an override is sent through the override and never goes through XKB
        // resolution.
        if (TrySendOverride(physicalKey, isDown: true))
        {
            return true;
        }

        if (!XkbKeyboard.TryResolveKeysym(physicalKey, modifiers, out uint keysym))
        {
            // A held key whose first press resolved stays down under its recorded keysym.
            if (_downKeys.ContainsKey(physicalKey))
            {
                return true;
            }
            _fallbackKeys.Add(physicalKey);
            return false;
        }
        if (_fallbackKeys.Contains(physicalKey))
        {
            // A repeat of a key the fallback path is already handling — resolution
            // succeeding now does not mean it succeeded the first time.
            return false;
        }

        // A scan code is attached only when physical keys are in use and the key has a PC code;
        // zero means none, and it also marks the press as not physical.
        ushort scanCode = _keyboard.UsePhysicalKeys && XkbKeyboard.TryGetPcScanCode(physicalKey, out ushort pc)
            ? pc
            : (ushort)0;

        // Reported as handled, so a lock or level-shift key kept on the client side is swallowed
        // rather than passed on.
        if (IsLocallyHandled(keysym, scanCode != 0, _keyboard.Variant.ForwardLockKeys))
        {
            return true;
        }

        keysym = ApplyVariant(keysym);
        var current = (keysym, scanCode);

        // A repeat that now resolves to something else, e.g. after Shift changed mid-hold, first
        // releases the old keysym.
        if (_downKeys.TryGetValue(physicalKey, out var previous) && previous != current)
        {
            // Release under the keysym we pressed with, or the host is left holding it and
            // starts repeating.
            _keyboard.SendPhysicalKey(previous.Keysym, previous.ScanCode, isDown: false);
        }
        _downKeys[physicalKey] = current;
        _keyboard.SendPhysicalKey(keysym, scanCode, isDown: true);
        return true;
    }

    public bool HandleKeyUp(PhysicalKey physicalKey, KeyModifiers modifiers)
    {
        if (TrySendOverride(physicalKey, isDown: false))
        {
            return true;
        }

        // Release of a fallback key is returned unhandled too, so the fallback path sees both
        // press and release.
        if (_fallbackKeys.Remove(physicalKey))
        {
            return false;
        }

        if (_downKeys.Remove(physicalKey, out var pressed))
        {
            _keyboard.SendPhysicalKey(pressed.Keysym, pressed.ScanCode, isDown: false);
            return true;
        }

        // A release with no recorded press is resolved again from the current modifiers and sent
        // as a bare keysym without a scan code.
        if (!XkbKeyboard.TryResolveKeysym(physicalKey, modifiers, out uint keysym))
        {
            return false;
        }

        if (IsLocallyHandled(keysym, physicalInput: false, _keyboard.Variant.ForwardLockKeys))
        {
            return true;
        }

        _keyboard.SendKeysym(ApplyVariant(keysym), isDown: false);
        return true;
    }

    /// <summary>Release whatever is still held after the window loses the keyboard.</summary>
    public void Reset()
    {
        // Releases go out before the maps are cleared so the remote side is not left with held
        // keys.
        foreach (var (keysym, scanCode) in _downKeys.Values)
        {
            _keyboard.SendPhysicalKey(keysym, scanCode, isDown: false);
        }
        _overrides.ReleaseAll(_keyboard);
        _downKeys.Clear();
        _fallbackKeys.Clear();
    }

    /// <summary>
    /// Left and right Alt are remapped to the variant's keysyms; every other keysym passes through
    /// unchanged.
    /// </summary>
    private uint ApplyVariant(uint keysym) => keysym switch
    {
        XKeysymDefinitions.XK_Alt_L => _keyboard.Variant.LeftAltKeysym,
        XKeysymDefinitions.XK_Alt_R => _keyboard.Variant.RightAltKeysym,
        _ => keysym
    };

    /// <summary>
    /// True when the keysym must be handled entirely on the client side and not sent.
    ///
    /// Lock keys are kept local unless they come from physical input or lock keys are
    /// forwarded; level shifts and Mode_switch are kept local unless they come from
    /// physical input. Callers signal physical input via <paramref name="physicalInput"/>.
    /// </summary>
    internal static bool IsLocallyHandled(uint keysym, bool physicalInput, bool forwardLockKeys) =>
        keysym switch
        {
            XKeysymDefinitions.XK_Caps_Lock or XKeysymDefinitions.XK_Scroll_Lock
                or XKeysymDefinitions.XK_Num_Lock or ShiftLock
                    => !physicalInput && !forwardLockKeys,
            // XKB levels 3 and 5 plus the legacy Mode_switch keysym.
            IsoLevel3Shift or IsoLevel5Shift or ModeSwitch => !physicalInput,
            _ => false
        };
}
