/*
 * Page size and padding for one section, each nullable so that an unset value stays distinct from
 * zero.
 */
namespace Avalonia.Controls.Documents.TextModel.Formatting;

#pragma warning disable CA1815 // struct identity semantics not needed
public record struct SectionPageSetup
{
    public double? PageWidth { get; set; }
    public double? PageHeight { get; set; }
    public Thickness? PagePadding { get; set; }

    /// <summary>
    /// True only when none of the three values is set, as in Default.
    /// </summary>
    public bool IsEmpty =>
        PageWidth == null && PageHeight == null && PagePadding == null;

    public static SectionPageSetup Default { get; } = new();
}
#pragma warning restore CA1815
