/*
 * Converts document snapshots to and from indented XAML, over streams or strings. Reading hands an
 * XmlReader to FlowDocumentReader and rejects the result unless that parser saw a FlowDocument
 * element; writing hands an XmlWriter to DocumentXmlWriter. A static constructor runs a license
 * check once, before the type is first used, so a failed check leaves every member unusable. The
 * async methods run the synchronous ones on the thread pool, and CanDeserialize inspects a
 * seekable stream's first bytes and then puts its position back.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using CynoNor.Licensing;

namespace Avalonia.Controls.Documents.Serialization.Xaml
{
    /// <summary>
    /// Provides serialization and deserialization of document snapshots using
    /// the Avalonia XAML format (<c>.axaml</c>). Output is indented.
    /// </summary>
    public sealed class XamlSerializer : IDocumentSerializer
    {
        private readonly DocumentSerializerOptions _options;

        /// <summary>
        /// Runs once per type. If it throws, the first use of the type gets a
        /// TypeInitializationException, and the type stays unusable for the rest of the process.
        /// </summary>
        static XamlSerializer()
        {
            const string product = "Avalonia.Controls.Documents";
            var buildDate = DateTimeOffset.FromUnixTimeSeconds(1791417600L);

            // Finding no license at all fails here, before any filtering by product.
            var licenses = License.FindLicenses(null);
            if (licenses.Count == 0)
            {
                throw new LicenseException(Strings.NoLicenseFound);
            }

            // Licenses are sorted latest expiry first, with a missing expiry treated as MinValue
            // and so placed last. The first one that lists this product is taken, so among several
            // matches the one expiring latest is validated.
            var license = licenses
                .OrderByDescending(candidate => candidate.ExpiresAt ?? DateTimeOffset.MinValue)
                .FirstOrDefault(candidate => candidate.Products.Any(item => item.Name == product));
            if (license == null)
            {
                throw new LicenseException(Strings.FormatProductNotLicensed(product));
            }

            // The chosen license is checked against the fixed build timestamp above and the
            // product name, then goes through the general validation call.
            license.ValidateDate(buildDate);
            license.ValidateProduct(product);
            license.Validate(true, false);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XamlSerializer"/> class
        /// with default options.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public XamlSerializer() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XamlSerializer"/> class.
        /// </summary>
        /// <param name="options">
        /// Optional <see cref="DocumentSerializerOptions"/>.
        /// </param>
        public XamlSerializer(DocumentSerializerOptions options = null)
        {
            // Null options become a default instance, so the readers built later never receive
            // null options.
            _options = options ?? new DocumentSerializerOptions();
        }

        /// <inheritdoc/>
        public string FormatName => "Xaml";

        /// <inheritdoc/>
        public string FileExtension => ".axaml";

        /// <inheritdoc/>
        public string MimeType => "application/xaml+xml";

        /// <inheritdoc/>
        public bool CanRead => true;

        /// <inheritdoc/>
        public bool CanWrite => true;

        /// <summary>
        /// Shared by every stream write. UTF8Encoding(false) means no byte-order mark is written,
        /// and CloseOutput false leaves the caller's stream open when the writer is disposed.
        /// </summary>
        private static readonly XmlWriterSettings s_writerSettings = new()
        {
            Indent = true,
            IndentChars = "  ",
            Encoding = new UTF8Encoding(false),
            OmitXmlDeclaration = false,
            CloseOutput = false
        };

        /// <summary>
        /// Comments, processing instructions and insignificant whitespace never reach
        /// FlowDocumentReader. CloseInput false keeps the caller's stream open after the reader is
        /// disposed.
        /// </summary>
        private static readonly XmlReaderSettings s_readerSettings = new()
        {
            IgnoreComments = true,
            IgnoreProcessingInstructions = true,
            IgnoreWhitespace = true,
            CloseInput = false
        };

        /// <inheritdoc/>
        public DocumentSnapshot Deserialize(Stream stream, CancellationToken cancellationToken = default)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            if (!stream.CanRead) throw new ArgumentException("Stream must be readable.", nameof(stream));

            // This checks the token only once, before any reading; cancellation after that depends
            // on ReadDocument observing the token.
            cancellationToken.ThrowIfCancellationRequested();

            using var reader = XmlReader.Create(stream, s_readerSettings);
            var parser = new FlowDocumentReader(reader, _options);
            var snapshot = parser.ReadDocument(cancellationToken);

            // A snapshot returned by ReadDocument is discarded unless the parser recorded a
            // FlowDocument element.
            if (!parser.SawFlowDocument)
            {
                throw new SerializationException("Invalid XAML document: missing FlowDocument root element.");
            }

            return snapshot;
        }

        /// <summary>
        /// Deserializes a <see cref="DocumentSnapshot"/> from a XAML string.
        /// </summary>
        public DocumentSnapshot Deserialize(string xaml)
        {
            if (xaml == null) throw new ArgumentNullException(nameof(xaml));
            // Same root check as the stream overload, but it reads through a StringReader and
            // cannot be cancelled.
            using var input = new StringReader(xaml);
            using var reader = XmlReader.Create(input, s_readerSettings);
            var parser = new FlowDocumentReader(reader, _options);
            var snapshot = parser.ReadDocument(default);
            if (!parser.SawFlowDocument)
            {
                throw new SerializationException("Invalid XAML document: missing FlowDocument root element.");
            }

            return snapshot;
        }

        /// <inheritdoc/>
        public Task<DocumentSnapshot> DeserializeAsync(Stream stream, CancellationToken cancellationToken = default) =>
            Task.Run(() => Deserialize(stream, cancellationToken), cancellationToken);

        /// <inheritdoc/>
        public void Serialize(DocumentSnapshot snapshot, Stream stream, CancellationToken cancellationToken = default)
        {
            if (snapshot == null) throw new ArgumentNullException(nameof(snapshot));
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            if (!stream.CanWrite) throw new ArgumentException("Stream must be writable.", nameof(stream));

            cancellationToken.ThrowIfCancellationRequested();

            // Disposing the writer when the method ends flushes the buffered XML into the stream,
            // and the stream itself stays open.
            using var writer = XmlWriter.Create(stream, s_writerSettings);
            var serializer = new DocumentXmlWriter(writer, snapshot);
            serializer.WriteDocument(cancellationToken);
        }

        /// <summary>
        /// Serializes a <see cref="DocumentSnapshot"/> to a XAML string.
        /// </summary>
        public string Serialize(DocumentSnapshot snapshot)
        {
            if (snapshot == null) throw new ArgumentNullException(nameof(snapshot));

            var stringBuilder = new System.Text.StringBuilder();
            // A StringBuilder target holds .NET strings, so the declaration written names UTF-16
            // and no Encoding setting is needed.
            var writerSettings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "  ",
                OmitXmlDeclaration = false
            };
            // The writer must be disposed before ToString, or buffered output would be missing
            // from the builder.
            using (var writer = XmlWriter.Create(stringBuilder, writerSettings))
            {
                var serializer = new DocumentXmlWriter(writer, snapshot);
                serializer.WriteDocument(CancellationToken.None);
            }

            return stringBuilder.ToString();
        }

        /// <inheritdoc/>
        public Task SerializeAsync(DocumentSnapshot snapshot, Stream stream, CancellationToken cancellationToken = default) =>
            Task.Run(() => Serialize(snapshot, stream, cancellationToken), cancellationToken);

        /// <summary>
        /// Checks if the given stream can be deserialized by this serializer.
        /// XAML is XML-based, so it checks for XAML-specific patterns.
        /// </summary>
        public bool CanDeserialize(Stream stream)
        {
            // Streams that cannot seek are refused, because peeking would consume bytes that
            // cannot be put back.
            if (stream == null || !stream.CanRead || !stream.CanSeek)
                return false;

            var originalPosition = stream.Position;
            try
            {
                var checkBuffer = new byte[512];
                // A single Read may return fewer than 512 bytes even when more exist; only the
                // bytes this call returns are inspected.
                var bytesRead = stream.Read(checkBuffer, 0, checkBuffer.Length);
                if (bytesRead < 5)
                    return false;

                var content = Encoding.UTF8.GetString(checkBuffer, 0, bytesRead);
                // Because && binds tighter than ||, this is true when "<FlowDocument" appears, or
                // when "<?xml" appears and the full 512 bytes were read. For example, a 300-byte
                // input that starts with "<?xml" and has no FlowDocument tag returns false.
                return content.Contains("<FlowDocument") || content.Contains("<?xml") && bytesRead >= 512;
            }
            finally
            {
                // The finally block restores the position on every exit, including exceptions, so
                // a following Deserialize starts where the caller left the stream.
                stream.Position = originalPosition;
            }
        }
    }
}
