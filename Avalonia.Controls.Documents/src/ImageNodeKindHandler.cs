/*
 * Converts images between live RichImage elements and snapshot nodes. The inherited
 * CaptureSnapshot merges formatting and then calls CreateInlineSnapshot here, which reads image
 * data from the live element first, then from an earlier ImageSnapshotNode, and otherwise builds a
 * plain inline node. ApplyFormatting runs the inherited text and inline formatting first and then
 * rebuilds size, alt text and the image source on the element.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Imaging;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using Avalonia.Media;

internal class ImageNodeKindHandler : InlineNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind) => new RichImage();

    protected override SnapshotNode CreateInlineSnapshot(
        TextDocumentNodeKind kind,
        int startOffset,
        int length,
        InlineFormatting inlineFormatting,
        SnapshotNodeChildren children,
        TextElementFormatting textElementFormatting,
        RichTextElement? element,
        SnapshotNode? deferredSnapshot)
    {
        if (element is RichImage richImage)
        {
            var source = richImage.Source;
            // A null Source gives empty encoded bytes here, and the null-conditional calls below
            // then pass null for its MIME type and URI.
            var encodedBytes = source?.EncodedBytes ?? default;
            var pixels = default(PixelHolder);
            // Pixels are read only when the source has no encoded bytes and no URI, so a snapshot
            // carries raw pixels just for sources that have neither; the property pattern also
            // ensures source is not null.
            if (encodedBytes.IsEmpty && source is { SourceUri: null })
            {
                source.TryGetPixels(out pixels);
            }
            return new ImageSnapshotNode(kind, startOffset, length, children, encodedBytes,
                ResolveMimeType(source?.MimeType, encodedBytes.Span), richImage.Width, richImage.Height, textElementFormatting,
                richImage.AltText, source?.SourceUri, pixels);
        }

        // With no live element, the earlier node's image fields are copied as they are, while
        // textElementFormatting has already been taken from that same node by the base method.
        if (deferredSnapshot is ImageSnapshotNode imageSnapshotNode)
        {
            return new ImageSnapshotNode(kind, startOffset, length, children, imageSnapshotNode.ImageData,
                imageSnapshotNode.ImageMimeType, imageSnapshotNode.Width, imageSnapshotNode.Height, textElementFormatting,
                imageSnapshotNode.AltText, imageSnapshotNode.SourceUri, imageSnapshotNode.Pixels);
        }

        // When neither an image element nor an image snapshot is available, a plain inline node is
        // returned, so ApplyFormatting later leaves the element's image properties untouched.
        return new InlineSnapshotNode(kind, startOffset, length, inlineFormatting, children, textElementFormatting);
    }

    public override void ApplyFormatting(RichTextElement element, SnapshotNode snapshotNode)
    {
        base.ApplyFormatting(element, snapshotNode);
        if (element is RichImage richImage && snapshotNode is ImageSnapshotNode imageSnapshotNode)
        {
            richImage.Width = imageSnapshotNode.Width;
            richImage.Height = imageSnapshotNode.Height;
            richImage.AltText = imageSnapshotNode.AltText;
            // Precedence is URI, then encoded bytes, then pixels, and null when all are absent; a
            // URI wins even when bytes are also stored, and it is wrapped with a loader that
            // yields no image.
            richImage.Source = imageSnapshotNode.SourceUri is { } sourceUri
                ? new DeferredImageSource(s_noopLoader, sourceUri, imageSnapshotNode.ImageMimeType)
                : !imageSnapshotNode.ImageData.IsEmpty
                    ? new EmbeddedImageSource(imageSnapshotNode.ImageData, imageSnapshotNode.ImageMimeType)
                    : !imageSnapshotNode.Pixels.IsEmpty ? new PixelImageSource(imageSnapshotNode.Pixels) : null;
        }
    }

    /// <summary>
    /// Returns an already completed task whose result is null.
    /// </summary>
    private static readonly Func<Task<IImage?>> s_noopLoader = () => Task.FromResult<IImage?>(null);

    /// <summary>
    /// Shared handler; the class keeps no per-instance state.
    /// </summary>
    internal static readonly ImageNodeKindHandler Instance = new ImageNodeKindHandler();

    /// <summary>
    /// Resolves the effective MIME type for an embedded image. The recorded value wins when
    /// present; otherwise it is derived from the encoded bytes, falling back to a generic
    /// binary type.
    /// </summary>
    private static string ResolveMimeType(string? recordedMimeType, ReadOnlySpan<byte> encodedBytes)
    {
        if (!string.IsNullOrEmpty(recordedMimeType))
        {
            return recordedMimeType;
        }
        return ImageFormatDetector.GetMimeType(encodedBytes) ?? FallbackMimeType;
    }

    private const string FallbackMimeType = "application/octet-stream";
}
