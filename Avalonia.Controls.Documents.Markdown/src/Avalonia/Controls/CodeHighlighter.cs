using System;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls
{
    /// <summary>
    /// Abstract base for code highlighters. Provides invalidation.
    /// </summary>
    public abstract class CodeHighlighter
    {
        /// <summary>
        /// Raised when highlighting results change (theme changed, grammar reloaded, etc.)
        /// </summary>
        internal event EventHandler? InvalidatedHandlers;

        /// <summary>
        /// Highlight a single line of code, returning a TextDocument with colored runs.
        /// </summary>
        /// <param name="codeLine">The raw code text (not the full document, just one line).</param>
        /// <param name="languageId">Language identifier (e.g., "csharp", "javascript").</param>
        /// <returns>A TextDocument with interactive elements for colored segments.</returns>
        protected abstract TextDocument Highlight(ReadOnlySpan<char> codeLine, string? languageId);

        /// <summary>
        /// Called when the highlighter has been invalidated (e.g., theme changed).
        /// </summary>
        protected internal void OnInvalidated()
        {
            // The null-conditional call does nothing when no handler is attached. It passes this
            // highlighter as sender so listeners can tell which highlighter needs its lines
            // coloured again.
            InvalidatedHandlers?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This internal entry point lets the viewer reach the protected abstract Highlight without
        /// exposing it publicly. It forwards only one line of text at a time, never the whole
        /// document.
        /// </summary>
        internal TextDocument HighlightLine(ReadOnlySpan<char> codeLine, string? languageId)
        {
            return Highlight(codeLine, languageId);
        }

        /// <summary>
        /// Serialize a document snapshot builder into a TextDocument.
        /// Internal helper for subclasses.
        /// </summary>
        protected internal static TextDocument BuildHighlightDocument(DocumentSnapshotBuilder builder)
        {
            // The builder is turned into a snapshot first, and the TextDocument is created from
            // that snapshot.
            return TextDocument.FromSnapshot(builder.Build());
        }
    }
}
