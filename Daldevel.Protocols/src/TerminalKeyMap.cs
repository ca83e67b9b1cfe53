namespace Daldevel.Protocols
{
    /// <summary>
    /// A key, with its modifiers, that sends a sequence of its own instead of its usual one.
    /// </summary>
    public class TerminalKeyMap
    {
        public TerminalKeyMap(TerminalKeys key, TerminalModifier modifier, string sequence)
        {
            Key = key;
            Modifier = modifier;
            Sequence = sequence;
        }

        public TerminalKeys Key { get; set; }

        public TerminalModifier Modifier { get; set; }

        public string Sequence { get; set; }
    }
}
