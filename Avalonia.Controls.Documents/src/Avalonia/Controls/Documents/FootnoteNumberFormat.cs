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

        // The names the RTF writer uses for the same formats.
        LowerAlphabetical = LowerLatin,
        UpperAlphabetical = UpperLatin,
        LowerRomanStyle = LowerRoman,
        UpperRomanStyle = UpperRoman,
        ChineseStyle = Symbols,

        // The DOCX writer's name for the default, which needs no setting of its own.
        Unspecified = Decimal,
    }
}
