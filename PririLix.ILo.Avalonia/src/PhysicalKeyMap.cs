/*
 * Delegates physical-key lookup to the shared HID usage map.
 */
using Avalonia.Input;

namespace PririLix.ILo.Avalonia;

public static class PhysicalKeyMap
{
    public static bool TryMap(PhysicalKey key, out byte usage)
        => PririLix.Avalonia.Core.Input.PhysicalKeyHidMap.TryMap(key, out usage);
}
