using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.TextModel.Formatting;

public readonly record struct InlineFormatting
{
    public TextDecorationFlags? TextDecorations
    {
        get => _textDecorations;
        init => _textDecorations = value;
    }

    public UnderlineStyle? UnderlineStyle
    {
        get => _underlineStyle;
        init => _underlineStyle = value;
    }

    public BaselineAlignment? BaselineAlignment
    {
        get => _baselineAlignment;
        init => _baselineAlignment = value;
    }

    /// <summary>
    /// Nothing prevents IsSuperscript and IsSubscript from both being true. HasSuperOrSubscript
    /// then still reports true.
    /// </summary>
    public bool IsSuperscript
    {
        get => _isSuperscript;
        init => _isSuperscript = value;
    }

    public bool IsSubscript
    {
        get => _isSubscript;
        init => _isSubscript = value;
    }

    /// <summary>
    /// False when TextDecorations is null. Each check tests one flag bit, so Underline |
    /// Strikethrough makes both HasUnderline and HasStrikethrough true.
    /// </summary>
    public bool HasUnderline
        => TextDecorations is { } value &&
           (value & TextDecorationFlags.Underline) != 0;

    public bool HasStrikethrough
        => TextDecorations is { } value &&
           (value & TextDecorationFlags.Strikethrough) != 0;

    public bool HasOverline
        => TextDecorations is { } value &&
           (value & TextDecorationFlags.Overline) != 0;

    public bool HasSuperOrSubscript => IsSuperscript || IsSubscript;

    public static InlineFormatting Default => default;

    private readonly TextDecorationFlags? _textDecorations;
    private readonly UnderlineStyle? _underlineStyle;
    private readonly BaselineAlignment? _baselineAlignment;
    private readonly bool _isSuperscript;
    private readonly bool _isSubscript;
}
