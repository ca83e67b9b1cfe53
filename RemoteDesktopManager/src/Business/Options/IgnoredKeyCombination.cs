using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// A key combination a session leaves to the application: either a key code with its modifier
    /// mask (Custom), or the keys of one of the application's shortcuts, named (Shortcut). The
    /// shortcut's current keys are not stored; the front end resolves them into ShortcutKeyEquivalent
    /// and ShortcutModifierMask.
    /// </summary>
    public class IgnoredKeyCombination
    {
        public IgnoredKeyCombination()
        {
        }

        public IgnoredKeyCombination(string shortcutName)
        {
            Mode = IgnoredKeyCombinationMode.Shortcut;
            ShortcutName = shortcutName;
        }

        public IgnoredKeyCombination(int keyCode, uint modifierMask)
        {
            Mode = IgnoredKeyCombinationMode.Custom;
            KeyCode = keyCode;
            ModifierMask = modifierMask;
        }

        public IgnoredKeyCombinationMode Mode { get; set; }

        public int KeyCode { get; set; }

        public uint ModifierMask { get; set; }

        public string ShortcutName { get; set; }

        [XmlIgnore]
        public string ShortcutKeyEquivalent { get; set; }

        [XmlIgnore]
        public uint ShortcutModifierMask { get; set; }
    }
}
