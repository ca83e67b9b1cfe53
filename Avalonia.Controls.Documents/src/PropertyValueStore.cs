/*
 * Keeps a process-wide map from AvaloniaProperty to AttachmentFlags and copies the listed
 * properties between objects. Writes are copy-on-write: under a lock, a fresh dictionary is
 * cloned, changed and then published. Readers use the current volatile reference without locking
 * and never see a dictionary while it is being changed.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Data;

internal static class PropertyValueStore
{
    private static readonly object s_sync = new();

    /// <summary>
    /// Replaced as a whole on every Set and never changed in place. This is what lets TryGet,
    /// Contains, Keys and CopyTo read it without the lock.
    /// </summary>
    private static volatile Dictionary<AvaloniaProperty, AttachmentFlags> s_styledProperties =
        new();

    public static void Set(AvaloniaProperty property, AttachmentFlags flags)
    {
        lock (s_sync)
        {
            var clone = new Dictionary<AvaloniaProperty, AttachmentFlags>(s_styledProperties);
            clone[property] = flags;
            s_styledProperties = clone;
        }
    }

    public static bool TryGet(AvaloniaProperty property, out AttachmentFlags flags) =>
        s_styledProperties.TryGetValue(property, out flags);

    public static bool Contains(AvaloniaProperty property) => s_styledProperties.ContainsKey(property);

    public static Dictionary<AvaloniaProperty, AttachmentFlags>.KeyCollection Keys =>
        s_styledProperties.Keys;

    /// <summary>
    /// Copies only properties that are not direct, are registered on the target and are explicitly
    /// set on the source.
    /// </summary>
    public static void CopyTo(AvaloniaObject source, AvaloniaObject target)
    {
        foreach (var property in s_styledProperties.Keys)
        {
            if (property.IsDirect || !AvaloniaPropertyRegistry.Instance.IsRegistered(target, property) ||
                !source.IsSet(property))
                continue;

            target.SetValue(property, source.GetValue(property));
        }
    }
}
