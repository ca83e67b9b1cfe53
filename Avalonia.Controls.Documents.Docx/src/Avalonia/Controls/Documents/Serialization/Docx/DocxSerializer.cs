using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using CynoNor.SourceGenerated;
using DocumentFormat.OpenXml.Packaging;

namespace Avalonia.Controls.Documents.Serialization.Docx;
/// <summary>
/// DOCX format serializer using DocumentFormat.OpenXml.
/// </summary>
public sealed class DocxSerializer : IDocumentSerializer
{
    
    /// <summary>
    /// Local file header signature of a ZIP archive; CanDeserialize only compares the first four
    /// bytes against it, so any ZIP passes, not just word-processing files.
    /// </summary>
    private static readonly byte[] ZipMagic = { 0x50, 0x4B, 0x03, 0x04 };
    private readonly DocumentSerializerOptions _options;
    /// <summary>
    /// Runs Validation.Initialize once per type, before the first instance or static member is
    /// used.
    /// </summary>
    static DocxSerializer()
    {
        Validation.Initialize();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DocxSerializer"/> class.
    /// </summary>
    public DocxSerializer(DocumentSerializerOptions? options = null)
    {
        // A null options argument gets a fresh default instance, so _options is never null.
        _options = options ?? new DocumentSerializerOptions();
    }
    /// <summary>
    /// Deserializes a DOCX document asynchronously.
    /// </summary>
    public Task<DocumentSnapshot> DeserializeAsync(Stream stream, CancellationToken cancellationToken = default)
    {
        // The cancellation token only stops the work before it is scheduled; once running,
        // Deserialize checks it itself.
        return Task.Run(() => Deserialize(stream, cancellationToken), cancellationToken);
    }
    /// <summary>
    /// Deserializes a DOCX document from a stream.
    /// </summary>
    public DocumentSnapshot Deserialize(Stream stream, CancellationToken cancellationToken = default)
    {
        if (stream == null)
            throw new ArgumentNullException(nameof(stream));
        if (!stream.CanRead)
            throw new ArgumentException("Stream must be readable.", nameof(stream));
        cancellationToken.ThrowIfCancellationRequested();
        try
        {
            // Opened read-only; the document is disposed before returning, so the converter must
            // finish all reading inside this block.
            using var wordDoc = WordprocessingDocument.Open(stream, isEditable: false);
            var deserializer = new DocxDocumentConverter(wordDoc, _options);
            return deserializer.ConvertDocument(cancellationToken);
        }
        catch (Exception ex) when (ex is not OperationCanceledException and not SerializationException)
        {
            throw new SerializationException("Failed to deserialize DOCX document.", ex);
        }
    }
    /// <summary>
    /// Serializes a document snapshot to DOCX asynchronously.
    /// </summary>
    public Task SerializeAsync(DocumentSnapshot snapshot, Stream stream, CancellationToken cancellationToken = default)
    {
        // As with DeserializeAsync, the token only covers scheduling; Serialize sees the same
        // token.
        return Task.Run(() => Serialize(snapshot, stream, cancellationToken), cancellationToken);
    }
    /// <summary>
    /// Serializes a document snapshot to DOCX format.
    /// </summary>
    public void Serialize(DocumentSnapshot snapshot, Stream stream, CancellationToken cancellationToken = default)
    {
        if (snapshot == null)
            throw new ArgumentNullException(nameof(snapshot));
        if (stream == null)
            throw new ArgumentNullException(nameof(stream));
        if (!stream.CanWrite)
            throw new ArgumentException("Stream must be writable.", nameof(stream));
        cancellationToken.ThrowIfCancellationRequested();
        try
        {
            // A new writer for each call, so no writer state is shared between calls.
            var serializer = new DocxWriter(_options);
            serializer.Serialize(snapshot, stream, cancellationToken);
        }
        catch (Exception ex) when (ex is not OperationCanceledException and not SerializationException)
        {
            throw new SerializationException("Failed to serialize DOCX document.", ex);
        }
    }
    /// <summary>
    /// Determines whether this serializer can deserialize the provided stream.
    /// </summary>
    public bool CanDeserialize(Stream stream)
    {
        if (stream == null || !stream.CanRead)
            return false;
        // -1 marks a stream that cannot seek; those streams lose the four bytes read here.
        var originalPosition = stream.CanSeek ? stream.Position : -1;
        try
        {
            var buffer = new byte[4];
            // A short read, including an empty stream, counts as not a match.
            if (stream.Read(buffer, 0, 4) < 4)
                return false;
            // Check for ZIP magic number (DOCX is a ZIP file)
            for (int i = 0; i < 4; i++)
            {
                if (buffer[i] != ZipMagic[i])
                    return false;
            }
            return true;
        }
        finally
        {
            // Restores the position even when returning early, so a caller can probe and then
            // deserialize from the same stream.
            if (originalPosition >= 0 && stream.CanSeek)
                stream.Position = originalPosition;
        }
    }
    /// <summary>
    /// Gets the format name.
    /// </summary>
    public string FormatName => "Docx";
    /// <summary>
    /// Gets the file extension.
    /// </summary>
    public string FileExtension => ".docx";
    /// <summary>
    /// Gets the MIME type.
    /// </summary>
    public string MimeType => "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
    /// <summary>
    /// Gets a value indicating whether this serializer supports reading.
    /// </summary>
    public bool CanRead => true;
    /// <summary>
    /// Gets a value indicating whether this serializer supports writing.
    /// </summary>
    public bool CanWrite => true;
}
