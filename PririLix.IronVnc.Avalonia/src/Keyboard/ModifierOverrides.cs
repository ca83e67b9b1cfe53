using Daldevel.IronVnc;

namespace PririLix.IronVnc.Avalonia.Keyboard;

/// <summary>
/// Host-chosen named keys sent in place of the modifier keys the OS reports.
/// A <c>null</c> component lets that modifier through unchanged. When a
/// component is overridden the modifier is sent as the chosen key and side,
/// with down/up bookkeeping per key.
/// </summary>
internal sealed class ModifierOverrides
{
    /// <summary>
    /// Shared instance with no overrides configured; its held-key table stays empty because TrySend
    /// returns before touching it.
    /// </summary>
    public static ModifierOverrides None { get; } = new(null, null, null, null);

    public ModifierOverrides(
        (NamedKey Name, KeyLocation Side)? ctrl,
        (NamedKey Name, KeyLocation Side)? alt,
        (NamedKey Name, KeyLocation Side)? shift,
        (NamedKey Name, KeyLocation Side)? super)
    {
        Ctrl = ctrl;
        Alt = alt;
        Shift = shift;
        Super = super;
    }

    public (NamedKey Name, KeyLocation Side)? Ctrl { get; }
    public (NamedKey Name, KeyLocation Side)? Alt { get; }
    public (NamedKey Name, KeyLocation Side)? Shift { get; }
    public (NamedKey Name, KeyLocation Side)? Super { get; }

    public bool IsEmpty => Ctrl is null && Alt is null && Shift is null && Super is null;

    /// <summary>
    /// Sends the override for <paramref name="modifier"/> if one is configured.
    /// Returns <c>false</c> when no override applies to this modifier class.
    /// Tracks held state per (key, side) pair so a key/button asymmetry cannot
    /// leave the remote with a permanently stuck modifier.
    /// </summary>
    public bool TrySend(Core.Keyboard.VncKeyboard keyboard, ModifierClass modifier, bool isDown)
    {
        // Unknown classes, including None, map to no override, so the caller falls back to normal
        // translation.
        var componentNullable = modifier switch
        {
            ModifierClass.Ctrl => Ctrl,
            ModifierClass.Alt => Alt,
            ModifierClass.Shift => Shift,
            ModifierClass.Super => Super,
            _ => null,
        };
        if (componentNullable is not { } component)
        {
            return false;
        }

        // Held state is counted per (key, side) pair, so two physical modifiers overridden to the
        // same key send one down and one up. For example, Left and Right Ctrl both mapped to the
        // same key give a count of 2, and only the second release sends the key-up.
        if (isDown)
        {
            // Every down, including OS auto-repeat, re-sends the key-down and adds to the count.
            _held[component] = _held.GetValueOrDefault(component) + 1;
            keyboard.SendNamedKey(component.Name, component.Side, isDown: true);
        }
        else if (_held.TryGetValue(component, out var current))
        {
            // A release with no tracked down sends nothing but still returns true, so the up is
            // consumed rather than passed to normal translation.
            if (current > 1)
            {
                _held[component] = current - 1;
            }
            else
            {
                _held.Remove(component);
                keyboard.SendNamedKey(component.Name, component.Side, isDown: false);
            }
        }

        return true;
    }

    /// <summary>
    /// Releases every (key, side) currently held due to this override, e.g.
    /// when the host loses focus or the session ends.
    /// </summary>
    public void ReleaseAll(Core.Keyboard.VncKeyboard keyboard)
    {
        // Key-up is sent once per pair whatever its count, then the table is cleared in one go
        // after the loop rather than during it.
        foreach (var component in _held.Keys)
        {
            keyboard.SendNamedKey(component.Name, component.Side, isDown: false);
        }

        _held.Clear();
    }

    private readonly Dictionary<(NamedKey Name, KeyLocation Side), int> _held = [];
}
