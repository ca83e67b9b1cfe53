/*
 * Holds character-level formatting as a mutable record struct. Decoration flags, underline style
 * and baseline alignment are nullable, while the superscript and subscript flags are plain bools.
 * The Has properties are computed from the stored fields on each read, so they always match the
 * current values.
 */
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.TextModel.Formatting;

public record struct InlineFormatting
{
    public TextDecorationFlags? TextDecorations
    {
        get => _textDecorations;
        set => _textDecorations = value;
    }

    public UnderlineStyle? UnderlineStyle
    {
        get => _underlineStyle;
        set => _underlineStyle = value;
    }

    public BaselineAlignment? BaselineAlignment
    {
        get => _baselineAlignment;
        set => _baselineAlignment = value;
    }

    public bool IsSuperscript
    {
        get => _isSuperscript;
        set => _isSuperscript = value;
    }

    public bool IsSubscript
    {
        get => _isSubscript;
        set => _isSubscript = value;
    }

    /// <summary>
    /// Returns false when TextDecorations is null; otherwise it tests a single bit. For example,
    /// Underline | Strikethrough makes this and HasStrikethrough true but HasOverline false.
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

    /// <summary>
    /// The two flags are set independently, so both can be true at once; this property is true if
    /// either is set.
    /// </summary>
    public bool HasSuperOrSubscript => IsSuperscript || IsSubscript;

    public static InlineFormatting Default => default;

    private TextDecorationFlags? _textDecorations;
    private UnderlineStyle? _underlineStyle;
    private BaselineAlignment? _baselineAlignment;
    private bool _isSuperscript;
    private bool _isSubscript;
}
