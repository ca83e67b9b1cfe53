namespace Avalonia.Controls.Documents.Serialization.Pdf;

/// <summary>
/// Configuration options for <see cref="PdfSerializer"/>.
/// </summary>
public sealed class PdfSerializerOptions
{
    /// <summary>
    /// Gets options for snapshot serialization.
    /// </summary>
    public DocumentSerializerOptions Document { get; init; } = new();

    /// <summary>
    /// Gets the page geometry used when the source snapshot does not declare one.
    /// </summary>
    public Size? PageSize { get; init; }

    /// <summary>
    /// Gets the page margins applied to the default page geometry.
    /// </summary>
    public Thickness? Margins { get; init; }

    /// <summary>
    /// Gets the font-embedding policy.
    /// </summary>
    public PdfFontEmbedding FontEmbedding { get; init; }

    /// <summary>
    /// Gets the author string shown in the document properties panel.
    /// </summary>
    public string? Author { get; init; }

    /// <summary>
    /// Gets the title shown in the document properties panel.
    /// </summary>
    public string? Title { get; init; }

    /// <summary>
    /// Gets the subject string for the document info dictionary.
    /// </summary>
    public string? Subject { get; init; }

    /// <summary>
    /// Gets the keywords string for the document info dictionary.
    /// </summary>
    public string? Keywords { get; init; }

    /// <summary>
    /// Gets the BCP-47 language tag (e.g. <c>"en-US"</c>, <c>"ru-RU"</c>) of the document.
    /// </summary>
    public string? Language { get; init; }

    /// <summary>
    /// Gets a value indicating whether the output should be reproducible.
    /// </summary>
    public bool Deterministic { get; init; }

    /// <summary>
    /// Gets a callback invoked for each non-fatal PDF serialization problem.
    /// </summary>
    public Action<PdfDiagnostic>? Diagnostics { get; init; }
}
