/*
 * Defines the font family and font size actions for text runs. Each action binds the generic
 * property base to one RichTextElement property and supplies the list of choices for a picker. The
 * family action also maps a placeholder family name to the real default font.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class FontFamilyAction : PropertyAction<FontFamily>
{
    /// <summary>
    /// Snapshots the system font list once, when the type is first used. Fonts installed later do
    /// not appear.
    /// </summary>
    private static readonly IReadOnlyList<FontFamily> s_font_families = FontManager.Current.SystemFonts.ToArray();

    public override string Id => "Format.FontFamily";

    public override string DisplayName => "Font Family";

    protected override StyledProperty<FontFamily> Property => RichTextElement.FontFamilyProperty;

    public override FontFamily? GetValue(ITextEditorHost host)
    {
        // If base.GetValue returns null, the null passes through unchanged.
        var fontFamily = base.GetValue(host);
        // A family named "$Default" is replaced by the font manager's actual default family, so
        // pickers show a real font.
        return fontFamily != null && fontFamily.Name == "$Default" ? FontManager.Current.DefaultFontFamily : fontFamily;
    }

    public override IEnumerable<FontFamily> GetAvailableValues() => s_font_families;
}

public sealed class FontSizeAction : PropertyAction<double>
{
    /// <summary>
    /// Point sizes in ascending order: every step from 8 to 12, then steps of 2 up to 28, then 36,
    /// 48 and 72.
    /// </summary>
    private static readonly IReadOnlyList<double> s_font_sizes =
    [
        8,
        9,
        10,
        11,
        12,
        14,
        16,
        18,
        20,
        22,
        24,
        26,
        28,
        36,
        48,
        72
    ];

    public override string Id => "Format.FontSize";

    public override string DisplayName => "Font Size";

    protected override StyledProperty<double> Property => RichTextElement.FontSizeProperty;

    public override IEnumerable<double> GetAvailableValues() => s_font_sizes;
}
