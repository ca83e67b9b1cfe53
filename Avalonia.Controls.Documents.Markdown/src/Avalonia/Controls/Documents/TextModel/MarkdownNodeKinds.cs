/*
 * Registers the Markdown node kinds with the text model through static field initializers. Each
 * registration pairs a name with flags and a handler, and the generic overloads also name an
 * element type. Reading any one of these fields runs every initializer, so EnsureInitialized
 * touches a single field to register the whole set.
 */
namespace Avalonia.Controls.Documents.TextModel;

public static class MarkdownNodeKinds
{
    /// <summary>
    /// Heading and CodeBlock carry inline children, while the quote, alert, task list and HTML
    /// blocks carry element children.
    /// </summary>
    public static readonly TextDocumentNodeKind Heading = TextDocumentNodeKind.Register<MarkdownHeading>(
        "MarkdownHeading",
        NodeKindFlags.Block | NodeKindFlags.HasInlineChildren,
        new HeadingKindHandler());

    public static readonly TextDocumentNodeKind CodeBlock = TextDocumentNodeKind.Register<MarkdownCodeBlock>(
        "MarkdownCodeBlock",
        NodeKindFlags.Block | NodeKindFlags.HasInlineChildren,
        new CodeBlockKindHandler());

    /// <summary>
    /// No element type is given here; QuoteBlockKindHandler creates a plain Section for this kind.
    /// </summary>
    public static readonly TextDocumentNodeKind QuoteBlock = TextDocumentNodeKind.Register(
        "MarkdownQuoteBlock",
        NodeKindFlags.Block | NodeKindFlags.HasElementChildren | NodeKindFlags.OwnsChildren,
        new QuoteBlockKindHandler());

    /// <summary>
    /// Same flags as QuoteBlock, including OwnsChildren, but tied to MarkdownAlertBlock.
    /// </summary>
    public static readonly TextDocumentNodeKind AlertBlock = TextDocumentNodeKind.Register<MarkdownAlertBlock>(
        "MarkdownAlertBlock",
        NodeKindFlags.Block | NodeKindFlags.HasElementChildren | NodeKindFlags.OwnsChildren,
        new AlertBlockKindHandler());

    public static readonly TextDocumentNodeKind ThematicBreak = TextDocumentNodeKind.Register(
        "MarkdownThematicBreak",
        NodeKindFlags.Block,
        new ThematicBreakKindHandler());

    public static readonly TextDocumentNodeKind CodeInline = TextDocumentNodeKind.Register(
        "MarkdownCodeInline",
        NodeKindFlags.Inline | NodeKindFlags.HasInlineChildren,
        new CodeInlineKindHandler());

    public static readonly TextDocumentNodeKind Marked = TextDocumentNodeKind.Register(
        "MarkdownMarked",
        NodeKindFlags.Inline | NodeKindFlags.HasInlineChildren,
        new MarkedKindHandler());

    public static readonly TextDocumentNodeKind Image = TextDocumentNodeKind.Register<MarkdownImage>(
        "MarkdownImage",
        NodeKindFlags.Inline,
        new MarkdownImageHandler());

    /// <summary>
    /// TaskListItem and HtmlBlock have element children without the OwnsChildren flag.
    /// </summary>
    public static readonly TextDocumentNodeKind TaskListItem = TextDocumentNodeKind.Register<MarkdownTaskListItem>(
        "MarkdownTaskListItem",
        NodeKindFlags.Block | NodeKindFlags.HasElementChildren,
        new TaskListItemKindHandler());

    public static readonly TextDocumentNodeKind HtmlBlock = TextDocumentNodeKind.Register<MarkdownHtmlBlock>(
        "MarkdownHtmlBlock",
        NodeKindFlags.Block | NodeKindFlags.HasElementChildren,
        new HtmlBlockKindHandler());

    public static readonly TextDocumentNodeKind HtmlInline = TextDocumentNodeKind.Register<MarkdownHtmlInline>(
        "MarkdownHtmlInline",
        NodeKindFlags.Inline,
        new HtmlInlineKindHandler());

    internal static void EnsureInitialized()
    {
        // The discard read forces the static initializers, and so every registration, to run.
        _ = Heading;
    }
}
