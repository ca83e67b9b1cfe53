namespace Avalonia.Controls.Documents.TextModel.Formatting;

#pragma warning disable CA1815 // struct identity semantics not needed
public readonly record struct SectionPageSetup
{
    public double? PageWidth { get; init; }
    public double? PageHeight { get; init; }
    public Thickness? PagePadding { get; init; }

    /// <summary>
    /// True only when no field is set, which is the state of Default and of new().
    /// </summary>
    public bool IsEmpty =>
        PageWidth == null && PageHeight == null && PagePadding == null;

    public static SectionPageSetup Default { get; } = new();
}
#pragma warning restore CA1815
