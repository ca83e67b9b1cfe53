using System.Collections.Generic;
using Avalonia.Input;
using Avalonia.Input.Platform;

namespace Avalonia.Controls.Documents.Primitives
{
    /// <summary>
    /// The platform's key gestures for the editing commands, from the application's platform
    /// settings, or the defaults when it has none.
    /// </summary>
    internal static class PlatformHotkeys
    {
        /// <summary>
        /// Avalonia's own defaults, for a process with no application; the type's constructors are
        /// not public.
        /// </summary>
        private static readonly PlatformHotkeyConfiguration DefaultConfiguration =
            (PlatformHotkeyConfiguration)System.Activator.CreateInstance(typeof(PlatformHotkeyConfiguration), nonPublic: true)!;

        public static PlatformHotkeyConfiguration GetConfiguration(Visual? visual) =>
            Application.Current?.PlatformSettings?.HotkeyConfiguration ?? DefaultConfiguration;

        /// <summary>The modifiers of the platform's command key (Ctrl, or Cmd on macOS).</summary>
        public static KeyModifiers GetCommandModifiers(Visual? visual) => GetConfiguration(visual).CommandModifiers;

        /// <summary>The command key together with Shift.</summary>
        public static KeyModifiers GetCommandShiftModifiers(Visual? visual) => GetConfiguration(visual).CommandModifiers | KeyModifiers.Shift;

        public static bool Matches(IEnumerable<KeyGesture> gestures, KeyEventArgs e)
        {
            foreach (var gesture in gestures)
            {
                if (gesture.Matches(e))
                    return true;
            }

            return false;
        }

    }
}
