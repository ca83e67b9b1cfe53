/*
 * Holds one named shortcut setting; its key and modifier mask are written out only in Custom mode,
 * through ShouldSerialize methods that serializers look up by property name.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    [Serializable]
    public class ApplicationShortcut
    {
        public ApplicationShortcut()
        {

        }

        [DefaultValue("")]
        public string KeyEquivalent { get; set; }

        [DefaultValue(ApplicationShortcutMode.Default)]
        public ApplicationShortcutMode Mode { get; set; }

        [DefaultValue(0)]
        public uint ModifierMask { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        /// <summary>
        /// Returns false unless Mode is Custom, so other modes omit the key.
        /// </summary>
        public bool ShouldSerializeKeyEquivalent()
        {
            return Mode == ApplicationShortcutMode.Custom;
        }

        /// <summary>
        /// Follows the same rule as the key.
        /// </summary>
        public bool ShouldSerializeModifierMask()
        {
            return Mode == ApplicationShortcutMode.Custom;
        }
    }
}
