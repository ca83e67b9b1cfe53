namespace Avalonia.Controls.Documents.Serialization.Html;

using System;
using global::Avalonia.Controls.Documents.Serialization.Authoring;
using global::Avalonia.Controls.Documents.Serialization.Snapshot;

/// <summary>
/// Mutable build context for HTML reading.
/// Exposes authoring-model building blocks to tag handler plugins.
/// </summary>
public sealed class HtmlReaderContext
{
    /// <summary>
    /// Each context wraps exactly one converter and forwards every call to it, so handlers see the
    /// converter's live state.
    /// </summary>
    private readonly HtmlToDocumentConverter _state;

    /// <summary>
    /// Internal, so only the converter hands out contexts to tag handlers.
    /// </summary>
    internal HtmlReaderContext(HtmlToDocumentConverter state)
    {
        _state = state;
    }

    /// <summary>
    /// The underlying authoring model builder.
    /// </summary>
    internal DocumentSnapshotBuilder SnapshotBuilder => _state.SnapshotBuilder;

    /// <summary>
    /// Whether a paragraph is currently open (for inline content).
    /// </summary>
    public bool IsInsideParagraph => _state.BlockOpen;

    /// <summary>
    /// Ensures a paragraph exists for inline content, creating one if needed.
    /// </summary>
    public void EnsureParagraph()
    {
        // Call before WriteText or AddLineBreak when IsInsideParagraph may be false.
        _state.EnsureParagraph();
    }

    /// <summary>
    /// Appends text to the current paragraph.
    /// </summary>
    public void WriteText(string text)
    {
        _state.AppendText(text);
    }

    /// <summary>
    /// Adds a line break to the current paragraph.
    /// </summary>
    public void AddLineBreak()
    {
        _state.AppendLineBreak();
    }

    /// <summary>
    /// Pushes an inline run onto the stack.
    /// </summary>
    public void PushInline(InlineDraft inline)
    {
        _state.PushInline(inline);
    }

    /// <summary>
    /// Pops the most recently pushed inline run.
    /// </summary>
    public void PopInline()
    {
        _state.PopInline();
    }

    /// <summary>
    /// Closes the current paragraph (if open).
    /// </summary>
    public void CloseParagraph()
    {
        _state.EndParagraph();
    }

    /// <summary>
    /// The content of the currently processed tag (between '&lt;' and '&gt;').
    /// </summary>
    public ReadOnlyMemory<char> CurrentTagContent => _state.CurrentTagText;
}
