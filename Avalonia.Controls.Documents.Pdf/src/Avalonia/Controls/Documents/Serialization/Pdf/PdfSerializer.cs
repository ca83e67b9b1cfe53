using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using CynoNor.Licensing;

namespace Avalonia.Controls.Documents.Serialization.Pdf;

/// <summary>
/// Serializes a <see cref="DocumentSnapshot"/> into an ISO 32000-1 PDF byte stream.
/// </summary>
/// <remarks>
/// Why only serialisation:
///  - A PDF is a layout-free byte container; reading one back to a rich-text snapshot is a lossy
///    text-extraction exercise (xref parsing, font-encoding tables, broken positioning info...).
///    The round-trip is not attempted. The interface still requires a Deserialize method;
///    it raises NotSupportedException while CanRead is false.
/// </remarks>
public sealed class PdfSerializer : IDocumentSerializer
{
    private readonly PdfSerializerOptions _options;

    /// <summary>
    /// Runs once per process before the first use of the type; any exception here surfaces as
    /// TypeInitializationException, so the type stays unusable for the rest of the process.
    /// </summary>
    static PdfSerializer()
    {
        const string product = "Avalonia.Controls.Documents";
        var buildTime = DateTimeOffset.FromUnixTimeSeconds(1791417600L);

        var licenses = LicenseRecord.LoadAll(null);
        if (licenses.Count == 0)
            throw new LicenseException(Strings.MissingCynoNorLicenseKey);

        // Among licenses listing this product, the most recently issued one wins; a license
        // without an issue date sorts as the oldest.
        var license = licenses
            .OrderByDescending(l => l.IssuedAt ?? DateTimeOffset.MinValue)
            .FirstOrDefault(l => l.Entitlements.Any(e => e.Product == product));
        // Licenses exist but none covers this product, which is reported separately from having no
        // license at all.
        if (license is null)
            throw new LicenseException(Strings.FormatMissingCynoNorLicenseKeyForProduct(product));

        // Checks run on the license chosen above only; a failure in any of them aborts type
        // initialization.
        license.ValidateBuildTime(buildTime);
        license.ValidateProduct(product);
        license.Validate(true, false);
    }

    /// <summary>
    /// Initializes a new PDF serializer with optional configuration.
    /// </summary>
    public PdfSerializer(PdfSerializerOptions? options = null)
    {
        // A missing options object falls back to defaults, so _options is never null afterwards.
        _options = options ?? new PdfSerializerOptions();
    }

    /// <inheritdoc/>
    public string FormatName => "Pdf";

    /// <inheritdoc/>
    public string FileExtension => ".pdf";

    /// <inheritdoc/>
    public string MimeType => "application/pdf";

    /// <inheritdoc/>
    public bool CanRead => false;

    /// <inheritdoc/>
    public bool CanWrite => true;

    /// <summary>
    /// Runs <see cref="Deserialize"/> on the thread pool.
    /// </summary>
    public Task<DocumentSnapshot> DeserializeAsync(Stream stream, CancellationToken cancellationToken = default)
        => Task.Run(() => Deserialize(stream, cancellationToken), cancellationToken);

    /// <summary>
    /// Runs <see cref="Serialize"/> on the thread pool.
    /// </summary>
    public Task SerializeAsync(DocumentSnapshot snapshot, Stream stream, CancellationToken cancellationToken = default)
        => Task.Run(() => Serialize(snapshot, stream, cancellationToken), cancellationToken);

    /// <summary>
    /// Reading is not supported. Converting an arbitrary PDF back into a semantic rich-text
    /// snapshot is out of scope for the document-serializer pipeline — see the class header.
    /// </summary>
    public DocumentSnapshot Deserialize(Stream stream, CancellationToken cancellationToken = default)
        => throw new NotSupportedException(
            "PDF reading is not supported. PdfSerializer is write-only.");

    /// <inheritdoc/>
    public bool CanDeserialize(Stream stream) => false;

    /// <summary>
    /// Serializes <paramref name="snapshot"/> into a PDF 1.7 byte stream.
    /// </summary>
    public void Serialize(DocumentSnapshot snapshot, Stream stream, CancellationToken cancellationToken = default)
    {
        if (snapshot is null) throw new ArgumentNullException(nameof(snapshot));
        if (stream is null) throw new ArgumentNullException(nameof(stream));
        // Checked up front so an unwritable stream fails before any layout work begins.
        if (!stream.CanWrite) throw new ArgumentException("Stream must be writable.", nameof(stream));

        // A token cancelled before the call throws here without creating a writer.
        cancellationToken.ThrowIfCancellationRequested();

        // A new writer is built for each call, so one serializer instance shares no layout state
        // between calls.
        var layout = new PdfDocumentWriter(_options);
        layout.Write(snapshot, stream, cancellationToken);
    }
}
