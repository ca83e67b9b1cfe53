namespace Avalonia.Controls.Documents.TextModel.Formatting
{
    /// <summary>
    /// Line style for underlines; Word applies the underline to words only.
    /// </summary>
    public enum UnderlineStyle
    {
        None = 0,
        Single = 1,
        Double = 2,
        Dotted = 3,
        Dashed = 4,
        DashDot = 5,
        DashDotDot = 6,
        Thick = 7,
        Wave = 8,
        Word = 9,

        // Other names the HTML reader uses for the same styles.
        Automatic = Single,
        Solid = Single,
        Dash = Dashed,
        Wavy = Wave,
        DashDotted = DashDot,
        DashDotDotted = DashDotDot,
        Words = Word,
    }
}
