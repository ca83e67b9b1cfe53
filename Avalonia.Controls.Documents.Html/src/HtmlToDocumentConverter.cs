/*
 * Converts a stream of HTML tokens into a document snapshot by driving a DocumentSnapshotBuilder
 * as tags open and close. ProcessTokens pulls each token from the tokenizer and dispatches it, and
 * open tags pass through the skipped, structural, block, inline and extension-handler checks in
 * that order. Two stacks carry the shared state: the block stack records open containers so a
 * close tag can unwind to its match, and the inline stack holds formatting elements whose children
 * are collected until they close and are then attached to their parent or to the builder. A
 * pending-paragraph flag ties the two together, since text and inlines open a paragraph on demand
 * and every block boundary ends it after flushing the inline stack. Small CSS helpers turn style
 * attributes into builder formatting by parsing lengths, colours, decorations and pagination
 * hints.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Avalonia;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.Serialization.Html;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

internal sealed class HtmlToDocumentConverter
{
    /// <summary>
    /// Kind of an open block scope; it decides which builder End call runs when the scope is closed
    /// by a matching close tag or at the end of input.
    /// </summary>
    private enum BlockScopeKind : byte
    {
        Paragraph,
        Section,
        Pre,
        List,
        ListItem,
        Table,
        TableSection,
        TableRow,
        TableCell,
    }

    /// <summary>
    /// Stack entry for an inline element that is still open; its draft's Inlines collect the text
    /// runs and nested inlines added while it is on top.
    /// </summary>
    private readonly record struct InlineEntry(InlineDraft Inline);
    /// <summary>
    /// Open block scope; TagName is the lowercase tag that opened it and is compared with
    /// lowercased close tag names to find where unwinding stops.
    /// </summary>
    private readonly record struct BlockScope(BlockScopeKind Kind, string TagName);

    /// <summary>
    /// Font size multipliers for h1 to h6, indexed by heading level minus one and applied to the
    /// options' base font size; with a base of 16, h2 gets 16 × 1.5 = 24.
    /// </summary>
    private static readonly double[] HeadingScales = [2.0, 1.5, 1.17, 1.0, 0.83, 0.67];

    private readonly HtmlTokenizer _parser;
    private readonly HtmlSerializerOptions _options;
    private readonly HtmlReaderContext _context;
    /// <summary>
    /// Open inline elements, innermost on top. A draft is attached to its parent, or to the builder
    /// when none is left, only when it is popped, so content is committed in closing order.
    /// </summary>
    private readonly Stack<InlineEntry> _inlineStack = new();
    /// <summary>
    /// Open block scopes, innermost on top; close tags unwind this stack down to the matching
    /// entry.
    /// </summary>
    private readonly Stack<BlockScope> _blockStack = new();
    private DocumentSnapshotBuilder _builder;
    /// <summary>
    /// True while a paragraph, or a list item treated as one, is open to receive inlines;
    /// EnsureParagraph sets it and EndParagraph clears it after flushing inlines.
    /// </summary>
    private bool _hasPendingParagraph;
    /// <summary>
    /// Set by pre and cleared when its scope is closed by a close tag, so text in between keeps its
    /// exact whitespace.
    /// </summary>
    private bool _preserveWhitespace;
    /// <summary>
    /// True while inside script or style; _skipTagDepth counts nested skipped open tags so that
    /// only the matching close tag ends the skip.
    /// </summary>
    private bool _inSkipTag;
    private int _skipTagDepth;
    /// <summary>
    /// Raw text of the latest open, close or self-closing tag token, set before its handler runs
    /// and exposed as CurrentTagText.
    /// </summary>
    private ReadOnlyMemory<char> _currentSourceSpan;
    private const string DataUriPrefix = "data:";
    private const string DefaultMediaType = "application/octet-stream";

    /// <summary>
    /// Writes into a fresh builder; options fall back to HtmlSerializerOptions.Default when null.
    /// </summary>
    public HtmlToDocumentConverter(HtmlTokenizer parser, HtmlSerializerOptions? options = null)
    {
        _parser = parser;
        _options = options ?? HtmlSerializerOptions.Default;
        _builder = DocumentSnapshotBuilder.Create();
        // The reader context wraps this converter and is what extension tag handlers receive.
        _context = new HtmlReaderContext(this);
    }

    /// <summary>
    /// Writes into a builder supplied by the caller, who can call ProcessTokens and build the
    /// snapshot itself instead of using ReadDocument.
    /// </summary>
    public HtmlToDocumentConverter(HtmlTokenizer parser, DocumentSnapshotBuilder builder, HtmlSerializerOptions? options = null)
    {
        _parser = parser;
        _options = options ?? HtmlSerializerOptions.Default;
        _builder = builder;
        _context = new HtmlReaderContext(this);
    }

    /// <summary>
    /// BlockOpen mirrors the pending-paragraph flag and CurrentTagText the raw text of the tag
    /// being handled.
    /// </summary>
    internal DocumentSnapshotBuilder SnapshotBuilder => _builder;
    internal bool BlockOpen => _hasPendingParagraph;
    internal ReadOnlyMemory<char> CurrentTagText => _currentSourceSpan;

    /// <summary>
    /// Consumes every token and then builds the snapshot from the builder.
    /// </summary>
    public DocumentSnapshot ReadDocument(CancellationToken cancellationToken = default)
    {
        ProcessTokens(cancellationToken);
        return _builder.Build();
    }

    /// <summary>
    /// Reads tokens until the tokenizer reports none, checking for cancellation before each one, so
    /// cancellation throws OperationCanceledException between tokens rather than during one.
    /// </summary>
    public void ProcessTokens(CancellationToken cancellationToken = default)
    {
        while (_parser.TryRead(out var token))
        {
            cancellationToken.ThrowIfCancellationRequested();
            ProcessToken(token);
        }

        // Cleanup for unbalanced input: open inlines are attached first, then the paragraph is
        // ended and every remaining block scope gets its End call, so input such as '<ul><li>a'
        // still yields a closed list.
        FlushInlineStack();
        EndParagraph();
        CloseBlockScopes();
    }

    private void ProcessToken(HtmlToken token)
    {
        if (_inSkipTag)
        {
            // While inside a skipped element, only track nesting depth.
            if (token.Kind == HtmlTokenKind.CloseTag)
            {
                ExtractTagName(token.Value.Span, out var closeName);
                if (IsSkippedTag(closeName))
                {
                    // Only script or style close tags count down, and the depth is reset to zero
                    // when the skip ends; '<script><script></script></script>' goes 1, 2, 1, 0 and
                    // processing resumes after the last close.
                    _skipTagDepth--;
                    if (_skipTagDepth <= 0)
                    {
                        _inSkipTag = false;
                        _skipTagDepth = 0;
                    }
                }
            }
            else if (token.Kind == HtmlTokenKind.OpenTag)
            {
                ExtractTagName(token.Value.Span, out var openName);
                if (IsSkippedTag(openName))
                {
                    _skipTagDepth++;
                }
            }
            return;
        }

        switch (token.Kind)
        {
            case HtmlTokenKind.Text:
                HandleText(token.Value);
                break;

            case HtmlTokenKind.OpenTag:
                _currentSourceSpan = token.Value;
                HandleOpenTag(token.Value.Span);
                break;

            case HtmlTokenKind.CloseTag:
                _currentSourceSpan = token.Value;
                HandleCloseTag(token.Value.Span);
                break;

            case HtmlTokenKind.SelfClosingTag:
                _currentSourceSpan = token.Value;
                HandleSelfClosingTag(token.Value.Span);
                break;

            // Comment and doctype tokens produce nothing.
            case HtmlTokenKind.Comment:
            case HtmlTokenKind.Doctype:
                break;
        }
    }

    /// <summary>
    /// Adds a text token to the current paragraph and opens one if needed. Outside pre, the
    /// collapsing below turns 'a \n\t b' into 'a b', and leading or trailing whitespace survives as
    /// one space.
    /// </summary>
    private void HandleText(ReadOnlyMemory<char> text)
    {
        if (text.IsEmpty)
        {
            return;
        }

        // Inside pre the text is added unchanged, line breaks included.
        if (_preserveWhitespace)
        {
            EnsureParagraph();
            AddTextRun(text);
            return;
        }

        // Normalize whitespace: collapse consecutive whitespace into single spaces.
        var span = text.Span;
        var sb = new StringBuilder(span.Length);
        var lastWasSpace = false;

        for (var i = 0; i < span.Length; i++)
        {
            var ch = span[i];
            if (ch is ' ' or '\t' or '\r' or '\n' or '\f')
            {
                if (!lastWasSpace)
                {
                    sb.Append(' ');
                    lastWasSpace = true;
                }
            }
            else
            {
                sb.Append(ch);
                lastWasSpace = false;
            }
        }

        var normalized = sb.ToString();
        // Text that collapses to nothing or to a lone space never opens a paragraph, so whitespace
        // between block tags adds no empty paragraphs. A lone space is still kept when a paragraph
        // is already open, which keeps words apart across inline tags such as '<b>a</b> <i>b</i>'.
        if (normalized.Length == 0 || normalized.Length == 1 && normalized[0] == ' ')
        {
            if (this._hasPendingParagraph && normalized.Length == 1)
            {
                AddTextRun(" ".AsMemory());
            }
            return;
        }

        EnsureParagraph();
        AddTextRun(normalized.AsMemory());
    }

    /// <summary>
    /// Dispatch order matters here. Script and style start skipping, structural tags are dropped,
    /// and then the block and inline tables are tried. Only tags that neither table claims reach
    /// the extension handlers, so a handler cannot replace a built-in tag.
    /// </summary>
    private void HandleOpenTag(ReadOnlySpan<char> tag)
    {
        ExtractTagName(tag, out var tagName);
        if (tagName.IsEmpty)
        {
            return;
        }

        if (IsSkippedTag(tagName))
        {
            _inSkipTag = true;
            _skipTagDepth = 1;
            return;
        }

        if (IsStructuralTag(tagName))
        {
            return;
        }

        if (TryHandleBlockOpenTag(tagName, tag))
        {
            return;
        }

        if (TryHandleInlineOpenTag(tagName, tag))
        {
            return;
        }

        // Extension tag handler from options.
        TryDelegateToHandler(tagName, tag, isOpen: true);
    }

    /// <summary>
    /// Close tags follow the same order as open tags. A name with no open block scope falls through
    /// to the inline table and then to the handlers, and anything still unclaimed is ignored.
    /// </summary>
    private void HandleCloseTag(ReadOnlySpan<char> tag)
    {
        ExtractTagName(tag, out var tagName);
        if (tagName.IsEmpty)
        {
            return;
        }

        if (IsStructuralTag(tagName))
        {
            return;
        }

        if (TryHandleBlockCloseTag(tagName))
        {
            return;
        }

        if (TryHandleInlineCloseTag(tagName))
        {
            return;
        }

        // Extension tag handler from options.
        if (TryDelegateToHandler(tagName, tag, isOpen: false))
        {
            return;
        }
    }

    /// <summary>
    /// br and hr are built in and checked first. Extension handlers come next and can take over
    /// img, which is handled here only when no handler claims it; other self-closing tags are
    /// ignored.
    /// </summary>
    private void HandleSelfClosingTag(ReadOnlySpan<char> tag)
    {
        ExtractTagName(tag, out var tagName);
        if (tagName.IsEmpty)
        {
            return;
        }

        if (tagName.Equals("br".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            // The hard line break goes inside the innermost open inline, or straight into the
            // paragraph.
            EnsureParagraph();
            AddInlineToCurrent(new LineBreakInlineDraft(isHard: true));
            return;
        }

        // A horizontal rule becomes its own paragraph with only a bottom border and a single space
        // of text; it is ended at once so that the following content starts a new paragraph.
        if (tagName.Equals("hr".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            EndParagraph();
            _builder.AddParagraph();
            _builder.SetParagraphFormatting(new BlockFormatting
            {
                BorderThickness = new Thickness(0, 0, 0, 1),
                BorderBrushArgb = 0xFF999999u,
            });
            _builder.AddText(" ");
            _hasPendingParagraph = true;
            EndParagraph();
            return;
        }

        // Extension tag handler from options.
        if (TryDelegateToHandler(tagName, tag, isOpen: false, isSelfClosing: true))
        {
            return;
        }

        if (tagName.Equals("img".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            AddImageInline(tag);
        }
    }

    /// <summary>
    /// Returns true for a known block element, after ending the current paragraph where needed and
    /// pushing a scope that the matching close tag will later pop.
    /// </summary>
    private bool TryHandleBlockOpenTag(ReadOnlySpan<char> tagName, ReadOnlySpan<char> tag)
    {
        // p and div are handled alike and each starts a new paragraph. A div nested in a p
        // therefore ends the p's paragraph, and text after the inner close tag gets a fresh
        // paragraph through EnsureParagraph.
        if (tagName.Equals("p".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || tagName.Equals("div".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            EndParagraph();
            _builder.AddParagraph();
            _hasPendingParagraph = true;
            // Scope names are stored in lowercase so close tags written in any case match.
            _blockStack.Push(new BlockScope(BlockScopeKind.Paragraph, tagName.ToString().ToLowerInvariant()));
            ApplyParagraphStyle(tag);
            return true;
        }

        // Matches h1 to h6 in either case; level is the zero-based index into HeadingScales, so
        // 'h3' gives 2 and a scale of 1.17.
        if (tagName.Length == 2
            && (tagName[0] == 'h' || tagName[0] == 'H')
            && tagName[1] is >= '1' and <= '6')
        {
            var level = tagName[1] - '1';
            EndParagraph();
            _builder.AddParagraph();

            var scale = _options.BaseFontSize * HeadingScales[level];
            // Heading formatting is set on the paragraph's text elements before
            // ApplyParagraphStyle adds any block formatting from the style attribute.
            _builder.SetParagraphTextElementFormatting(new TextElementFormatting
            {
                FontWeight = FontWeight.Bold,
                FontSize = scale,
            });

            _hasPendingParagraph = true;
            _blockStack.Push(new BlockScope(BlockScopeKind.Paragraph, tagName.ToString().ToLowerInvariant()));
            ApplyParagraphStyle(tag);
            return true;
        }

        // blockquote opens a section rather than a paragraph. Its left margin of 20 replaces any
        // margin from the style attribute, while other parsed block settings are kept by the with
        // expression.
        if (tagName.Equals("blockquote".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            EndParagraph();
            var blockFormatting = TryParseStyleBlockFormatting(tag, out var bf)
                ? bf
                : default;

            _builder.StartSection(
                blockFormatting with { Margin = new Thickness(20, 0, 0, 0) });
            _blockStack.Push(new BlockScope(BlockScopeKind.Section, "blockquote"));
            return true;
        }

        // pre gets a monospace font family list and turns whitespace preservation on until its
        // scope closes.
        if (tagName.Equals("pre".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            EndParagraph();
            _builder.AddParagraph();
            _builder.SetParagraphTextElementFormatting(new TextElementFormatting
            {
                FontFamily = "Cascadia Code,Consolas,Menlo,monospace",
            });
            _hasPendingParagraph = true;
            _preserveWhitespace = true;
            _blockStack.Push(new BlockScope(BlockScopeKind.Pre, "pre"));
            ApplyParagraphStyle(tag);
            return true;
        }

        // Lists start numbering at 1, ul with disc markers and ol with decimal ones. Padding or
        // margin from the style attribute is applied after the list is started.
        if (tagName.Equals("ul".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            EndParagraph();
            _builder.StartList(TextMarkerStyle.Disc, startIndex: 1);
            ApplyListStyle(tag);
            _blockStack.Push(new BlockScope(BlockScopeKind.List, "ul"));
            return true;
        }

        if (tagName.Equals("ol".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            EndParagraph();
            _builder.StartList(TextMarkerStyle.Decimal, startIndex: 1);
            ApplyListStyle(tag);
            _blockStack.Push(new BlockScope(BlockScopeKind.List, "ol"));
            return true;
        }

        // A list item counts as the open paragraph, so its text goes directly into the item
        // without EnsureParagraph adding another paragraph.
        if (tagName.Equals("li".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            EndParagraph();
            _builder.AddListItem();
            _hasPendingParagraph = true;
            _blockStack.Push(new BlockScope(BlockScopeKind.ListItem, "li"));
            if (TryParseStyleBlockFormatting(tag, out var itemFormat))
            {
                _builder.SetListItemFormatting(itemFormat);
            }
            return true;
        }

        if (tagName.Equals("table".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            EndParagraph();
            _builder.StartTable();
            _blockStack.Push(new BlockScope(BlockScopeKind.Table, "table"));
            return true;
        }

        // Table sections only push a scope so their close tags unwind correctly; the builder gets
        // no call for them.
        if (tagName.Equals("thead".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || tagName.Equals("tbody".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || tagName.Equals("tfoot".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            _blockStack.Push(new BlockScope(BlockScopeKind.TableSection, tagName.ToString().ToLowerInvariant()));
            return true;
        }

        if (tagName.Equals("tr".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            EndParagraph();
            _builder.StartTableRow();
            _blockStack.Push(new BlockScope(BlockScopeKind.TableRow, "tr"));
            return true;
        }

        // A cell starts with no open paragraph, and its first text opens one through
        // EnsureParagraph. Block formatting from the style goes to the builder's pending-paragraph
        // setter because no paragraph exists yet.
        if (tagName.Equals("td".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            EndParagraph();
            _builder.StartTableCell();
            _hasPendingParagraph = false;
            _blockStack.Push(new BlockScope(BlockScopeKind.TableCell, "td"));
            ApplyCellAlignment(tag);
            return true;
        }

        // th is a td whose content is wrapped in a bold inline. The bold is pushed while no
        // paragraph is open, which is why closing a cell flushes the inline stack itself.
        if (tagName.Equals("th".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            EndParagraph();
            _builder.StartTableCell();
            _hasPendingParagraph = false;
            _blockStack.Push(new BlockScope(BlockScopeKind.TableCell, "th"));
            ApplyCellAlignment(tag);
            PushInline(new BoldInlineDraft());
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unwinds the block stack from the top until the scope with this tag name is popped, ending
    /// every scope passed on the way; '&lt;ul&gt;&lt;li&gt;a&lt;/ul&gt;' ends the item's paragraph
    /// and then the list. Returns false when no open scope has the name, which leaves the tag for
    /// the inline and handler checks.
    /// </summary>
    private bool TryHandleBlockCloseTag(ReadOnlySpan<char> tagName)
    {
        var tagNameStr = tagName.ToString().ToLowerInvariant();

        if (!HasBlockScope(tagNameStr))
        {
            return false;
        }

        while (_blockStack.Count > 0)
        {
            var scope = _blockStack.Peek();

            switch (scope.Kind)
            {
                case BlockScopeKind.Paragraph:
                case BlockScopeKind.Pre:
                    EndParagraph();
                    // Pre scopes also switch whitespace preservation off.
                    if (scope.Kind == BlockScopeKind.Pre)
                    {
                        _preserveWhitespace = false;
                    }
                    break;

                case BlockScopeKind.Section:
                    EndParagraph();
                    _builder.EndSection();
                    break;

                case BlockScopeKind.List:
                    EndParagraph();
                    _builder.EndList();
                    break;

                case BlockScopeKind.ListItem:
                    EndParagraph();
                    break;

                case BlockScopeKind.Table:
                    EndParagraph();
                    _builder.EndTable();
                    break;

                case BlockScopeKind.TableRow:
                    EndParagraph();
                    _builder.EndTableRow();
                    break;

                // EndParagraph flushes inlines only while a paragraph is open, so this explicit
                // flush also attaches a th's bold when the cell received no text.
                case BlockScopeKind.TableCell:
                    FlushInlineStack();
                    EndParagraph();
                    _builder.EndTableCell();
                    break;
            }

            // Every scope passed is popped, including table sections, which need no builder call.
            _blockStack.Pop();

            // Both names are lowercase, so an exact comparison is enough.
            if (scope.TagName == tagNameStr)
            {
                break;
            }
        }

        return true;
    }

    /// <summary>
    /// Formatting tags from CreateInlineDraft, a and span each open a paragraph if needed and push
    /// an inline that collects content until its close tag.
    /// </summary>
    private bool TryHandleInlineOpenTag(ReadOnlySpan<char> tagName, ReadOnlySpan<char> tag)
    {
        var inline = CreateInlineDraft(tagName);
        if (inline is not null)
        {
            EnsureParagraph();
            PushInline(inline);
            return true;
        }

        if (tagName.Equals("a".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            // href is null when the attribute is absent and is passed to the hyperlink draft as
            // is.
            var href = GetAttributeValue(tag, "href");
            EnsureParagraph();
            PushInline(new HyperlinkInlineDraft(href));
            return true;
        }

        // A span with a style attribute carries the parsed inline and text-element formatting.
        // Without one it is pushed as a plain span, so its close tag still has an entry to pop.
        if (tagName.Equals("span".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            var style = GetAttributeValue(tag, "style");
            if (style is not null)
            {
                var (formatting, tef) = ParseSpanStyle(style);
                EnsureParagraph();
                PushInline(new SpanInlineDraft(formatting, tef));
                return true;
            }

            EnsureParagraph();
            PushInline(new SpanInlineDraft());
            return true;
        }

        return false;
    }

    /// <summary>
    /// Pops whatever inline is on top without checking that it matches the tag, so in
    /// '&lt;b&gt;&lt;i&gt;x&lt;/b&gt;&lt;/i&gt;' the '&lt;/b&gt;' closes the italic and the
    /// '&lt;/i&gt;' closes the bold.
    /// </summary>
    private bool TryHandleInlineCloseTag(ReadOnlySpan<char> tagName)
    {
        if (CreateInlineDraft(tagName) is not null
            || tagName.Equals("a".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || tagName.Equals("span".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            PopInline();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Maps simple formatting tags to new inline drafts and returns null for anything else;
    /// close-tag handling calls it only to recognise names.
    /// </summary>
    internal static InlineDraft? CreateInlineDraft(ReadOnlySpan<char> tagName)
    {
        if (tagName.Equals("b".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || tagName.Equals("strong".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            return new BoldInlineDraft();
        }

        if (tagName.Equals("i".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || tagName.Equals("em".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            return new ItalicInlineDraft();
        }

        if (tagName.Equals("u".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || tagName.Equals("ins".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            return new UnderlineInlineDraft();
        }

        // Strikethrough and code have no dedicated draft type and are expressed as spans carrying
        // inline or text-element formatting.
        if (tagName.Equals("s".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || tagName.Equals("del".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || tagName.Equals("strike".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            var strikeFormatting = new InlineFormatting { TextDecorations = TextDecorationFlags.Strikethrough };
            var emptyTef = new TextElementFormatting();
            return new SpanInlineDraft(strikeFormatting, emptyTef);
        }

        if (tagName.Equals("sub".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            return new SubscriptInlineDraft();
        }

        if (tagName.Equals("sup".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            return new SuperscriptInlineDraft();
        }

        if (tagName.Equals("code".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            var monoTef = new TextElementFormatting { FontFamily = "Cascadia Code,Consolas,Menlo,monospace" };
            var emptyFormatting = new InlineFormatting();
            return new SpanInlineDraft(emptyFormatting, monoTef);
        }

        return null;
    }

    /// <summary>
    /// Hands a tag to the extension handler registered in the options under its lowercase name.
    /// Attributes are parsed into a stack buffer of 16 ranges and wrapped in HtmlTagAttributes,
    /// while close tags get no attributes. Returns false when no handler is registered.
    /// </summary>
    private bool TryDelegateToHandler(
        ReadOnlySpan<char> tagName,
        ReadOnlySpan<char> tag,
        bool isOpen,
        bool isSelfClosing = false)
    {
        // With no handlers registered, the lookup and its string allocation are skipped.
        if (_options.TagHandlers.Count == 0)
        {
            return false;
        }

        var key = tagName.ToString()?.ToLowerInvariant();
        if (!_options.TagHandlers.TryGetValue(key, out var handler))
        {
            return false;
        }

        Span<HtmlAttributeRange> ranges = stackalloc HtmlAttributeRange[16];
        var count = HtmlParser.ParseAttributes(tag, out _, ranges);
        var attrs = new HtmlTagAttributes(tag, ranges.Slice(0, count));
        if (isSelfClosing)
        {
            handler.HandleSelfClosingTag(_context, tagName, attrs);
        }
        else if (isOpen)
        {
            handler.HandleOpenTag(_context, tagName, attrs);
        }
        else
        {
            handler.HandleCloseTag(_context, tagName);
        }

        return true;
    }

    internal void PushInline(InlineDraft inline)
    {
        _inlineStack.Push(new InlineEntry(inline));
    }

    /// <summary>
    /// Does nothing on an empty stack, so unmatched close tags are ignored. Otherwise the popped
    /// draft is added to the next inline down or, at the bottom, to the builder.
    /// </summary>
    internal void PopInline()
    {
        if (_inlineStack.Count == 0)
        {
            return;
        }

        var entry = _inlineStack.Pop();
        AddInlineToCurrent(entry.Inline);
    }

    /// <summary>
    /// This target rule is shared by line breaks, images and popped inlines: they go to the
    /// innermost open inline when there is one, and otherwise to the builder's current paragraph.
    /// </summary>
    private void AddInlineToCurrent(InlineDraft inline)
    {
        if (_inlineStack.Count > 0)
        {
            _inlineStack.Peek().Inline.Inlines.Add(inline);
        }
        else
        {
            _builder.AddInline(inline);
        }
    }

    /// <summary>
    /// Inside an inline, text becomes a RunInlineDraft with default formatting and is copied to a
    /// string. At top level the memory goes to the builder with InlineFormatting.Default.
    /// </summary>
    private void AddTextRun(ReadOnlyMemory<char> text)
    {
        if (_inlineStack.Count > 0)
        {
            _inlineStack.Peek().Inline.Inlines.Add(
                new RunInlineDraft(text.ToString(), default(InlineFormatting), default(TextElementFormatting)));
        }
        else
        {
            _builder.AddRun(text, InlineFormatting.Default);
        }
    }

    /// <summary>
    /// Pops every open inline so that each is attached to its parent, and the outermost reaches the
    /// builder last.
    /// </summary>
    private void FlushInlineStack()
    {
        while (_inlineStack.Count > 0)
        {
            PopInline();
        }
    }

    /// <summary>
    /// Adds a paragraph to the builder only when none is pending; repeated calls while one is open
    /// do nothing.
    /// </summary>
    internal void EnsureParagraph()
    {
        if (!_hasPendingParagraph)
        {
            _builder.AddParagraph();
            _hasPendingParagraph = true;
        }
    }

    /// <summary>
    /// Flushes open inlines before marking the paragraph closed, so their content lands in the
    /// paragraph where they started. When no paragraph is pending, the inline stack is left
    /// untouched.
    /// </summary>
    internal void EndParagraph()
    {
        if (_hasPendingParagraph)
        {
            FlushInlineStack();
            _hasPendingParagraph = false;
        }
    }

    /// <summary>
    /// Same effect as a text token inside pre: the text is added without whitespace collapsing,
    /// opening a paragraph if needed.
    /// </summary>
    internal void AppendText(string text)
    {
        EnsureParagraph();
        AddTextRun(text.AsMemory());
    }

    internal void AppendLineBreak()
    {
        EnsureParagraph();
        AddInlineToCurrent(new LineBreakInlineDraft(isHard: true));
    }

    /// <summary>
    /// Emits the End call for each container still open at the end of input, innermost first.
    /// Paragraph, pre, list-item and table-section scopes need none because the paragraph was
    /// already ended.
    /// </summary>
    private void CloseBlockScopes()
    {
        while (_blockStack.Count > 0)
        {
            var scope = _blockStack.Pop();
            switch (scope.Kind)
            {
                case BlockScopeKind.Section:
                    _builder.EndSection();
                    break;
                case BlockScopeKind.List:
                    _builder.EndList();
                    break;
                case BlockScopeKind.Table:
                    _builder.EndTable();
                    break;
                case BlockScopeKind.TableRow:
                    _builder.EndTableRow();
                    break;
                case BlockScopeKind.TableCell:
                    _builder.EndTableCell();
                    break;
            }
        }
    }

    /// <summary>
    /// Linear scan of the open scopes by exact lowercase name.
    /// </summary>
    private bool HasBlockScope(string tagName)
    {
        foreach (var scope in _blockStack)
        {
            if (scope.TagName == tagName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first run of characters up to whitespace, '&gt;' or '/'; an empty result makes
    /// the callers ignore the tag.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void ExtractTagName(ReadOnlySpan<char> tag, out ReadOnlySpan<char> tagName)
    {
        var start = 0;
        // Leading whitespace is skipped first, so ' p class=x' yields 'p'.
        while (start < tag.Length && char.IsWhiteSpace(tag[start]))
        {
            start++;
        }

        var end = start;
        while (end < tag.Length)
        {
            var ch = tag[end];
            if (char.IsWhiteSpace(ch) || ch is '>' or '/')
            {
                break;
            }

            end++;
        }

        tagName = tag.Slice(start, end - start);
    }

    /// <summary>
    /// Document-structure tags are ignored on open and on close. Only the tag itself is dropped, so
    /// text between such tags, a title's for instance, is processed like any other text.
    /// </summary>
    private static bool IsStructuralTag(ReadOnlySpan<char> tagName)
    {
        return tagName.Equals("html".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || tagName.Equals("head".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || tagName.Equals("body".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || tagName.Equals("title".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || tagName.Equals("meta".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || tagName.Equals("link".AsSpan(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Elements whose whole content, nested tags included, is dropped.
    /// </summary>
    private static bool IsSkippedTag(ReadOnlySpan<char> tagName)
    {
        return tagName.Equals("script".AsSpan(), StringComparison.OrdinalIgnoreCase)
            || tagName.Equals("style".AsSpan(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns the value of the first attribute whose name matches case-insensitively, or null when
    /// none does. Only attributes that fit in the 16-range buffer are examined.
    /// </summary>
    private static string? GetAttributeValue(ReadOnlySpan<char> tag, string attributeName)
    {
        Span<HtmlAttributeRange> ranges = stackalloc HtmlAttributeRange[16];
        var count = HtmlParser.ParseAttributes(tag, out _, ranges);
        for (var i = 0; i < count; i++)
        {
            var range = ranges[i];
            if (tag.Slice(range.NameStart, range.NameLength).Equals(attributeName.AsSpan(), StringComparison.OrdinalIgnoreCase))
            {
                return tag.Slice(range.ValueStart, range.ValueLength).ToString();
            }
        }

        return null;
    }

    /// <summary>
    /// Parses a span's style declarations, each written as 'property: value' and separated by ';'.
    /// Declarations without a colon and unknown properties are skipped, and a later declaration
    /// overwrites an earlier one for the same property.
    /// </summary>
    private static (InlineFormatting Formatting, TextElementFormatting TextElementFormatting) ParseSpanStyle(string style)
    {
        var formatting = default(InlineFormatting);
        var tef = default(TextElementFormatting);
        UnderlineStyle? explicitStyle = null;

        foreach (var decl in style.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var colonIdx = decl.IndexOf(':');
            if (colonIdx < 0)
            {
                continue;
            }

            var prop = decl.AsSpan(0, colonIdx).Trim();
            var val = decl.AsSpan(colonIdx + 1).Trim();

            // Only bold, 700, 800 and 900 set bold, and only normal and 400 set normal; other
            // weights such as 600 leave the weight unset.
            if (prop.Equals("font-weight".AsSpan(), StringComparison.OrdinalIgnoreCase))
            {
                if (val.Equals("bold".AsSpan(), StringComparison.OrdinalIgnoreCase)
                    || val.Equals("700".AsSpan(), StringComparison.OrdinalIgnoreCase)
                    || val.Equals("800".AsSpan(), StringComparison.OrdinalIgnoreCase)
                    || val.Equals("900".AsSpan(), StringComparison.OrdinalIgnoreCase))
                {
                    tef = tef with { FontWeight = FontWeight.Bold };
                }
                else if (val.Equals("normal".AsSpan(), StringComparison.OrdinalIgnoreCase)
                         || val.Equals("400".AsSpan(), StringComparison.OrdinalIgnoreCase))
                {
                    tef = tef with { FontWeight = FontWeight.Normal };
                }
            }
            else if (prop.Equals("font-style".AsSpan(), StringComparison.OrdinalIgnoreCase))
            {
                if (val.Equals("italic".AsSpan(), StringComparison.OrdinalIgnoreCase)
                    || val.Equals("oblique".AsSpan(), StringComparison.OrdinalIgnoreCase))
                {
                    tef = tef with { FontStyle = FontStyle.Italic };
                }
                else if (val.Equals("normal".AsSpan(), StringComparison.OrdinalIgnoreCase))
                {
                    tef = tef with { FontStyle = FontStyle.Normal };
                }
            }
            else if (prop.Equals("font-size".AsSpan(), StringComparison.OrdinalIgnoreCase))
            {
                if (TryParseCssLength(val, out var sizePx))
                {
                    tef = tef with { FontSize = sizePx };
                }
            }
            else if (prop.Equals("font-family".AsSpan(), StringComparison.OrdinalIgnoreCase))
            {
                // Quote characters are trimmed from both ends of the whole value, not from each
                // family name.
                tef = tef with { FontFamily = val.ToString().Trim('"', '\'') };
            }
            else if (prop.Equals("color".AsSpan(), StringComparison.OrdinalIgnoreCase))
            {
                if (TryParseCssColor(val, out var argb))
                {
                    tef = tef with { ForegroundArgb = argb };
                }
            }
            else if (prop.Equals("background-color".AsSpan(), StringComparison.OrdinalIgnoreCase)
                     || prop.Equals("background".AsSpan(), StringComparison.OrdinalIgnoreCase))
            {
                // background is used only when its whole value parses as a colour, so a shorthand
                // with more words is ignored.
                if (TryParseCssColor(val, out var bgArgb))
                {
                    tef = tef with { BackgroundArgb = bgArgb };
                }
            }
            else if (prop.Equals("text-decoration".AsSpan(), StringComparison.OrdinalIgnoreCase))
            {
                // Flags accumulate across text-decoration declarations, and 'underline
                // line-through' sets both. A line style keyword anywhere in the value, as in
                // 'underline wavy', is remembered separately.
                var existing = formatting.TextDecorations ?? TextDecorationFlags.None;
                if (val.Contains("underline".AsSpan(), StringComparison.OrdinalIgnoreCase))
                {
                    existing |= TextDecorationFlags.Underline;
                }
                if (val.Contains("line-through".AsSpan(), StringComparison.OrdinalIgnoreCase))
                {
                    existing |= TextDecorationFlags.Strikethrough;
                }
                if (existing != TextDecorationFlags.None)
                {
                    formatting = formatting with { TextDecorations = existing };
                }
                if (TryParseCssUnderlineStyle(val, out var underlineStyle))
                {
                    explicitStyle = underlineStyle;
                }
            }
            else if (prop.Equals("text-decoration-style".AsSpan(), StringComparison.OrdinalIgnoreCase)
                     && TryParseCssUnderlineStyle(val, out var decorationStyle))
            {
                explicitStyle = decorationStyle;
            }
        }

        // The remembered style is applied only when an underline flag is set at the end, so
        // declaration order does not matter. 'text-decoration-style: dotted; text-decoration:
        // underline' still gives a dotted underline, while a style with no underline is dropped.
        if (explicitStyle is not null && formatting.HasUnderline)
        {
            formatting = formatting with { UnderlineStyle = explicitStyle };
        }

        return (formatting, tef);
    }

    /// <summary>
    /// Scans whitespace-separated words and returns the first that is a line style keyword, so
    /// 'underline dotted red' gives Dotted. Returns false with Automatic when no word matches.
    /// </summary>
    private static bool TryParseCssUnderlineStyle(ReadOnlySpan<char> value, out UnderlineStyle style)
    {
        var s = 0;
        while (s < value.Length)
        {
            while (s < value.Length && char.IsWhiteSpace(value[s]))
            {
                s++;
            }

            var end = s;
            while (end < value.Length && !char.IsWhiteSpace(value[end]))
            {
                end++;
            }

            if (end > s && TryParseCssUnderlineStyleKeyword(value.Slice(s, end - s), out style))
            {
                return true;
            }

            s = end;
        }

        style = UnderlineStyle.Automatic;
        return false;
    }

    /// <summary>
    /// Maps CSS line style keywords to UnderlineStyle, with dashed becoming Dash.
    /// </summary>
    private static bool TryParseCssUnderlineStyleKeyword(ReadOnlySpan<char> value, out UnderlineStyle style)
    {
        if (value.Equals("solid".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            style = UnderlineStyle.Solid;
            return true;
        }

        if (value.Equals("double".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            style = UnderlineStyle.Double;
            return true;
        }

        if (value.Equals("dotted".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            style = UnderlineStyle.Dotted;
            return true;
        }

        if (value.Equals("dashed".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            style = UnderlineStyle.Dash;
            return true;
        }

        if (value.Equals("wavy".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            style = UnderlineStyle.Wavy;
            return true;
        }

        style = UnderlineStyle.Automatic;
        return false;
    }

    /// <summary>
    /// Block formatting from the style attribute is set on the paragraph the caller has just added.
    /// </summary>
    private void ApplyParagraphStyle(ReadOnlySpan<char> tag)
    {
        if (TryParseStyleBlockFormatting(tag, out var bf))
        {
            _builder.SetParagraphFormatting(bf);
        }
    }

    /// <summary>
    /// Passes every block setting the style yields, not only alignment, to the paragraph the cell
    /// will open.
    /// </summary>
    private void ApplyCellAlignment(ReadOnlySpan<char> tag)
    {
        if (TryParseStyleBlockFormatting(tag, out var bf))
        {
            _builder.SetPendingParagraphFormatting(bf);
        }
    }

    /// <summary>
    /// Parses text alignment, page break hints and widow control from a style attribute. Returns
    /// true only when at least one recognised value is found; a style with nothing recognised
    /// returns false with default formatting.
    /// </summary>
    private static bool TryParseStyleBlockFormatting(ReadOnlySpan<char> tag, out BlockFormatting blockFormatting)
    {
        blockFormatting = default;
        var style = GetAttributeValue(tag, "style");
        if (style is null)
        {
            return false;
        }

        var bf = default(BlockFormatting);
        var found = false;

        foreach (var decl in style.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var colonIdx = decl.IndexOf(':');
            if (colonIdx < 0)
            {
                continue;
            }

            var prop = decl.AsSpan(0, colonIdx).Trim();
            var val = decl.AsSpan(colonIdx + 1).Trim();

            // Unrecognised alignments such as 'start' leave the alignment unset.
            if (prop.Equals("text-align".AsSpan(), StringComparison.OrdinalIgnoreCase))
            {
                if (val.Equals("center".AsSpan(), StringComparison.OrdinalIgnoreCase))
                {
                    bf = bf with { TextAlignment = TextAlignment.Center }; found = true;
                }
                else if (val.Equals("right".AsSpan(), StringComparison.OrdinalIgnoreCase))
                {
                    bf = bf with { TextAlignment = TextAlignment.Right }; found = true;
                }
                else if (val.Equals("justify".AsSpan(), StringComparison.OrdinalIgnoreCase))
                {
                    bf = bf with { TextAlignment = TextAlignment.Justify }; found = true;
                }
                else if (val.Equals("left".AsSpan(), StringComparison.OrdinalIgnoreCase))
                {
                    bf = bf with { TextAlignment = TextAlignment.Left }; found = true;
                }
            }
            else if (prop.Equals("break-before".AsSpan(), StringComparison.OrdinalIgnoreCase)
                     || prop.Equals("page-break-before".AsSpan(), StringComparison.OrdinalIgnoreCase))
            {
                // Both the break-before and page-break-before property names are accepted, with
                // page, always, left and right all meaning a page break before the block.
                if (val.Equals("page".AsSpan(), StringComparison.OrdinalIgnoreCase)
                    || val.Equals("always".AsSpan(), StringComparison.OrdinalIgnoreCase)
                    || val.Equals("left".AsSpan(), StringComparison.OrdinalIgnoreCase)
                    || val.Equals("right".AsSpan(), StringComparison.OrdinalIgnoreCase))
                {
                    bf = bf with { PageBreakBefore = true };
                    found = true;
                }
            }
            else if (prop.Equals("break-inside".AsSpan(), StringComparison.OrdinalIgnoreCase)
                     || prop.Equals("page-break-inside".AsSpan(), StringComparison.OrdinalIgnoreCase))
            {
                // avoid and avoid-page inside the block keep its lines together; avoid after the
                // block keeps it with the next one.
                if (val.Equals("avoid".AsSpan(), StringComparison.OrdinalIgnoreCase)
                    || val.Equals("avoid-page".AsSpan(), StringComparison.OrdinalIgnoreCase))
                {
                    bf = bf with { KeepTogether = true };
                    found = true;
                }
            }
            else if (prop.Equals("break-after".AsSpan(), StringComparison.OrdinalIgnoreCase)
                     || prop.Equals("page-break-after".AsSpan(), StringComparison.OrdinalIgnoreCase))
            {
                if (val.Equals("avoid".AsSpan(), StringComparison.OrdinalIgnoreCase)
                    || val.Equals("avoid-page".AsSpan(), StringComparison.OrdinalIgnoreCase))
                {
                    bf = bf with { KeepWithNext = true };
                    found = true;
                }
            }
            else if ((prop.Equals("orphans".AsSpan(), StringComparison.OrdinalIgnoreCase)
                      || prop.Equals("widows".AsSpan(), StringComparison.OrdinalIgnoreCase))
                     && int.TryParse(val, out var lines))
            {
                // orphans and widows share one flag, which stays true only while every parsed
                // count is 2 or more, since a false from an earlier declaration is never turned
                // back. 'orphans: 3; widows: 1' ends false.
                var shouldControl = lines >= 2 && bf.WidowControl != false;
                bf = bf with { WidowControl = shouldControl };
                found = true;
            }
        }

        blockFormatting = bf;
        return found;
    }

    /// <summary>
    /// Reads padding-left and margin-left from a list's style and sets them as left-only thickness
    /// on the list that was just started. When neither parses, the builder is not called.
    /// </summary>
    private void ApplyListStyle(ReadOnlySpan<char> tag)
    {
        var style = GetAttributeValue(tag, "style");
        if (style is null)
        {
            return;
        }

        double? paddingPx = null;
        double? marginPx = null;

        foreach (var decl in style.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var colonIdx = decl.IndexOf(':');
            if (colonIdx < 0)
            {
                continue;
            }

            var prop = decl.AsSpan(0, colonIdx).Trim();
            var val = decl.AsSpan(colonIdx + 1).Trim();

            if (prop.Equals("padding-left".AsSpan(), StringComparison.OrdinalIgnoreCase)
                && TryParsePxValue(val, out var px))
            {
                paddingPx = px;
            }
            else if (prop.Equals("margin-left".AsSpan(), StringComparison.OrdinalIgnoreCase)
                     && TryParsePxValue(val, out var mpx))
            {
                marginPx = mpx;
            }
        }

        if (paddingPx is null && marginPx is null)
        {
            return;
        }

        var bf = default(BlockFormatting);
        if (paddingPx is { } pLeft)
        {
            bf = bf with { Padding = new Thickness(pLeft, 0, 0, 0) };
        }
        if (marginPx is { } mLeft)
        {
            bf = bf with { Margin = new Thickness(mLeft, 0, 0, 0) };
        }

        _builder.SetListBlockFormatting(bf);
    }

    /// <summary>
    /// Forwards to TryParseCssLength, so pt, em and unitless values are accepted as well as px.
    /// </summary>
    private static bool TryParsePxValue(ReadOnlySpan<char> value, out double pixels)
    {
        return TryParseCssLength(value, out pixels);
    }

    /// <summary>
    /// Converts a CSS length to pixels: px is taken as is, pt is multiplied by 96 / 72 (12pt gives
    /// 16), em by 14 (1.5em gives 21), and a bare number is taken as pixels. Parsing uses the
    /// invariant culture, so the decimal separator is '.', and percentages fail.
    /// </summary>
    private static bool TryParseCssLength(ReadOnlySpan<char> value, out double pixels)
    {
        pixels = 0;
        if (value.EndsWith("px".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            return double.TryParse(
                value[..^2].Trim(),
                NumberStyles.Float,
                CultureInfo.InvariantCulture,
                out pixels);
        }

        // A pt or em suffix whose number does not parse falls through to the final bare-number
        // parse, which then fails on the suffix.
        if (value.EndsWith("pt".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            if (double.TryParse(
                    value[..^2].Trim(),
                    NumberStyles.Float,
                    CultureInfo.InvariantCulture,
                    out var pt))
            {
                pixels = pt * 96.0 / 72.0;
                return true;
            }
        }

        if (value.EndsWith("em".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            if (double.TryParse(
                    value[..^2].Trim(),
                    NumberStyles.Float,
                    CultureInfo.InvariantCulture,
                    out var em))
            {
                pixels = em * 14.0;
                return true;
            }
        }

        return double.TryParse(
            value.Trim(),
            NumberStyles.Float,
            CultureInfo.InvariantCulture,
            out pixels);
    }

    /// <summary>
    /// Accepts #rgb, #rrggbb and rgb(r, g, b) with components from 0 to 255 and produces an opaque
    /// ARGB value. Named colours, rgba and other forms return false.
    /// </summary>
    private static bool TryParseCssColor(ReadOnlySpan<char> value, out uint argb)
    {
        argb = 0;
        if (value.Length > 0 && value[0] == '#')
        {
            var hex = value[1..];
            // Each short digit is doubled into a full byte, so '#f80' gives 0xFFFF8800.
            if (hex.Length == 3)
            {
                var r = HexDigit(hex[0]);
                var g = HexDigit(hex[1]);
                var b = HexDigit(hex[2]);
                if (r > 15 || g > 15 || b > 15)
                {
                    return false;
                }

                argb = 0xFF000000u
                       | ((r << 4 | r) << 16)
                       | ((g << 4 | g) << 8)
                       | (b << 4 | b);
                return true;
            }

            // Six digits are shifted in one nibble at a time, and the alpha byte is then ORed in.
            if (hex.Length == 6)
            {
                var v = 0u;
                for (var i = 0; i < 6; i++)
                {
                    var d = HexDigit(hex[i]);
                    if (d > 15)
                    {
                        return false;
                    }

                    v = (v << 4) | d;
                }

                argb = 0xFF000000u | v;
                return true;
            }

            return false;
        }

        if (value.StartsWith("rgb(".AsSpan(), StringComparison.OrdinalIgnoreCase)
            && value.EndsWith(")".AsSpan()))
        {
            var inner = value[4..^1];
            Span<Range> parts = stackalloc Range[4];
            // Exactly three comma-separated parts are required, and a fourth part makes the count
            // 4 and fails. byte.TryParse rejects negative values and values over 255, so 'rgb(10,
            // 20, 30)' gives 0xFF0A141E.
            if (inner.Split(parts, ',') == 3)
            {
                if (byte.TryParse(inner[parts[0]].Trim(), out var r)
                    && byte.TryParse(inner[parts[1]].Trim(), out var g)
                    && byte.TryParse(inner[parts[2]].Trim(), out var b))
                {
                    argb = 0xFF000000u | ((uint)r << 16) | ((uint)g << 8) | b;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the value of a hex digit, or uint.MaxValue for any other character, so callers can
    /// reject with a single greater-than-15 check. The unsigned subtraction wraps characters below
    /// each range to large values.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static uint HexDigit(char c)
    {
        if ((uint)(c - '0') <= 9u) return (uint)(c - '0');
        if ((uint)(c - 'a') <= 5u) return (uint)(c - 'a') + 10u;
        if ((uint)(c - 'A') <= 5u) return (uint)(c - 'A') + 10u;
        return uint.MaxValue;
    }

    /// <summary>
    /// Images need a non-blank src. A base64 data URI is decoded into bytes, while any other src,
    /// including a data URI that fails to decode, becomes an image with no bytes, the default media
    /// type and the src kept as SourceUri.
    /// </summary>
    private void AddImageInline(ReadOnlySpan<char> tag)
    {
        var src = GetAttributeValue(tag, "src");
        if (string.IsNullOrWhiteSpace(src))
        {
            return;
        }

        var alt = GetAttributeValue(tag, "alt");
        var width = GetImageDimensionPx(tag, "width");
        var height = GetImageDimensionPx(tag, "height");

        if (TryParseDataUri(src, out var imageData, out var mediaType))
        {
            // A decoded image larger than the options' MaxImageBytes is dropped entirely; a null
            // limit means no size check.
            var maxBytes = _options.Document.MaxImageBytes;
            if (maxBytes is { } max && imageData.Length > max)
            {
                return;
            }

            var draft = new ImageInlineDraft(
                imageData,
                mediaType,
                widthPx: width,
                heightPx: height,
                alt: alt);
            EnsureParagraph();
            AddInlineToCurrent(draft);
            return;
        }

        var fallbackDraft = new ImageInlineDraft(
            ReadOnlyMemory<byte>.Empty,
            DefaultMediaType,
            widthPx: width,
            heightPx: height,
            alt: alt)
        {
            SourceUri = src,
        };

        EnsureParagraph();
        AddInlineToCurrent(fallbackDraft);
    }

    /// <summary>
    /// Takes the width or height from the attribute first and then from a style declaration of the
    /// same name, returning NaN when neither parses. width="100" gives 100 and style="width: 2em"
    /// gives 28.
    /// </summary>
    private static double GetImageDimensionPx(ReadOnlySpan<char> tag, string attributeName)
    {
        var attributeValue = GetAttributeValue(tag, attributeName);
        if (attributeValue is not null && TryParsePxValue(attributeValue.AsSpan().Trim(), out var px))
        {
            return px;
        }

        var styleValue = GetAttributeValue(tag, "style");
        if (styleValue is null)
        {
            return double.NaN;
        }

        foreach (var decl in styleValue.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var colonIdx = decl.IndexOf(':');
            if (colonIdx >= 0
                && decl.AsSpan(0, colonIdx).Trim().Equals(attributeName.AsSpan(), StringComparison.OrdinalIgnoreCase)
                && TryParsePxValue(decl.AsSpan(colonIdx + 1).Trim(), out var stylePx))
            {
                return stylePx;
            }
        }

        return double.NaN;
    }

    /// <summary>
    /// Only base64 data URIs succeed: for 'data:image/png;base64,' followed by a payload, the media
    /// type is 'image/png', and an empty type keeps the default.
    /// </summary>
    private static bool TryParseDataUri(string src, out ReadOnlyMemory<byte> imageData, out string mediaType)
    {
        imageData = ReadOnlyMemory<byte>.Empty;
        mediaType = DefaultMediaType;

        if (!src.StartsWith(DataUriPrefix, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // The first comma ends the metadata, and everything after it is the payload.
        var commaIdx = src.IndexOf(',');
        if (commaIdx < 0)
        {
            return false;
        }

        var metadata = src.AsSpan(DataUriPrefix.Length, commaIdx - DataUriPrefix.Length).Trim();
        if (!metadata.EndsWith(";base64".AsSpan(), StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // Removing ';base64' and the surrounding whitespace leaves the media type.
        var mime = metadata[..^";base64".Length].Trim();
        try
        {
            // Convert.FromBase64String throws FormatException on a malformed payload, which is
            // turned into a false result here.
            imageData = Convert.FromBase64String(src[(commaIdx + 1)..]);
        }
        catch (FormatException)
        {
            return false;
        }

        if (!mime.IsEmpty)
        {
            mediaType = mime.ToString();
        }

        return true;
    }
}
