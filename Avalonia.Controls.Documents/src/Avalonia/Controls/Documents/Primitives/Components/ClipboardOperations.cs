using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Input;
using Avalonia.Input.Platform;
using PlainText = Avalonia.Controls.Documents.Serialization.PlainText;

namespace Avalonia.Controls.Documents.Primitives.Components
{
    /// <summary>
    /// Provides helper methods for clipboard copy and cut operations in rich text controls.
    /// </summary>
    /// <remarks>
    /// These helpers wire the internal document serializer pipeline with the system clipboard.
    /// Copy operations place text and rich data onto the clipboard, while cut operations perform
    /// the same write step before deleting the source content.
    /// </remarks>
    public static class ClipboardOperations
    {
        /// <summary>
        /// Copies the specified selection to the system clipboard.
        /// </summary>
        /// <remarks>
        /// The plain text representation is always written to the clipboard.
        /// When <paramref name="richSerializers"/> contains Avalonia document serializers, the
        /// equivalent rich clipboard formats are written as well.
        /// </remarks>
        public static Task CopyAsync(
            TextSelection selection,
            Visual visual,
            IReadOnlyList<IDocumentSerializer>? richSerializers = null,
            CancellationToken cancellationToken = default)
        {
            return CopyOrCutAsync(selection, visual, richSerializers, false, cancellationToken);
        }

        /// <inheritdoc/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Task CopyAsync(
            TextSelection selection,
            Visual visual,
            IReadOnlyList<IDocumentSerializer>? richSerializers)
        {
            return CopyAsync(selection, visual, richSerializers, CancellationToken.None);
        }

        /// <summary>
        /// Copies the specified selection to the system clipboard and deletes the selection afterwards.
        /// </summary>
        /// <remarks>
        /// The plain text representation is always written to the clipboard.
        /// When <paramref name="richSerializers"/> contains Avalonia document serializers, the
        /// equivalent rich clipboard formats are written as well.
        /// The selection is deleted only after the clipboard write completes successfully.
        /// </remarks>
        public static Task CutAsync(
            TextSelection selection,
            Visual visual,
            IReadOnlyList<IDocumentSerializer>? richSerializers = null,
            CancellationToken cancellationToken = default)
        {
            return CopyOrCutAsync(selection, visual, richSerializers, true, cancellationToken);
        }

