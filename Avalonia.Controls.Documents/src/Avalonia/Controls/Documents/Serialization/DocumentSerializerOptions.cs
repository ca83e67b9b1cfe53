using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.Serialization;

/// <summary>
/// Configuration for document serialization. For now this is an extensible options container — add
/// properties as new formats require them.
/// </summary>
public sealed class DocumentSerializerOptions
{
    /// <summary>
    /// Controls whether the exported document must be self-contained (<see
    /// cref="DocumentExportMode.Portable"/>) or can reference external resources such as fonts and
    /// stylesheets (<see cref="DocumentExportMode.Linked"/>).
    /// </summary>
    public DocumentExportMode ExportMode { get; init; }

    /// <summary>
    /// Optional size, in bytes, of the biggest image to embed.
    /// </summary>
    public long? MaxImageBytes { get; init; }

    /// <summary>
    /// Controls whether inline images may be transcoded into a format supported by the serializer
    /// (<see cref="ImageEncodingPolicy.PreserveOrTranscode"/>) when their original encoding cannot be
    /// written as it is.
    /// </summary>
    public ImageEncodingPolicy ImageEncodingPolicy { get; init; }

    /// <summary>
    /// True for any mode other than the enum's zero value, which is also what an unset ExportMode
    /// holds.
    /// </summary>
    internal bool UsesNonZeroExportMode => ExportMode != default;
    /// <summary>
    /// Compares against Portable explicitly, so it does not depend on which member has the zero
    /// value.
    /// </summary>
    internal bool IsNotPortableExport => ExportMode != DocumentExportMode.Portable;

    // The names the writers read these by: any mode but the strict round trip writes canonical
    // output, only the strict round trip keeps formatting the format cannot map, and only a
    // portable export turns padding into something else.
    internal bool IsCanonical => UsesNonZeroExportMode;
    internal bool PreserveUnmappedFormatting => !UsesNonZeroExportMode;
    internal bool PreservePadding => IsNotPortableExport;

    /// <summary>
    /// When true, the DOCX reader reads the empty paragraph that carries the final section's
    /// properties as an ordinary paragraph; when false (the default) that paragraph only marks the
    /// section.
    /// </summary>
    public bool IncludeFinalSectionMarkContent { get; set; }
}
