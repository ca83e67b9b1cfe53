/*
 * Reads and writes RTF documents as document snapshots, using one options object shared by every
 * call on the instance. The static constructor runs once, before the type is first used: it picks
 * a license entry and checks and activates it, so any failure there makes the whole type unusable.
 * Deserializing wraps the stream or string in an `RtfTokenizer`, hands the tokens to an
 * `RtfDocumentReader`, and rejects input the reader did not finish. Serializing hands the snapshot
 * to an `RtfWriter`. The async methods run the sync ones on the thread pool. `CanDeserialize` only
 * checks the opening bytes and puts the stream position back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Documents.Serialization.Snapshot;

namespace Avalonia.Controls.Documents.Serialization.Rtf;

/// <summary>
/// RTF document serializer. Reads and writes <see cref="DocumentSnapshot"/> instances
/// as RTF, using the configured <see cref="DocumentSerializerOptions"/>.
/// </summary>
public sealed class RtfSerializer : IDocumentSerializer
{
    /// <summary>
    /// Never null once the constructor has run. It is passed unchanged to every reader and writer
    /// this instance creates.
    /// </summary>
    private readonly DocumentSerializerOptions _options;

    /// <summary>
    /// If this throws, the runtime reports a `TypeInitializationException` on this and every later
    /// use of `RtfSerializer` in the process.
    /// </summary>
    static RtfSerializer()
    {
        const string product = "Avalonia.Controls.Documents";
        var buildDate = DateTimeOffset.FromUnixTimeSeconds(1791417600L);

        IReadOnlyCollection<LicenseInfo> licenses = LicenseInfo.LoadAll(null);
        if (licenses.Count == 0)
            throw new LicenseException(CynoNor.Licensing.Strings.NoLicenseFound);

        // Entries are ordered by latest expiration first, and an entry with no expiration sorts
        // last as `MinValue`. The first entry listing the product name exactly wins. If none
        // matches, `license` is null.
        LicenseInfo? license = licenses
            .OrderByDescending(l => l.ExpirationDate ?? DateTimeOffset.MinValue)
            .FirstOrDefault(l => l.Products.Any(p => p.Name == product));
        if (license == null)
            throw new LicenseException(CynoNor.Licensing.Strings.NoMatchingLicense(product));

        // The selected entry goes through the build-date check, then the product check, then
        // activation, in that order.
        license.CheckBuildDate(buildDate);
        license.CheckProduct(product);
        license.Activate(true, false);
    }

    /// <param name="options">
    /// Serializer options. <c>null</c> uses a new default <see cref="DocumentSerializerOptions"/>.
    /// </param>
    public RtfSerializer(DocumentSerializerOptions? options = null)
    {
        _options = options ?? new DocumentSerializerOptions();
    }

    /// <inheritdoc />
    public string FormatName => "Rtf";
    /// <inheritdoc />
    public string FileExtension => ".rtf";
    /// <inheritdoc />
    public string MimeType => "application/rtf";
    /// <inheritdoc />
    public bool CanRead => true;
    /// <inheritdoc />
    public bool CanWrite => true;

    /// <inheritdoc />
    public DocumentSnapshot Deserialize(Stream stream, CancellationToken cancellationToken = default)
    {
        if (stream is null)
            throw new ArgumentNullException(nameof(stream));
        if (!stream.CanRead)
            throw new ArgumentException("Stream must be readable.", nameof(stream));

        cancellationToken.ThrowIfCancellationRequested();

        // `leaveOpen: true` lets the `using` dispose the tokenizer without closing the caller's
        // stream. No encoding is passed, so the bytes are decoded as ASCII.
        using var reader = new RtfTokenizer(stream, leaveOpen: true);
        var deserializer = new RtfDocumentReader(reader, null, _options);
        var snapshot = deserializer.Deserialize(cancellationToken);
        // Even when the reader returned a snapshot, an unfinished reader turns the call into a
        // `SerializationException`.
        if (!deserializer.IsFinished)
            throw new SerializationException("Invalid RTF document: missing \\rtf header.");
        return snapshot;
    }

    /// <inheritdoc />
    public DocumentSnapshot Deserialize(string rtf)
    {
        if (rtf is null)
            throw new ArgumentNullException(nameof(rtf));

        // The string overload cannot be cancelled; it passes a default token.
        using var reader = new RtfTokenizer(rtf);
        var deserializer = new RtfDocumentReader(reader, null, _options);
        var snapshot = deserializer.Deserialize(default(CancellationToken));
        if (!deserializer.IsFinished)
            throw new SerializationException("Invalid RTF document: missing \\rtf header.");
        return snapshot;
    }

    /// <inheritdoc />
    public void Serialize(DocumentSnapshot snapshot, Stream stream, CancellationToken cancellationToken = default)
    {
        if (snapshot is null)
            throw new ArgumentNullException(nameof(snapshot));
        if (stream is null)
            throw new ArgumentNullException(nameof(stream));
        if (!stream.CanWrite)
            throw new ArgumentException("Stream must be writable.", nameof(stream));

        cancellationToken.ThrowIfCancellationRequested();

        var writer = new RtfWriter(stream, true, null, _options);
        writer.WriteDocument(snapshot, cancellationToken);
    }

    /// <inheritdoc />
    public string Serialize(DocumentSnapshot snapshot)
    {
        if (snapshot is null)
            throw new ArgumentNullException(nameof(snapshot));

        using var ms = new MemoryStream();
        var writer = new RtfWriter(ms, true, null, _options);
        writer.WriteDocument(snapshot, CancellationToken.None);
        // `GetBuffer` returns the whole backing array, which can be longer than the data written.
        // Bounding the read by `Length` keeps the unused tail out, and no copy of the array is
        // made. The bytes are decoded as ASCII.
        return System.Text.Encoding.ASCII.GetString(ms.GetBuffer(), 0, (int)ms.Length);
    }

    /// <inheritdoc />
    public Task<DocumentSnapshot> DeserializeAsync(Stream stream, CancellationToken cancellationToken = default)
    {
        // If the token is already cancelled, the task ends as canceled without running. Otherwise
        // the synchronous method runs on a pool thread and checks the token itself.
        return Task.Run(() => Deserialize(stream, cancellationToken), cancellationToken);
    }

    /// <inheritdoc />
    public Task SerializeAsync(DocumentSnapshot snapshot, Stream stream, CancellationToken cancellationToken = default)
    {
        return Task.Run(() => Serialize(snapshot, stream, cancellationToken), cancellationToken);
    }

    /// <inheritdoc />
    public bool CanDeserialize(Stream stream)
    {
        // The stream must be seekable because the read position is restored afterwards. A null,
        // unreadable or unseekable stream simply reports false.
        if (stream is null || !stream.CanRead || !stream.CanSeek)
            return false;

        var originalPosition = stream.Position;
        try
        {
            byte[] buffer = new byte[5];
            // A single `Read` may return fewer than five bytes even when more exist. Any short
            // read reports false.
            int read = stream.Read(buffer, 0, 5);
            if (read < 5)
                return false;
            // Only the exact, case-sensitive opening `{\rtf` is accepted. Leading whitespace or a
            // byte-order mark gives false.
            return buffer[0] == (byte)'{' && buffer[1] == (byte)'\\' &&
                   buffer[2] == (byte)'r' && buffer[3] == (byte)'t' && buffer[4] == (byte)'f';
        }
        finally
        {
            // The `finally` restores the position even if `Read` throws, so the check leaves the
            // stream where it was.
            stream.Position = originalPosition;
        }
    }
}
