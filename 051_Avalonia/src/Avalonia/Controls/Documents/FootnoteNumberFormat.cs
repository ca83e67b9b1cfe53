namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// Numbering scheme used for footnote reference marks.
    /// </summary>
    public enum FootnoteNumberFormat
    {
        Decimal = 0,
        LowerRoman = 1,
        UpperRoman = 2,
        LowerLatin = 3,
        UpperLatin = 4,
        Symbols = 5,
    }
}