        /// <inheritdoc/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Task CutAsync(
            TextSelection selection,
            Visual visual,
            IReadOnlyList<IDocumentSerializer>? richSerializers)
        {
            return CutAsync(selection, visual, richSerializers, CancellationToken.None);
        }

        /// <summary>
        /// Attempts to read content from <paramref name="clipboard"/> and convert it into a
        /// <see cref="DocumentSnapshot"/>.
        /// </summary>
        /// <remarks>
        /// This method first checks for an in-process snapshot format published by Avalonia. When present,
        /// the original document snapshot, including rich runs and compatible complex blocks such as lists,
        /// tables, quotes, inlines, and images, is returned without going through OS text or HTML clipboard
        /// formats. This is used by the default <c>Ctrl+C</c> / <c>Ctrl+V</c> behavior inside Avalonia
        /// document controls so that formatting survives copy/paste at the maximum compatible fidelity.
        ///
        /// If an in-process snapshot is not available, clipboard data is enumerated with a preference order based on
        /// <paramref name="richSerializers"/>. The first supported format found is deserialized and returned.
        /// The supported formats currently include:
        /// all formats exposed by registered serializers, plain text such as <see cref="DataFormat.Text"/>
        /// / <see cref="DataFormat.UnicodeText"/>, Avalonia document bundle format, and, on Windows,
        /// registered HTML and Windows RTF clipboard formats such as <see cref="DataFormat.Html"/>,
        /// <c>HTML Format</c>, <c>Rich Text Format</c>, and <c>RTF as Text</c>.
        ///
        /// HTML and RTF are compatibility transports. They do not preserve the same structural fidelity as
        /// the in-process snapshot path, so complex block structures can be lost and preview precision is
        /// not guaranteed.
        ///
        /// In other words, rich paste may restore all registered serializer formats plus HTML/RTF, but any
        /// item missing from the clipboard falls back to plain text rather than reproducing the source
        /// document exactly.
        /// </remarks>
        public static async Task<DocumentSnapshot?> TryGetSnapshotAsync(
            IClipboard clipboard,
            IReadOnlyList<IDocumentSerializer>? richSerializers = null,
            CancellationToken cancellationToken = default)
        {
            if (clipboard is null)
                throw new ArgumentNullException(nameof(clipboard));

            // The in-process snapshot is checked before any OS format, so a copy made inside this
            // app pastes back with full structure even when rich serializers are also on the
            // clipboard.
            var inProcess = await TryGetInProcessSnapshotAsync(clipboard, cancellationToken).ConfigureAwait(false);
            if (inProcess is not null)
                return inProcess;
            // Checked only after the in-process lookup, so a snapshot that is already available is
            // returned even if cancellation was requested meanwhile.
            cancellationToken.ThrowIfCancellationRequested();

            var data = await clipboard.TryGetDataAsync().ConfigureAwait(false);
            // The data object is disposed in the finally block on every exit path, including early
            // returns, cancellation and deserializer exceptions.
            try
            {
                if (data is null)
                    return null;
                cancellationToken.ThrowIfCancellationRequested();

                // Serializers are tried in list order, and each serializer's formats in the order
                // EnumerateFormats yields them, so the first usable payload wins and earlier
                // entries take priority.
                if (richSerializers is not null && richSerializers.Count > 0)
                {
                    foreach (var serializer in richSerializers)
                    {
                        if (serializer is null)
                            continue;

                        foreach (var clipboardFormat in ClipboardFormats.EnumerateFormats(serializer.FormatName))
                        {
                            if (!data.Contains(clipboardFormat))
                                continue;
                            byte[]? bytes = await data.TryGetValueAsync(clipboardFormat).ConfigureAwait(false);
                            // An absent or zero-length payload is skipped rather than
                            // deserialized, so an empty format never produces an empty snapshot.
                            if (bytes is not { Length: > 0 })
                                continue;

                            try
                            {
                                // A null result from the serializer is returned as it stands; only
                                // an exception falls through to the next format or to plain text.
                                return DeserializeSerializerBytes(serializer, bytes, cancellationToken);
                            }
                            catch
                            {
                                // Fall back to more generic clipboard formats.
                            }
                        }
                    }
                }

                // Plain text is the final fallback; an empty or missing string yields null rather
                // than an empty document.
                string? clipboardText = await data.TryGetTextAsync().ConfigureAwait(false);
                if (string.IsNullOrEmpty(clipboardText))
                    return null;

                return new PlainText.PlainTextSerializer().Deserialize(clipboardText!);
            }
            finally
            {
                data?.Dispose();
            }
        }

        /// <summary>
        /// Attempts to read plain text content from <paramref name="clipboard"/> and convert it into a
        /// <see cref="DocumentSnapshot"/>.
        /// </summary>
        /// <remarks>
        /// This helper returns <see langword="null"/> when the clipboard does not currently contain
        /// readable text. The returned snapshot contains paragraphs and inline runs derived from the
        /// clipboard text without attempting to preserve rich formatting metadata.
        /// It only reads plain text via <see cref="DataFormat.Text"/> and <see cref="DataFormat.UnicodeText"/>.
        /// It does not read Avalonia document formats, HTML, or RTF.
        /// If plain text is needed from registered serializer formats or HTML/RTF payloads, use
        /// <see cref="TryGetSnapshotAsync(IClipboard,IReadOnlyList{IDocumentSerializer},CancellationToken)"/> and convert the result with
        /// <see cref="EmbedHelpers.SnapshotRunEnumerator.ToText(DocumentSnapshot)"/>.
        /// </remarks>
        public static async Task<DocumentSnapshot?> TryGetPlainTextSnapshotAsync(IClipboard clipboard, CancellationToken cancellationToken = default)
        {
            if (clipboard is null)
                throw new ArgumentNullException(nameof(clipboard));

            var plain = new PlainText.PlainTextSerializer();

            // An in-process snapshot is round-tripped through plain text, so formatting is dropped
            // and the result matches what pasting the OS text would give.
            var inProcess = await TryGetInProcessSnapshotAsync(clipboard, cancellationToken).ConfigureAwait(false);
            if (inProcess is not null)
            {
                // Serializing then deserializing keeps only paragraph and run text from the
                // captured snapshot.
                string text = plain.Serialize(inProcess);
                return plain.Deserialize(text);
            }
            cancellationToken.ThrowIfCancellationRequested();

            var data = await clipboard.TryGetDataAsync().ConfigureAwait(false);
            try
            {
                if (data is null)
                    return null;
                cancellationToken.ThrowIfCancellationRequested();

                string? clipboardText = await data.TryGetTextAsync().ConfigureAwait(false);
                if (string.IsNullOrEmpty(clipboardText))
                    return null;

                return plain.Deserialize(clipboardText!);
            }
            finally
            {
                data?.Dispose();
            }
        }

        /// <summary>
        /// Returns null when the platform cannot expose in-process data, so callers go on to the OS
        /// clipboard formats instead of failing.
        /// </summary>
        private static async Task<DocumentSnapshot?> TryGetInProcessSnapshotAsync(
            IClipboard clipboard,
            CancellationToken cancellationToken)
        {
            IAsyncDataTransfer? snapshot;
            try
            {
                snapshot = await clipboard.TryGetInProcessDataAsync().ConfigureAwait(false);
            }
            catch (NotSupportedException)
            {
                return null;
            }

            if (snapshot is null)
                return null;
            cancellationToken.ThrowIfCancellationRequested();

            // Items are scanned in order, and the first item whose snapshot value is non-null is
            // used.
            foreach (var item in snapshot.Items)
            {
                if (!item.Contains(ClipboardFormats.InProcessSnapshot))
                    continue;

                var capturedSnapshot = await item.TryGetValueAsync(ClipboardFormats.InProcessSnapshot).ConfigureAwait(false);
                if (capturedSnapshot is not null)
                    return capturedSnapshot;
            }

            return null;
        }

        private static async Task CopyOrCutAsync(
            TextSelection selection,
            Visual visual,
            IReadOnlyList<IDocumentSerializer>? richSerializers,
            bool deleteAfter,
            CancellationToken cancellationToken)
        {
            if (selection is null)
                throw new ArgumentNullException(nameof(selection));
            if (visual is null)
                throw new ArgumentNullException(nameof(visual));

            cancellationToken.ThrowIfCancellationRequested();
            // An empty selection leaves the clipboard untouched and, for cut, deletes nothing.
            if (selection.IsEmpty)
                return;

            var toplevel = TopLevel.GetTopLevel(visual);
            IClipboard? clipboard = toplevel?.Clipboard;
            // Without a top level there is no clipboard; the method returns quietly, and a cut
            // then deletes nothing.
            if (clipboard is null)
                return;

            DocumentSnapshot? snapshot = selection.CreateSnapshot();
            if (snapshot is null)
                return;

            string plainText = new PlainText.PlainTextSerializer().Serialize(snapshot);
            // Empty text alone does not stop the copy while rich serializers are present, because
            // content such as images can still be carried in rich or in-process form.
            if (string.IsNullOrEmpty(plainText) && (richSerializers is null || richSerializers.Count == 0))
                return;


            // A single item carries every format, so paste targets see plain text, the in-process
            // snapshot and the rich formats as one clipboard entry.
            var dataTransferItem = new DataTransferItem();
            dataTransferItem.SetText(plainText);
            dataTransferItem.Set(ClipboardFormats.InProcessSnapshot, snapshot);

            if (richSerializers is not null && richSerializers.Count > 0)
            {
                foreach (var serializer in richSerializers)
                {
                    if (serializer is null)
                        continue;

                    // Serializers whose format name has no clipboard mapping are skipped rather
                    // than failing the copy.
                    DataFormat<byte[]>? clipboardFormat = ClipboardFormats.TryGetClipboardFormat(serializer.FormatName);
                    if (clipboardFormat is null)
                        continue;

                    // Rich payloads are set as lazy factories, so the serializer runs only when a
                    // paste target asks for that format, and a serializer error surfaces then, not
                    // during copy.
                    var capturedSerializer = serializer;
                    var capturedSnapshot = snapshot;
                    dataTransferItem.Set(
                        clipboardFormat,
                        () => SerializeSerializerBytes(capturedSerializer, capturedSnapshot));
                }
            }

            var dataTransfer = new DataTransfer();
            dataTransfer.Add(dataTransferItem);

            cancellationToken.ThrowIfCancellationRequested();
            // Continues on the captured context so that selection.Delete runs on the UI thread.
            await clipboard.SetDataAsync(dataTransfer).ConfigureAwait(true);

            // Deletion happens only after SetDataAsync completes; if the write throws or the token
            // is cancelled first, the selected content is kept.
            if (deleteAfter)
                selection.Delete();
        }

        private static byte[] SerializeSerializerBytes(IDocumentSerializer serializer, DocumentSnapshot snapshot)
        {
            // Plain text is encoded as UTF-8 without a BOM, so the bytes contain only the text
            // itself.
            if (serializer is PlainText.PlainTextSerializer plainSerializer)
                return (new UTF8Encoding(false)).GetBytes(plainSerializer.Serialize(snapshot));

            using var stream = new MemoryStream();
            serializer.Serialize(snapshot, stream);
            return stream.ToArray();
        }

        private static DocumentSnapshot? DeserializeSerializerBytes(
            IDocumentSerializer serializer,
            byte[] bytes,
            CancellationToken cancellationToken)
        {
            // Decoding mirrors SerializeSerializerBytes: UTF-8 for the plain-text serializer, a
            // read-only stream for every other serializer.
            if (serializer is PlainText.PlainTextSerializer plainSerializer)
                return plainSerializer.Deserialize((new UTF8Encoding(false)).GetString(bytes));

            using var stream = new MemoryStream(bytes, false);
            return serializer.Deserialize(stream, cancellationToken);
        }
    }
}
