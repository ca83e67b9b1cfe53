using System;
using System.Collections.Generic;
using System.Threading;
using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Markdig.Helpers;
using Markdig.Renderers;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;

/// <summary>
/// An inline container that is still open while its children are written. The tag name is set
/// only for scopes opened by inline HTML, so that a closing tag can find its opening one.
/// </summary>
internal readonly record struct InlineScope(InlineDraft Draft, string? TagName);

/// <summary>
/// Walks a parsed Markdig document and builds a document snapshot from it. Blocks go straight to
/// the snapshot builder; inlines are written into the innermost open inline scope, and a scope is
/// handed to its parent (or to the current paragraph) only when it closes, because the builder
/// turns a draft into a snapshot node at the moment it is added.
/// </summary>
internal sealed class DocumentSnapshotRenderer : RendererBase
{
    private readonly CancellationToken _cancellationToken;
    private readonly List<InlineScope> _scopes = new();

    public DocumentSnapshotRenderer(CancellationToken cancellationToken = default)
    {
        _cancellationToken = cancellationToken;

        // Blocks.
        ObjectRenderers.Add(new ParagraphRenderer());
        ObjectRenderers.Add(new HeadingRenderer());
        ObjectRenderers.Add(new CodeBlockRenderer());
        ObjectRenderers.Add(new QuoteRenderer());
        ObjectRenderers.Add(new AlertBlockRenderer());
        ObjectRenderers.Add(new ListRenderer());
        ObjectRenderers.Add(new HtmlBlockRenderer());
        ObjectRenderers.Add(new ThematicBreakRenderer());
        ObjectRenderers.Add(new FootnoteGroupRenderer());
        ObjectRenderers.Add(new FootnoteRenderer());

        // Inlines.
        ObjectRenderers.Add(new LiteralRenderer());
        ObjectRenderers.Add(new EmphasisRenderer());
        ObjectRenderers.Add(new CodeInlineRenderer());
        ObjectRenderers.Add(new LinkRenderer());
        ObjectRenderers.Add(new AutolinkRenderer());
        ObjectRenderers.Add(new LineBreakRenderer());
        ObjectRenderers.Add(new HtmlInlineRenderer());
        ObjectRenderers.Add(new HtmlEntityRenderer());
        ObjectRenderers.Add(new DelimiterRenderer());
        ObjectRenderers.Add(new FootnoteLinkRenderer());
    }

    /// <summary>
    /// The builder that receives blocks. Footnote bodies swap in their own builder for a while.
    /// </summary>
    public DocumentSnapshotBuilder SnapshotBuilder { get; private set; } = DocumentSnapshotBuilder.Create();

    /// <summary>
    /// Footnote numbering for this one document.
    /// </summary>
    public FootnoteState Tracker { get; } = new();

    /// <summary>
    /// The number of open inline scopes.
    /// </summary>
    public int Depth => _scopes.Count;

    /// <summary>
    /// Puts another builder in place and returns the one it replaces.
    /// </summary>
    public DocumentSnapshotBuilder SwapSnapshotBuilder(DocumentSnapshotBuilder builder)
    {
        ArgumentNullException.ThrowIfNull(builder);
        var previous = SnapshotBuilder;
        SnapshotBuilder = builder;
        return previous;
    }

    public override object Render(MarkdownObject markdownObject)
    {
        _cancellationToken.ThrowIfCancellationRequested();
        Write(markdownObject);
        PopTo(0);
        return this;
    }

    /// <summary>
    /// Closes what is still open and builds the snapshot.
    /// </summary>
    public DocumentSnapshot Build()
    {
        PopTo(0);
        return SnapshotBuilder.Build();
    }

    /// <summary>
    /// Adds an inline to the innermost open scope, or to the current paragraph when none is open.
    /// </summary>
    public void AddInline(InlineDraft inline)
    {
        ArgumentNullException.ThrowIfNull(inline);
        if (_scopes.Count > 0)
        {
            _scopes[^1].Draft.Inlines.Add(inline);
        }
        else
        {
            SnapshotBuilder.AddInline(inline);
        }
    }

    public void PushInline(InlineScope scope)
    {
        ArgumentNullException.ThrowIfNull(scope.Draft);
        _scopes.Add(scope);
    }

    /// <summary>
    /// Closes scopes until only <paramref name="depth"/> remain open; each closed scope goes to
    /// its parent.
    /// </summary>
    public void PopTo(int depth)
    {
        if (depth < 0)
        {
            depth = 0;
        }

        while (_scopes.Count > depth)
        {
            var scope = _scopes[^1];
            _scopes.RemoveAt(_scopes.Count - 1);
            AddInline(scope.Draft);
        }
    }

    /// <summary>
    /// Closes the innermost scope opened by a tag with this name (ASCII case is ignored), together
    /// with every scope opened inside it. Returns false, closing nothing, when no such tag is open.
    /// </summary>
    public bool TryPopMatching(ReadOnlySpan<char> tagName)
    {
        for (var i = _scopes.Count - 1; i >= 0; i--)
        {
            var name = _scopes[i].TagName;
            if (name is not null && tagName.Equals(name.AsSpan(), StringComparison.OrdinalIgnoreCase))
            {
                PopTo(i);
                return true;
            }
        }

        return false;
    }

    public void WriteText(string text)
    {
        if (!string.IsNullOrEmpty(text))
        {
            AddInline(new RunInlineDraft(text));
        }
    }

    public void WriteSlice(ref StringSlice slice)
    {
        if (slice.Text is null || slice.Start > slice.End)
        {
            return;
        }

        WriteText(slice.Text.Substring(slice.Start, slice.Length));
    }

    /// <summary>
    /// Writes one run inside the given wrappers, innermost first and outermost last.
    /// </summary>
    public void WriteWrapped(string text, ReadOnlySpan<InlineWrapper> wrappers)
    {
        InlineDraft draft = new RunInlineDraft(text ?? string.Empty);
        foreach (var wrapper in wrappers)
        {
            var layer = wrapper.CreateDraft();
            layer.Inlines.Add(draft);
            draft = layer;
        }

        AddInline(draft);
    }

    public void WriteWrapped(string text, int start, int length, ReadOnlySpan<InlineWrapper> wrappers)
        => WriteWrapped(text.Substring(start, length), wrappers);

    /// <summary>
    /// Writes the inlines of a leaf block into the current paragraph and closes what they leave open.
    /// </summary>
    public void WriteLeafInlines(LeafBlock block)
    {
        _cancellationToken.ThrowIfCancellationRequested();
        var depth = Depth;
        if (block.Inline is not null)
        {
            WriteChildren(block.Inline);
        }

        PopTo(depth);
    }

    /// <summary>
    /// A thematic break is an empty block of its own kind.
    /// </summary>
    private sealed class ThematicBreakRenderer : ObjectRenderer<ThematicBreakBlock>
    {
        protected override void Write(DocumentSnapshotRenderer renderer, ThematicBreakBlock obj)
            => renderer.SnapshotBuilder.AddParagraph(MarkdownNodeKinds.ThematicBreak);
    }
}
