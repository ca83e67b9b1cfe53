using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// The application's keyboard shortcuts as the user set them, and the key combinations that
    /// sessions leave to the application.
    /// </summary>
    public partial class Option
    {
        private ApplicationShortcut[] applicationShortcuts = Array.Empty<ApplicationShortcut>();

        /// <summary>
        /// The shortcuts whose mode or keys differ from the menu's own; null reads as none.
        /// </summary>
        public ApplicationShortcut[] ApplicationShortcuts
        {
            get => applicationShortcuts;
            set => applicationShortcuts = value ?? Array.Empty<ApplicationShortcut>();
        }

        /// <summary>
        /// The user's own list, in effect while UseDefaultIgnoredKeyCombinations is off.
        /// </summary>
        public IgnoredKeyCombination[] IgnoredKeyCombinations { get; set; }

        /// <summary>
        /// The shortcut keys the user mapped to each named command, with their mapping mode.
        /// </summary>
        public ShortcutDefinition[] ShortcutDefinitions { get; set; } = Array.Empty<ShortcutDefinition>();

        /// <summary>
        /// The list in effect: the defaults (none are predefined) while UseDefaultIgnoredKeyCombinations
        /// is on, else the user's own list. The same instances come back on each read.
        /// </summary>
        [XmlIgnore]
        public IgnoredKeyCombination[] ResolvedIgnoredKeyCombinations => UseDefaultIgnoredKeyCombinations || IgnoredKeyCombinations == null ? DefaultIgnoredKeyCombinations : IgnoredKeyCombinations;

        private static readonly IgnoredKeyCombination[] DefaultIgnoredKeyCombinations = Array.Empty<IgnoredKeyCombination>();
    }
}
