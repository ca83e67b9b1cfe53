using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One custom key of a terminal: the key with its modifier, and the sequence it sends.
    /// </summary>
    [Serializable]
    public class TerminalCustomKeyMap
    {
        public TerminalCustomKeyMapKey Key { get; set; }

        public TerminalCustomKeyMapModifier Modifier { get; set; }

        [DefaultValue("")]
        public string Sequence { get; set; } = string.Empty;
    }
}
