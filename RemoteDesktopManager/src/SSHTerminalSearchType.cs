namespace Daldevel.RemoteDesktopManager
{
    /// <summary>How the terminal's search bar matches the text: plainly, as a regular expression, with wildcards, or by word.</summary>
    public enum SSHTerminalSearchType
    {
        Standard,
        Regex,
        Wildcard,
        WholeWord,
        Word,
    }
}
