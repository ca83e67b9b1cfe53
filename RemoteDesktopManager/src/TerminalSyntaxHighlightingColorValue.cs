namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A syntax highlighting color: a terminal palette index, or a custom RGB color given as text,
    /// or no color.
    /// </summary>
    public enum TerminalSyntaxHighlightingColorValue
    {
        None = -1,
        Black = 0,
        Red,
        Green,
        Yellow,
        Blue,
        Magenta,
        Cyan,
        White,
        Transparent = 100,
        CustomRgb = 101,
    }
}
