/*
 * Base for nodes that lay out and draw one rich-text element. Measure and arrange wrap the
 * subclass's MeasureContent and ArrangeContent in border and padding, and both stop doing work
 * once the node is detached. Padding, border, corner radius and margin are reloaded from the
 * element when the text node changes, on Refresh and on ResetRendering. Render draws an optional
 * page-break marker, then the background and border, using per-edge fragment borders when the
 * block's decoration asks for them. A parent container sets the sibling links, NodeIndex and
 * TextView, and CreateNodeForElement picks the concrete node type through a per-kind handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using Avalonia.Animation;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Utils;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Logging;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.VisualTree;

namespace Avalonia.Controls.Documents.Primitives.DocumentNodes;

public abstract class DocumentNode : InputElement
{
    /// <summary>
    /// Four units on, three off; used for the page-break marker line.
    /// </summary>
    private static readonly ImmutableDashStyle ParagraphBreakMarkerDash = new(new[] { 4.0, 3.0 }, 0);

    private BorderRenderHelper? _borderRenderer;
    /// <summary>
    /// Supplies ContentLength and the ownership test for empty nodes; assign through
    /// TextNodeReference so the change is handled.
    /// </summary>
    private TextNode? _textNode;
    private LayoutOwner? _layoutOwner;
    private DocumentNode? _previousSibling;
    private DocumentNode? _nextSibling;

    /// <summary>
    /// <b>Do not use.</b> Internal field for use by derived classes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected Rect _contentRect;

    private bool _isDetached;
    
    protected abstract Size MeasureContent(Size contentSize);
    protected abstract void ArrangeContent(Rect contentRect);

    public RichTextElement Element { get; }
    
    public ITextView? TextView { get; internal set; }

    internal int NodeIndex { get; set; }

    public DocumentNode? ParentNode => Parent as DocumentNode;

    internal DocumentNode? PreviousSiblingNode
    {
        get => _previousSibling;
        set => _previousSibling = value;
    }

    internal DocumentNode? NextSiblingNode
    {
        get => _nextSibling;
        set => _nextSibling = value;
    }

    /// <summary>
    /// Gets the size of the node's background.
    /// </summary>
    public Size BackgroundSize { get; private set; }

    protected Rect ContentRect
    {
        get => _contentRect;
        private set => _contentRect = value;
    }
    public Thickness Padding { get; protected set; }
    public Thickness BorderThickness { get; private set; }
    public IBrush? BorderBrush { get; private set; }
    public CornerRadius CornerRadius { get; private set; }
    /// <summary>
    /// Space that layout and caret geometry reserve for the border; it defaults to the drawn border
    /// thickness but can be overridden to differ.
    /// </summary>
    protected virtual Thickness LayoutBorderThickness => BorderThickness;

    /// <summary>
    /// The change handler runs only for a different reference, so reassigning the same node does
    /// not reset layout.
    /// </summary>
    internal TextNode? TextNodeReference
    {
        get => _textNode;
        set
        {
            if (_textNode != value)
            {
                _textNode = value;
                OnTextNodeChanged();
            }
        }
    }

    internal LayoutOwner? LayoutOwnerProperty => _layoutOwner;

    /// <summary>
    /// Assigning the same owner is a no-op; any other value invalidates measure through
    /// InvalidateLayout.
    /// </summary>
    internal void SetLayoutOwner(LayoutOwner? owner)
    {
        if (_layoutOwner == owner)
        {
            return;
        }

        _layoutOwner = owner;
        InvalidateLayout();
    }

    private protected virtual void InvalidateLayout()
    {
        InvalidateMeasure();
    }

    /// <summary>
    /// By default the node is one item spanning from top to top plus its desired height, with no
    /// alignment mode.
    /// </summary>
    internal virtual void ArrangeInto(LineArrangeContext context, double top)
    {
        context.AddItem(top, top + DesiredSize.Height, 0, default(LineAlignmentMode?));
    }

    /// <summary>
    /// Uses the materialized footnote reference's id. Failing that it uses the pending snapshot's
    /// id, and it returns 0 when neither is available.
    /// </summary>
    private protected static int GetNoteId(TextNode node)
    {
        if (node.Materialize() is not RichFootnoteReference reference)
        {
            return (node.GetPendingSnapshot() as FootnoteReferenceSnapshotNode)?.NoteId ?? 0;
        }

        return reference.NoteId;
    }

    /// <summary>
    /// Sum of top margin, layout border and padding; for example 2 + 1 + 3 gives 6.
    /// </summary>
    internal double ContentOffsetTop => Margin.Top + LayoutBorderThickness.Top + Padding.Top;

    public virtual TextPointer? ContentStart => Element?.ContentStart;
    public virtual TextPointer? ContentEnd => Element?.ContentEnd;
    public TextRange? ContentRange
    {
        get
        {
            var start = ContentStart;
            var end = ContentEnd;
            if (start is null || end is null)
            {
                return null;
            }

            return new TextRange(start, end);
        }
    }

    internal virtual TextDocument? Document => Element?.TextDocument;

    /// <summary>
    /// The nearest enclosing nested document with an active page context wins, giving PageCount for
    /// that kind and the page number otherwise. Without one it falls back to the text view, and the
    /// result is null if that is not a TextViewBase.
    /// </summary>
    internal int? GetPageNumber(PageNumberFieldKind kind)
    {
        for (DocumentNode? node = this; node is not null; node = node.ParentNode)
        {
            if (node is NestedDocumentNode { ActivePageContext: { } context })
            {
                return kind == PageNumberFieldKind.PageCount ? context.PageCount : context.PageNumber;
            }
        }

        return (TextView as TextViewBase)?.GetPageNumberField(kind);
    }

    public int ContentLength
    {
        get
        {
            var node = _textNode;
            if (node == null)
            {
                return 0;
            }

            return node.Span.Length;
        }
    }

    /// <summary>
    /// A null element throws immediately.
    /// </summary>
    protected internal DocumentNode(RichTextElement element)
    {
        Element = element ?? throw new ArgumentNullException(nameof(element));
    }

    /// <summary>
    /// Leaves Element unset, which is why Element is read with null checks throughout.
    /// </summary>
    private protected DocumentNode()
    {
    }

    public virtual IEnumerable<Rect> GetSelectionRects(TextRange selection)
    {
        yield break;
    }

    public virtual IEnumerable<string> GetSelectionText(TextRange selection)
    {
        yield break;
    }

    /// <summary>
    /// p is in the parent's space and is shifted into local space; with Bounds at (10, 20), p (15,
    /// 25) becomes (5, 5).
    /// </summary>
    public virtual TextPointer? HitTestPoint(Point p)
    {
        var bounds = Bounds;
        if (!bounds.Contains(p))
        {
            return null;
        }

        var localPoint = p - bounds.Position;
        return HitTestOffset(localPoint);
    }

    /// <summary>
    /// Zero-width caret rect at the content origin, and direction is not used. Its height is
    /// DesiredSize.Height minus margins and the vertical border and padding; for example 40 - 2 - 2
    /// - 3 - 3 gives 30.
    /// </summary>
    public virtual Rect? GetRectFromTextPointer(TextPointer position, LogicalDirection direction)
    {
        if (!ContentContainsPosition(position))
        {
            return null;
        }

        var pad = ThicknessExtensions.Sum(new[] { LayoutBorderThickness, Padding });

        return new Rect(pad.Left, pad.Top, 0d, DesiredSize.Height - Margin.Top - Margin.Bottom - pad.Top - pad.Bottom);
    }

    internal virtual double GetMiddleOffset()
    {
        return Bounds.Height * 0.5;
    }
    
    internal virtual double GetZeroOffset()
    {
        return 0;
    }

    internal virtual double GetContentTopOffset()
    {
        return LayoutBorderThickness.Top + Padding.Top;
    }

    /// <summary>
    /// Both ends are inclusive, so a 5..12 range accepts 5 and 12. For an empty node an equal
    /// offset is not enough, so several empty nodes at one offset do not all claim it.
    /// </summary>
    protected bool ContentContainsPosition(TextPointer position)
    {
        var contentStart = ContentStart;
        var contentEnd = ContentEnd;

        if (contentStart == null || contentEnd == null)
        {
            return false;
        }

        var offset = position.Offset;
        var startOffset = contentStart.Offset;
        var endOffset = contentEnd.Offset;

        // Empty node: the position only belongs to it when its text node lies on the
        // position's node chain.
        if (startOffset == endOffset)
        {
            return offset == startOffset && IsAncestorOrSelf(position.Node, _textNode);
        }

        if (offset < startOffset || offset > endOffset)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Walks Parent links up from node; a null ancestor or null node gives false.
    /// </summary>
    private protected static bool IsAncestorOrSelf(TextNode? node, TextNode? ancestor)
    {
        if (ancestor is null)
        {
            return false;
        }

        for (TextNode? candidateNode = node; candidateNode is not null; candidateNode = candidateNode.Parent)
        {
            if (ReferenceEquals(candidateNode, ancestor))
            {
                return true;
            }
        }

        return false;
    }

    public virtual TextLineInfo? GetLineFromPosition(TextPointer position)
    {
        return null;
    }
    
    public virtual IEnumerable<TextLineInfo> GetLines()
    {
        yield break;
    }
    
    public override void Render(DrawingContext context)
    {
        RenderBlockBoxHeaderMarker(context);

        IBrush? background = null;

        var element = Element;
        if (element is not null)
        {
            background = element.Background;
        }

        var backgroundSize = BackgroundSize;
        var borderThickness = BorderThickness;
        var borderBrush = BorderBrush;
        var cornerRadius = CornerRadius;

        // Borders need both a nonzero thickness and a brush; otherwise only the background is
        // filled, as a rounded rect of BackgroundSize.
        if (borderThickness != default && borderBrush is not null)
        {
            if (element is Block block)
            {
                var decoration = block.GetValue(Block.BlockDecorationInfoProperty);
                if (decoration.HasValue && decoration.Value.NeedsCustomBorderRendering)
                {
                    // The fragment path replaces the standard border renderer entirely for this
                    // draw.
                    RenderFragmentBorder(context, backgroundSize, borderThickness, borderBrush, background, cornerRadius, decoration.Value);
                    return;
                }
            }

            _borderRenderer ??= new BorderRenderHelper();
            _borderRenderer.Render(context, backgroundSize, borderThickness, cornerRadius,
                BackgroundSizing.InnerBorderEdge, background, borderBrush, default);
        }
        else if (background is not null)
        {
            context.DrawRectangle(background, null, new RoundedRect(new Rect(0, 0, backgroundSize.Width, backgroundSize.Height), cornerRadius));
        }
    }

    /// <summary>
    /// Draws only for a block that breaks the page before it, in a TextViewBase that shows markers
    /// and has a marker brush. It skips widths under 1 and places the line at y 0.5 so a 1-pixel
    /// pen covers the top pixel row.
    /// </summary>
    private void RenderBlockBoxHeaderMarker(DrawingContext context)
    {
        if (Element is not Block { BreakPageBefore: true })
        {
            return;
        }

        var textView = TextView as TextViewBase;
        if (textView?.ShowPageBreakMarkers != true
            || textView.PageBreakMarkerBrush is not { } color)
        {
            return;
        }

        var width = Bounds.Width;
        if (width < 1)
        {
            return;
        }

        var pen = new Pen(color, 1, ParagraphBreakMarkerDash);

        context.DrawLine(pen, new Point(0, 0.5), new Point(width, 0.5));
    }

    /// <summary>
    /// The background fills the strip inside all four borders with square corners; cornerRadius is
    /// not used here. Each edge is a full-length line, so lines overlap at the corners.
    /// </summary>
    private static void RenderFragmentBorder(DrawingContext context, Size availableSize,
        Thickness borderThickness, IBrush borderBrush, IBrush? backgroundBrush,
        CornerRadius cornerRadius, BlockDecorationInfo decoration)
    {
        var stripRect = new Rect(borderThickness.Left, borderThickness.Top,
            availableSize.Width - borderThickness.Left - borderThickness.Right,
            availableSize.Height - borderThickness.Top - borderThickness.Bottom);

        if (backgroundBrush != null && stripRect.Width > 0 && stripRect.Height > 0)
        {
            context.DrawRectangle(backgroundBrush, null,
                new Rect(stripRect.X, stripRect.Y, stripRect.Width, stripRect.Height),
                0.0, 0.0,
                default);
        }

        // Each edge is drawn as a single line centred on its border strip, with its own
        // colour (falling back to the border brush) and line style.
        if (borderThickness.Left > 0)
        {
            var brush = decoration.LeftColorArgb is { } leftArgb
                ? new SolidColorBrush(Color.FromUInt32(leftArgb), 1)
                : borderBrush;
            var pen = CreateFragmentPen(brush, borderThickness.Left, decoration.LeftStyle);
            // Centring the line on its strip keeps the pen inside the node; a left thickness of 4
            // draws at x 2.
            var x = borderThickness.Left * 0.5;
            context.DrawLine(pen, new Point(x, 0), new Point(x, availableSize.Height));
        }

        if (borderThickness.Top > 0)
        {
            var brush = decoration.TopColorArgb is { } topArgb
                ? new SolidColorBrush(Color.FromUInt32(topArgb), 1)
                : borderBrush;
            var pen = CreateFragmentPen(brush, borderThickness.Top, decoration.TopStyle);
            var y = borderThickness.Top * 0.5;
            context.DrawLine(pen, new Point(0, y), new Point(availableSize.Width, y));
        }

        if (borderThickness.Right > 0)
        {
            var brush = decoration.RightColorArgb is { } rightArgb
                ? new SolidColorBrush(Color.FromUInt32(rightArgb), 1)
                : borderBrush;
            var pen = CreateFragmentPen(brush, borderThickness.Right, decoration.RightStyle);
            var half = borderThickness.Right * 0.5;
            context.DrawLine(pen, new Point(availableSize.Width - half, 0), new Point(availableSize.Width - half, availableSize.Height));
        }

        if (borderThickness.Bottom > 0)
        {
            var brush = decoration.BottomColorArgb is { } bottomArgb
                ? new SolidColorBrush(Color.FromUInt32(bottomArgb), 1)
                : borderBrush;
            var pen = CreateFragmentPen(brush, borderThickness.Bottom, decoration.BottomStyle);
            var half = borderThickness.Bottom * 0.5;
            context.DrawLine(pen, new Point(0, availableSize.Height - half), new Point(availableSize.Width, availableSize.Height - half));
        }
    }
    
    /// <summary>
    /// Styles without a dash mapping, solid included, get a null dash and draw a continuous line.
    /// </summary>
    private static Pen CreateFragmentPen(IBrush brush, double thickness, BorderLineStyle style)
    {
        IDashStyle? dashStyle = style switch
        {
            BorderLineStyle.Dotted => DashStyle.Dot,
            BorderLineStyle.Dashed => DashStyle.Dash,
            BorderLineStyle.DashDot => DashStyle.DashDot,
            BorderLineStyle.DashDotDot => DashStyle.DashDotDot,
            _ => null
        };
        
        return new Pen(brush, thickness, dashStyle);
    }

    /// <summary>
    /// Lets a derived node change the element's margin before it becomes this node's Margin.
    /// </summary>
    protected virtual Thickness CollapseMargin(Thickness margin) => margin;

    internal virtual TextPointer? HitTestOffset(Point p) => null;

    protected virtual void OnTextNodeChanged()
    {
        SetLayoutOwner(null);

        UpdateRenderingProperties();

        InvalidateMeasure();
    }

    /// <summary>
    /// Negative padding or border values are clamped to zero so Deflate and ArrangeOverride never
    /// see a negative inset.
    /// </summary>
    protected virtual void UpdateRenderingProperties()
    {
        var properties = RenderProperties.Create(Element);
        Padding = ThicknessExtensions.ClampNonNegative(properties.Padding);
        BorderThickness = ThicknessExtensions.ClampNonNegative(properties.BorderThickness);
        BorderBrush = properties.BorderBrush;
        CornerRadius = properties.CornerRadius;

        var margin = CollapseMargin(properties.Margin);
        Margin = margin;
    }

    /// <summary>
    /// Refreshes only for properties registered in PropertyValueStore with the Attached, Dirty or
    /// Locked flag; every other property is ignored.
    /// </summary>
    internal virtual void HandlePropertyChanged(AvaloniaPropertyChangedEventArgs args)
    {
        if (PropertyValueStore.TryGet(args.Property, out var flags))
        {
            if (flags is AttachmentFlags.Attached or AttachmentFlags.Dirty or AttachmentFlags.Locked)
            {
                Refresh();
            }
        }
    }

    internal virtual void Refresh()
    {
        UpdateRenderingProperties();
        InvalidateMeasure();
    }

    internal virtual void ResetRendering()
    {
        UpdateRenderingProperties();
        InvalidateMeasure();
    }

    /// <summary>
    /// Only this method sets IsDetached, and only to true, so measure returns zero and arrange does
    /// no content work from then on.
    /// </summary>
    internal virtual void Detach()
    {
        IsDetached = true;
    }

    internal bool IsDetached
    {
        get => _isDetached;
        private set => _isDetached = value;
    }
    
    /// <summary>
    /// If the control sits in a node that is already detached, that node is detached again before
    /// the parent is rechecked. The result is true only when the control then has no visual parent.
    /// Otherwise it is false, with a warning unless the control is an EmbeddedControl.
    /// </summary>
    private protected bool CanHostEmbeddedControl(Control child)
    {
        if (child.GetVisualParent() is DocumentNode existing
            && existing.IsDetached)
        {
            existing.Detach();
        }

        if (child.GetVisualParent() is null)
        {
            return true;
        }

        if (child is not EmbeddedControl)
        {
            Logger.TryGet(LogEventLevel.Warning, LogArea.Visual)
                ?.Log(this, "Embedded control {Control} is already hosted by another view; a control can only render in one view of a shared document.", child);
        }

        return false;
    }

    /// <summary>
    /// Content is measured inside border and padding. For example, width 200 with 3 on each side
    /// leaves 194, and content 150 by 20 gives a desired size of 156 by 24. The background is 200
    /// wide when it stretches and 156 otherwise, and it is rounded up under layout rounding.
    /// </summary>
    protected sealed override Size MeasureOverride(Size availableSize)
    {
        if (IsDetached)
        {
            return default;
        }

        var pad = ThicknessExtensions.Sum(new[] { LayoutBorderThickness, Padding });
        var contentAvailable = availableSize.Deflate(pad);
        var contentSize = MeasureContent(contentAvailable);

        var desiredSize = contentSize.Inflate(pad);

        var backgroundWidth = StretchBackgroundToAvailableWidth
            ? availableSize.Width
            : desiredSize.Width;
        BackgroundSize = new Size(backgroundWidth, desiredSize.Height);

        if (UseLayoutRounding)
        {
            BackgroundSize = LayoutHelper.RoundLayoutSizeUp(
                BackgroundSize, 1.0);
        }

        return desiredSize;
    }

    /// <summary>
    /// The content rect is inset by border and padding, with width and height clamped at zero when
    /// finalSize is smaller than the insets.
    /// </summary>
    protected sealed override Size ArrangeOverride(Size finalSize)
    {
        if (IsDetached)
        {
            return finalSize;
        }

        var pad = ThicknessExtensions.Sum(new[] { LayoutBorderThickness, Padding });

        ContentRect = new Rect(pad.Left, pad.Top,
            Math.Max(0, finalSize.Width - pad.Left - pad.Right),
            Math.Max(0, finalSize.Height - pad.Top - pad.Bottom));

        ArrangeContent(ContentRect);

        return finalSize;
    }

    /// <summary>
    /// The new node becomes a logical child of this node; whoever keeps it must remove it from
    /// LogicalChildren when done, as the container cleanup does.
    /// </summary>
    protected DocumentNode CreateFromElement(AvaloniaObject element)
    {
        DocumentNode child = CreateNodeForElement(element);

        LogicalChildren.Add(child);

        return child;
    }

    protected virtual bool StretchBackgroundToAvailableWidth => true;

    /// <summary>
    /// Throws NotSupportedException for a non-RichTextElement, for a kind without a handler, and
    /// for a handler that returns null.
    /// </summary>
    internal static DocumentNode CreateNodeForElement(AvaloniaObject element)
    {
        if (element is not RichTextElement richTextElement)
        {
            throw new NotSupportedException(
                $"Element type {element.GetType().Name} is not supported.");
        }

        var kind = TextNodeFactory.GetNodeKind(richTextElement);
        var handler = TextDocumentNodeKind.GetHandler(kind);
        if (handler is null)
        {
            throw new NotSupportedException(
                $"No handler registered for kind '{kind}'.");
        }

        return handler.CreateDocumentNode(richTextElement)
            ?? throw new NotSupportedException(
                $"Handler for kind '{kind}' returned null from CreateDocumentNode. " +
                $"Block-level kinds must return a DocumentNode.");
    }
}
