using Avalonia.Controls;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Markdig;

namespace Avalonia.Controls.Documents.Serialization.Markdown;

/// <summary>
/// Converts between Markdown text and DocumentSnapshot. Reading parses the text with Markdig, using
/// a pipeline built once per instance. A DocumentSnapshotRenderer then walks the syntax tree and
/// builds the snapshot. Writing hands the snapshot and the options to a MarkdownWriter over a
/// TextWriter. The async members run the synchronous ones on the thread pool. The static
/// constructor checks licensing before the type can be used; if it throws, the runtime reports a
/// TypeInitializationException on this and every later use of the type.
/// </summary>
public sealed class MarkdownSerializer : IDocumentSerializer
{
    private readonly MarkdownPipeline _pipelineParse;
    private readonly MarkdownSerializerOptions _markdownSerializerOptions;

    public Task<DocumentSnapshot> DeserializeAsync(Stream stream, CancellationToken cancellationToken = default)
    {
        // If the token is already cancelled, the task ends cancelled without reading. Otherwise
        // the stream is read on a pool thread, so the caller should not touch it until the task
        // completes.
        return Task.Run(() => Deserialize(stream, cancellationToken), cancellationToken);
    }

    public Task SerializeAsync(DocumentSnapshot snapshot, Stream stream, CancellationToken cancellationToken = default)
    {
        return Task.Run(() => Serialize(snapshot, stream, cancellationToken), cancellationToken);
    }

    /// <summary>
    /// Same as the main constructor with default options and no highlighter.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public MarkdownSerializer()
        : this(null, null)
    {
    }

    public MarkdownSerializer(MarkdownSerializerOptions? options = null, CodeHighlighter? codeHighlighter = null)
    {
        _markdownSerializerOptions = options ?? MarkdownSerializerOptions.Default;
        // The same pipeline instance is used both to parse and to set up the renderer in
        // DeserializeCore.
        _pipelineParse = new MarkdownPipelineBuilder()
            .UseSupportedExtensions()
            .Build();
        CodeHighlighter = codeHighlighter;
    }

    public CodeHighlighter? CodeHighlighter { get; set; }

    public MarkdownSerializerOptions Options => _markdownSerializerOptions;

    #region IDocumentSerializer

    public string FormatName => "Markdown";

    public string FileExtension => ".md";

    public string MimeType => "text/markdown";

    public bool CanRead => true;

    public bool CanWrite => true;

    /// <summary>
    /// Chooses the latest-expiring license that matches the product filter, then runs expiry,
    /// product and general validation in that order; any failure stops the type from initializing.
    /// </summary>
    static MarkdownSerializer()
    {
        var expiry = DateTimeOffset.FromUnixTimeSeconds(1791417600L);
        var filter = new LicenseRecord.LicenseFilter();
        filter.product = "Avalonia.Controls.Markdown";
        var licenses = LicenseRecord.LoadLicenses(null);
        // Throws if no licenses are loaded at all; a separate exception covers licenses that exist
        // but none match the product.
        if (licenses.Count == 0)
            throw new LicenseException(CynoNor.Licensing.Strings.s);

        var license = licenses
            .OrderByDescending(LicenseRecord.LicenseCache.ExpiryKeySource.GetExpiry)
            .FirstOrDefault(filter.Matches);
        if (license == null)
            throw new LicenseException(CynoNor.Licensing.Strings.h(filter.product));

        license.ValidateExpiry(expiry);
        license.ValidateProduct(filter.product);
        license.Validate(true, false);
    }

    public DocumentSnapshot Deserialize(Stream stream, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(stream);
        if (!stream.CanRead)
            throw new ArgumentException("Stream must be readable.", nameof(stream));

        // Byte order mark detection lets files encoded with a BOM decode correctly. leaveOpen
        // keeps the stream open, so disposing it stays the caller's job. The whole stream is read
        // into memory before the token is checked.
        using var reader = new StreamReader(stream, encoding: null, detectEncodingFromByteOrderMarks: true, bufferSize: -1, leaveOpen: true);
        return DeserializeCore(reader.ReadToEnd(), cancellationToken);
    }

    public DocumentSnapshot Deserialize(string markdown)
    {
        ArgumentNullException.ThrowIfNull(markdown);
        return DeserializeCore(markdown, CancellationToken.None);
    }

    public void Serialize(DocumentSnapshot snapshot, Stream stream, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(snapshot);
        ArgumentNullException.ThrowIfNull(stream);
        if (!stream.CanWrite)
            throw new ArgumentException("Stream must be writable.", nameof(stream));

        // Cancellation is checked once before writing starts; after that only the writer sees the
        // token.
        cancellationToken.ThrowIfCancellationRequested();

        // Writes UTF-8 without a byte order mark and leaves the caller's stream open.
        using var writer = new StreamWriter(stream, new System.Text.UTF8Encoding(encoderShouldEmitUTF8Identifier: false), leaveOpen: true);
        var collector = new MarkdownWriter(writer, _markdownSerializerOptions);
        collector.WriteDocument(snapshot, cancellationToken);
        writer.Flush();
    }

    public string Serialize(DocumentSnapshot snapshot)
    {
        ArgumentNullException.ThrowIfNull(snapshot);
        using var writer = new StringWriter();
        var collector = new MarkdownWriter(writer, _markdownSerializerOptions);
        collector.WriteDocument(snapshot, CancellationToken.None);
        return writer.ToString();
    }

    /// <summary>
    /// Only checks that the stream is non-null and readable; its content is not inspected.
    /// </summary>
    public bool CanDeserialize(Stream stream) => stream != null && stream.CanRead;

    #endregion

    private DocumentSnapshot DeserializeCore(string text, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var document = Markdig.Markdown.Parse(text, _pipelineParse);
        var paser = new DocumentSnapshotRenderer(cancellationToken);
        // Setup lets the pipeline's extensions register their renderers on this new renderer
        // before Render walks the document; Build then returns the collected snapshot.
        _pipelineParse.Setup(paser);
        paser.Render(document);
        return paser.Build();
    }
}
