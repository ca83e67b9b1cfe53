using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.Serialization.Authoring;

/// <summary>
/// One layer of inline formatting put around a run (bold, italic, a span with formatting, ...),
/// which a reader collects before it adds the run.
/// </summary>
public readonly struct InlineWrapper(
    TextDocumentNodeKind kind,
    InlineFormatting inlineFormatting = default,
    TextElementFormatting textElementFormatting = default)
{
    public TextDocumentNodeKind Kind { get; } = kind;

    public InlineFormatting Formatting { get; } = inlineFormatting;

    public TextElementFormatting ElementFormatting { get; } = textElementFormatting;

    public static InlineWrapper Bold => new(TextDocumentNodeKind.Bold);

    public static InlineWrapper Italic => new(TextDocumentNodeKind.Italic);

    public static InlineWrapper Underline => new(TextDocumentNodeKind.Underline);

    public static InlineWrapper Subscript => new(TextDocumentNodeKind.Subscript);

    public static InlineWrapper Superscript => new(TextDocumentNodeKind.Superscript);

    public static InlineWrapper Span(InlineFormatting inlineFormatting = default, TextElementFormatting textElementFormatting = default) =>
        new(TextDocumentNodeKind.Span, inlineFormatting, textElementFormatting);

    /// <summary>
    /// The container draft this layer becomes.
    /// </summary>
    internal InlineDraft CreateDraft()
    {
        if (Kind == TextDocumentNodeKind.Bold)
            return new BoldInlineDraft();
        if (Kind == TextDocumentNodeKind.Italic)
            return new ItalicInlineDraft();
        if (Kind == TextDocumentNodeKind.Underline)
            return new UnderlineInlineDraft();
        if (Kind == TextDocumentNodeKind.Subscript)
            return new SubscriptInlineDraft();
        if (Kind == TextDocumentNodeKind.Superscript)
            return new SuperscriptInlineDraft();
        if (Kind == TextDocumentNodeKind.Span)
            return new SpanInlineDraft(Formatting, ElementFormatting);
        return new CustomInlineDraft(Kind, Formatting, ElementFormatting);
    }
}
