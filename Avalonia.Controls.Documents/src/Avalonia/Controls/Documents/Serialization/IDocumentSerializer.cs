using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Documents.Serialization.Snapshot;

namespace Avalonia.Controls.Documents.Serialization;

/// <summary>
/// A document serializer or deserializer — you can register these with Avalonia's serialization
/// system to convert instances of <see cref="TextModel.TextDocument" /> to and from some format that
/// can be saved or transmitted, such as Office OpenXML, Wordprocessing Markup Language, JSON, etc.
/// </summary>
/// <remarks>
/// TextDocument is a readonly data structure, while the serializer itself is writable, and can be
/// used any number of times from any number of threads without reinitializing it between uses
/// </remarks>
public interface IDocumentSerializer
{
    /// <summary>
    /// Gets a human-readable name for the serialization format, for example "Office OpenXML" or
    /// "Wordprocessing Markup Language".
    /// </summary>
    string FormatName { get; }

    /// <summary>
    /// Gets the typical file extension of a document in this format, with the '.' character and
    /// without any subextension — e.g. ".docx", ".txp"
    /// </summary>
    string FileExtension { get; }

    /// <summary>
    /// Returns the first-preferred IANA mime type name for this document format.
    /// </summary>
    string MimeType { get; }

    /// <summary>
    /// Attempts to detect whether a given stream is in this serializer's format.
    /// </summary>
    /// <param name="stream">
    /// A readable stream. Note that returning `true` doesn't guarantee the provided input will
    /// actually be able to be deserialized — e.g. it might just look similar, or contain subsections
    /// of the right format for another reason.
    /// </param>
    /// <returns>True if this serializer thinks it can deserialize this type of document.</returns>
    bool CanDeserialize(Stream stream);

    /// <summary>
    /// Deserialize the slice of the stream into a <see cref="DocumentSnapshot" />.
    /// </summary>
    /// <param name="stream">
    /// A readable stream of a seekable or unseekable type, from which to load document data. If this
    /// stream is seekable, a reference to it is useful for round-tripping documents, especially
    /// giant ones.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token for this operation; without respecting the token, a serializer might be
    /// doing unnecessary work on a huge document.
    /// </param>
    /// <returns>
    /// The result of deserializing the stream, wrapped in a task.
    /// </returns>
    /// <exception cref="SerializationException">
    /// Thrown if the implementation is unable to complete serialization for any reason — not just
    /// for issues with or unsupported specification features of the provided document, but for all
    /// reasons.
    /// </exception>
    Task<DocumentSnapshot> DeserializeAsync(
        Stream stream,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Serialize this document and write the results into the provided stream.
    /// </summary>
    /// <param name="snapshot">
    /// A <see cref="DocumentSnapshot" /> instance to serialize.
    /// </param>
    /// <param name="stream">
    /// A writable stream, either seekable or unseekable, in which the document should be placed.
    /// </param>
    /// <param name="cancellationToken">
    /// A cancellation token for this operation; without respecting the token, a serializer might be
    /// doing unnecessary work on a huge document.
    /// </param>
    /// <returns>
    /// A task that will complete once the operation has finished.
    /// </returns>
    Task SerializeAsync(
        DocumentSnapshot snapshot,
        Stream stream,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Both directions are reported as supported unless an implementation overrides these. Callers
    /// should check them before calling the matching method on a one-way serializer.
    /// </summary>
    bool CanRead => true;
    bool CanWrite => true;

    /// <summary>
    /// Blocks the calling thread until DeserializeAsync completes. GetAwaiter().GetResult()
    /// rethrows the original exception rather than an AggregateException. Calling this on a thread
    /// with a synchronization context can deadlock if the implementation awaits back onto that
    /// context.
    /// </summary>
    DocumentSnapshot Deserialize(Stream stream, CancellationToken cancellationToken = default) =>
        DeserializeAsync(stream, cancellationToken).GetAwaiter().GetResult();

    /// <summary>
    /// Same blocking pattern as Deserialize, with the same exception and deadlock behaviour. The
    /// token is passed straight through to SerializeAsync.
    /// </summary>
    void Serialize(
        DocumentSnapshot snapshot,
        Stream stream,
        CancellationToken cancellationToken = default) =>
        SerializeAsync(snapshot, stream, cancellationToken).GetAwaiter().GetResult();
}
