namespace Avalonia.Controls.Documents.Serialization.Html;

using System;
using System.Linq;
using global::Avalonia.Controls.Documents.Serialization.Snapshot;

/// <summary>
/// HTML serializer for Avalonia rich text content.
/// <para>
/// Deserialization produces a <see cref="DocumentSnapshot"/> from HTML markup.
/// </para>
/// <para>
/// <b>Serialization is not supported for HTML.</b> Use RTF or DOCX for export.
/// </para>
/// <para>
/// Extension points:
/// <list type="bullet">
///   <item><see cref="IHtmlTagHandler"/> — custom tag handlers</item>
///   <item><see cref="HtmlSerializerOptions.TagHandlers"/> — register handlers via options</item>
///   <item><see cref="HtmlSerializerOptions.PreserveUnknownTagContent"/> — whether unhandled
///         tags preserve their inner text</item>
/// </list>
/// </para>
/// </summary>
public sealed class HtmlSerializer : IDocumentSerializer
{
    private readonly HtmlSerializerOptions _options;

    /// <summary>
    /// Runs once per process before first use of the type. If it throws, every later use of
    /// HtmlSerializer throws TypeInitializationException.
    /// </summary>
    static HtmlSerializer()
    {
        const string product = "Avalonia.Controls.Documents";
        var buildDate = DateTimeOffset.FromUnixTimeSeconds(1791417600L);

        var licenses = global::License.LoadAll(null);
        if (licenses.Count == 0)
            throw new global::LicenseException(global::CynoNor.Licensing.Strings.NoLicenseFound);

        // Latest expiry first, with a missing expiry sorted last; the first licence that lists
        // this product wins.
        var license = licenses
            .OrderByDescending(l => l.ExpiresAt ?? DateTimeOffset.MinValue)
            .FirstOrDefault(l => l.Products.Any(p => p.Name == product));
        if (license == null)
            throw new global::LicenseException(global::CynoNor.Licensing.Strings.MissingProductLicense(product));

        // Checked against a fixed build timestamp, not the current clock.
        license.ValidateDate(buildDate);
        license.ValidateProduct(product);
        license.Validate(true, false);
    }

    /// <summary>
    /// Initializes a new instance of <see cref="HtmlSerializer"/>.
    /// </summary>
    /// <param name="options">Serializer configuration. Use <see langword="null"/> for <see cref="HtmlSerializerOptions.Default"/>.</param>
    public HtmlSerializer(HtmlSerializerOptions? options = null)
    {
        // Null falls back to the shared default instance, whose properties are init-only.
        _options = options ?? HtmlSerializerOptions.Default;
    }

    // ─── IDocumentSerializer ───

    /// <inheritdoc/>
    public string FormatName => "Html";

    /// <inheritdoc/>
    public string FileExtension => ".html";

    /// <inheritdoc/>
    public string MimeType => "text/html";

    /// <inheritdoc/>
    public bool CanRead => true;

    /// <inheritdoc/>
    public bool CanWrite => false;

    /// <inheritdoc/>
    public DocumentSnapshot Deserialize(
        System.IO.Stream stream,
        System.Threading.CancellationToken cancellationToken = default)
    {
        if (stream == null)
            throw new ArgumentNullException(nameof(stream));
        if (!stream.CanRead)
            throw new ArgumentException("Stream must be readable.", nameof(stream));

        cancellationToken.ThrowIfCancellationRequested();

        // leaveOpen keeps the caller's stream usable after the tokenizer is disposed.
        using var tokenizer = new HtmlTokenizer(stream, leaveOpen: true);
        var state = new HtmlToDocumentConverter(tokenizer, _options);
        return state.ReadDocument(cancellationToken);
    }

    /// <summary>
    /// Deserializes an HTML string into a <see cref="DocumentSnapshot"/>.
    /// </summary>
    /// <param name="html">The HTML string to parse.</param>
    /// <returns>The resulting snapshot.</returns>
    public DocumentSnapshot Deserialize(string html)
    {
        if (html == null)
            throw new ArgumentNullException(nameof(html));

        using var tokenizer = new HtmlTokenizer(html);
        var state = new HtmlToDocumentConverter(tokenizer, _options);
        return state.ReadDocument(System.Threading.CancellationToken.None);
    }

    /// <inheritdoc/>
    public System.Threading.Tasks.Task<DocumentSnapshot> DeserializeAsync(
        System.IO.Stream stream,
        System.Threading.CancellationToken cancellationToken = default)
    {
        // If the token is already cancelled, the task completes as cancelled without parsing.
        return System.Threading.Tasks.Task.Run(
            () => Deserialize(stream, cancellationToken), cancellationToken);
    }

    /// <inheritdoc/>
    public void Serialize(
        DocumentSnapshot snapshot,
        System.IO.Stream stream,
        System.Threading.CancellationToken cancellationToken = default)
    {
        // CanWrite is false, so callers should not reach this.
        throw new System.NotSupportedException(
            "HTML serialization is not supported. Use RTF or DOCX for export.");
    }

    /// <inheritdoc/>
    public System.Threading.Tasks.Task SerializeAsync(
        DocumentSnapshot snapshot,
        System.IO.Stream stream,
        System.Threading.CancellationToken cancellationToken = default)
    {
        return System.Threading.Tasks.Task.Run(
            () => Serialize(snapshot, stream, cancellationToken), cancellationToken);
    }

    /// <inheritdoc/>
    public bool CanDeserialize(System.IO.Stream? stream)
    {
        // Seeking is required because the probe rewinds the stream afterwards.
        if (stream == null || !stream.CanRead || !stream.CanSeek)
            return false;

        var startPosition = stream.Position;
        try
        {
            // Only the first 256 bytes are probed, so input with more leading whitespace than that
            // returns false.
            var buffer = new byte[256];
            var bytesRead = stream.Read(buffer, 0, buffer.Length);
            if (bytesRead == 0) return false;

            // Look for HTML indicators
            var start = 0;

            // Skip UTF-8 BOM (EF BB BF)
            if (bytesRead >= 3
                && buffer[0] == 0xEF && buffer[1] == 0xBB && buffer[2] == 0xBF)
            {
                start = 3;
            }

            // Skip leading spaces, tabs, carriage returns and line feeds
            while (start < bytesRead && (buffer[start] == 32 || buffer[start] == 9
                || buffer[start] == 10 || buffer[start] == 13))
            {
                start++;
            }

            // Empty or whitespace-only prefix is not treated as HTML.
            if (start >= bytesRead)
                return false;

            return buffer[start] == (byte)'<';
        }
        finally
        {
            // Restores the position even if Read throws, so Deserialize starts from the original
            // position.
            stream.Position = startPosition;
        }
    }
}
