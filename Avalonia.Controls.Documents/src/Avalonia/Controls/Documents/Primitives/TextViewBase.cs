/*
 * Presents a flow document's top-level blocks as one virtualized, scrolling column. Only nodes
 * near the viewport become DocumentNode visuals inside the content host; the rest are counted
 * through a running-average height estimate. Scroll position is kept as an anchor: a top-level
 * index plus an offset inside that node. The IScrollable setter, BringIntoView and
 * EnsurePositionVisible only record pending deltas, absolute offsets or target indices, which
 * MeasureOverride consumes in RealizeViewport before ArrangeOverride lays nodes out from the
 * anchor. Document events re-align the node array and shift the anchor. Footnotes and the default
 * header and footer are measured as nested documents whose cached heights are added to the padding
 * around the content.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Metadata;
using Avalonia.Styling;
using Avalonia.Utilities;

namespace Avalonia.Controls.Documents.Primitives;

/// <summary>
/// Serves as a base class for controls that present a <see cref="FlowDocument"/> as a single,
/// virtualized, continuously scrolling column.
/// </summary>
[TemplatePart("PART_ContentHost", typeof(VirtualizingContentHost))]
public class TextViewBase : TemplatedControl, ITextView, ILogicalScrollable, IScrollable
{
    /// <summary>
    /// Defines the <see cref="Document"/> property.
    /// </summary>
    public static readonly StyledProperty<FlowDocument> DocumentProperty =
        AvaloniaProperty.Register<TextViewBase, FlowDocument>(
            nameof(Document));

    /// <summary>
    /// Defines the <see cref="PagePadding"/> property.
    /// </summary>
    public static readonly StyledProperty<Thickness> PagePaddingProperty =
        AvaloniaProperty.Register<TextViewBase, Thickness>(
            nameof(PagePadding));

    /// <summary>
    /// Defines the <see cref="ShowPageBounds"/> property.
    /// When true, renders a marker at the page content margin boundaries. Defaults to false.
    /// </summary>
    public static readonly StyledProperty<bool> ShowPageBoundsProperty =
        AvaloniaProperty.Register<TextViewBase, bool>(
            nameof(ShowPageBounds));

    /// <summary>
    /// Defines the <see cref="PageBoundsBrush"/> property.
    /// The brush used to render the page bounds marker when <see cref="ShowPageBounds"/> is true.
    /// Defaults to null, in which case no marker is drawn.
    /// </summary>
    public static readonly StyledProperty<IBrush> PageBoundsBrushProperty =
        AvaloniaProperty.Register<TextViewBase, IBrush>(
            nameof(PageBoundsBrush));

    /// <summary>
    /// Defines the <see cref="PageBreakMarkerBrush"/> property.
    /// The brush used to render the explicit page break marker of a <see cref="PageBreak"/> element.
    /// Defaults to null.
    /// </summary>
    public static readonly StyledProperty<IBrush> PageBreakMarkerBrushProperty =
        AvaloniaProperty.Register<TextViewBase, IBrush>(
            nameof(PageBreakMarkerBrush));

    /// <summary>
    /// Defines the <see cref="ShowPageBreakMarkers"/> property.
    /// When true, explicit <see cref="PageBreak"/> elements are rendered with a marker
    /// showing their location. Defaults to true.
    /// </summary>
    public static readonly StyledProperty<bool> ShowPageBreakMarkersProperty =
        AvaloniaProperty.Register<TextViewBase, bool>(
            nameof(ShowPageBreakMarkers), true);

    /// <summary>
    /// Defines the <see cref="ShowPageBandsInContinuousLayout"/> property.
    /// When true, renders the document's default header and footer bands at the top and bottom
    /// of the continuous document. Defaults to false.
    /// </summary>
    public static readonly StyledProperty<bool> ShowPageBandsInContinuousLayoutProperty =
        AvaloniaProperty.Register<TextViewBase, bool>(
            nameof(ShowPageBandsInContinuousLayout));

    /// <summary>
    /// Gets or sets the flow document rendered by this control.
    /// Default is null.
    /// </summary>
    [Content]
    public FlowDocument? Document
    {
        get => GetValue(DocumentProperty);
        set => SetValue(DocumentProperty, value);
    }

    /// <summary>
    /// Gets or sets the padding applied around the page content.
    /// Text flows within the padded area.
    /// </summary>
    public Thickness PagePadding
    {
        get => GetValue(PagePaddingProperty);
        set => SetValue(PagePaddingProperty, value);
    }

    /// <summary>
    /// Gets or sets whether to render a marker at the page content margin boundaries.
    /// Defaults to false.
    /// </summary>
    public bool ShowPageBounds
    {
        get => GetValue(ShowPageBoundsProperty);
        set => SetValue(ShowPageBoundsProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush used to render the page bounds marker.
    /// Defaults to null, in which case no marker is drawn.
    /// </summary>
    public IBrush? PageBoundsBrush
    {
        get => GetValue(PageBoundsBrushProperty);
        set => SetValue(PageBoundsBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush used to render the explicit page break marker.
    /// Defaults to null.
    /// </summary>
    public IBrush? PageBreakMarkerBrush
    {
        get => GetValue(PageBreakMarkerBrushProperty);
        set => SetValue(PageBreakMarkerBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets whether to render the document's default header and footer bands at the top
    /// and bottom of the continuous document. Defaults to false.
    /// </summary>
    public bool ShowPageBandsInContinuousLayout
    {
        get => GetValue(ShowPageBandsInContinuousLayoutProperty);
        set => SetValue(ShowPageBandsInContinuousLayoutProperty, value);
    }

    /// <summary>
    /// Gets or sets whether <see cref="PageBreak"/> elements are rendered with a marker
    /// showing their location. Defaults to true.
    /// </summary>
    public bool ShowPageBreakMarkers
    {
        get => GetValue(ShowPageBreakMarkersProperty);
        set => SetValue(ShowPageBreakMarkersProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="RequestedThemeVariant"/> property.
    /// </summary>
    public static readonly StyledProperty<ThemeVariant> RequestedThemeVariantProperty =
        ThemeVariantScope.RequestedThemeVariantProperty.AddOwner<TextViewBase>();

    /// <summary>
    /// Gets or sets a theme variant (e.g. Dark or Light) to force on for this TextViewBase subtree, even if the
    /// app-level theme is different.
    /// </summary>
    public ThemeVariant RequestedThemeVariant
    {
        get => GetValue(RequestedThemeVariantProperty);
        set => SetValue(RequestedThemeVariantProperty, value);
    }

    static TextViewBase()
    {
        // Replaces the inherited default, so every instance starts with a transparent, non-null
        // background rather than none.
        BackgroundProperty.OverrideDefaultValue<TextViewBase>(Brushes.Transparent);
    }

    // The number of nodes that are realized above the viewport, to improve smooth scrolling.
    private const int lOverscanLinesAbove = 3;

    // Initial estimate of a node height, used for the extent and offset estimates of nodes that
    // have not been measured yet. Replaced by the running average of measured nodes.
    private const double lInitialTextLineHeight = 24;

    // The number of nodes that are realized below the viewport, to improve smooth scrolling.
    private const int lOverscanLinesBelow = 3;

    // Space between the content and the first footnote, which holds the separator line.
    private const double lFootnoteSeparatorSpace = 12;

    /// <summary>
    /// Root of the active TextDocument. A block's index among the root's Children is also its slot
    /// in lLineNodes and the value stored in lAnchorIndex.
    /// </summary>
    private TextNode? lRootNode;
    // The document being presented.
    private TextDocument? lTextDocument;
    /// <summary>
    /// Realized nodes indexed by top-level child index, null where a block is not realized. The
    /// array is allocated with at least 16 slots and can be longer than lLinesCount, so loops are
    /// bounded by lLinesCount rather than by Length.
    /// </summary>
    private DocumentNode?[]? lLineNodes;
    private int lLinesCount;
    // The top-level node at the top of the viewport and the offset of the viewport top inside it.
    private int lAnchorIndex;
    /// <summary>
    /// Text node of the anchor block. It lets the anchor be found again by identity after children
    /// are inserted or removed before it.
    /// </summary>
    private TextNode? lAnchorNode;
    /// <summary>
    /// Negative infinity means the view sits at the very top, above any band padding;
    /// RealizeViewport turns it into minus the top band padding. Positive values reach down into
    /// the anchor node, and negative values reach up into the band padding above the first node.
    /// </summary>
    private double lOffsetInsideContent = double.NegativeInfinity;
    /// <summary>
    /// Scroll distance requested since the last measure, added to the anchor offset by
    /// RealizeViewport and then reset to zero.
    /// </summary>
    private double lPendingAnchorDelta;
    /// <summary>
    /// Absolute scroll offset from which the next measure re-resolves the anchor by estimate; NaN
    /// means no such request is pending.
    /// </summary>
    private double lPendingAnchorVerticalOffset = double.NaN;
    /// <summary>
    /// Index of a top-level node that the next measure must bring into view, or -1 for none. When
    /// lPendingLineVisibilityFully is set, the node's bottom is aligned with the viewport bottom
    /// instead of its top with the viewport top.
    /// </summary>
    private int lPendingLineVisibility = -1;
    private bool lPendingLineVisibilityFully;
    /// <summary>
    /// Vertical scroll offset as of the last measure. ContentScrollDelta compares against it to
    /// tell how far the arranged bounds lag behind a newer offset.
    /// </summary>
    private double lMeasuredOffsetY;
    /// <summary>
    /// Running average of node heights, recomputed from the sum and count below each time a node is
    /// newly created and measured.
    /// </summary>
    private double lTextLineHeight = lInitialTextLineHeight;
    private double lTextLineHeightSum;
    private int lTextLineHeightCount;
    /// <summary>
    /// Offset reported to scroll viewers. Every assignment except the reset to zero passes through
    /// CoerceOffset.
    /// </summary>
    private Vector lScrollOffset;
    /// <summary>
    /// Viewport in unscaled content units: the available size minus Padding, divided by the scale
    /// factor. An infinite axis holds 0 until a measure-all pass fills it in.
    /// </summary>
    private Size lViewport;
    private Size lExtent;
    /// <summary>
    /// Widest desired node width seen so far. In a bounded-width layout it only grows, so the
    /// horizontal extent does not shrink as wide blocks scroll out.
    /// </summary>
    private double lMaxLineWidth;
    /// <summary>
    /// Left edge and width of the text column inside the content host, shared with derived views.
    /// During an infinite-width measure the width is infinite until it is replaced by the widest
    /// node.
    /// </summary>
    private protected double _pageColumnLeft;
    private protected double _pageColumnWidth;
    private double lDefaultLineHeight;
    private VirtualizingContentHost? lContentHost;
    /// <summary>
    /// Heights from the last UpdateLiveBands: the header band, and everything below the content
    /// (footnotes plus footer). GetPageBandPadding adds these to the page padding.
    /// </summary>
    private double lLiveHeaderBandHeight;
    private double lLiveBottomBandsHeight;
    private double lLiveFootnotesHeight;
    private double lLiveFooterBandHeight;
    /// <summary>
    /// Top of the footnote area in content-host coordinates from the last arrange. It is null when
    /// no separator line should be drawn.
    /// </summary>
    private double? lFootnoteSeparatorOffset;
    /// <summary>
    /// Slot value that marks a footnote placement; page band placements use their PageBandRole
    /// value as the slot instead.
    /// </summary>
    private protected const int NoteSlot = -1;
    /// <summary>
    /// True when the last measure realized every node because an axis was infinite. Arrange then
    /// lays nodes out from the scroll offset instead of from the anchor.
    /// </summary>
    private bool lMeasuredAll;
    private bool lCanHorizontallyScroll;
    private bool lCanVerticallyScroll = true;
    private EventHandler? lScrollInvalidated;
    private int lFirstRealizedIndex = -1;
    private int lLastRealizedIndex = -1;
    /// <summary>
    /// Nested nodes (footnotes, page bands and those added by derived views) keyed by page,
    /// document and slot.
    /// </summary>
    private readonly Dictionary<NestedPlacement, DocumentNode> lNestedPlacements = new Dictionary<NestedPlacement, DocumentNode>();
    /// <summary>
    /// Remembers which nested node answers lookups for a text document when several placements
    /// present it.
    /// </summary>
    private readonly Dictionary<TextDocument, NestedDocumentNode> lNestedDocumentsByTextDocument = new Dictionary<TextDocument, NestedDocumentNode>();
    /// <summary>
    /// Reference counts per nested flow document, so its events are subscribed once however many
    /// placements show it.
    /// </summary>
    private readonly Dictionary<FlowDocument, int> lNestedFlows = new Dictionary<FlowDocument, int>();
    /// <summary>
    /// Page bands whose document Changed event is subscribed, keyed by band Id; the next dictionary
    /// holds their measured heights under the same key.
    /// </summary>
    private readonly Dictionary<Guid, TextPageBand> lPageBandDocumentsById = new Dictionary<Guid, TextPageBand>();
    private readonly Dictionary<Guid, double> lPageBandHeightsById = new Dictionary<Guid, double>();
    /// <summary>
    /// Column width at which the cached band and footnote heights were measured. NaN compares
    /// unequal to every width, so the first UpdateLiveBands clears both caches.
    /// </summary>
    private double lLiveColumnWidth = double.NaN;
    /// <summary>
    /// Footnotes whose document Changed event is subscribed, keyed by footnote document; the next
    /// dictionary caches their measured heights.
    /// </summary>
    private readonly Dictionary<TextDocument, TextFootnote> lFootnoteDocuments = new Dictionary<TextDocument, TextFootnote>();
    private readonly Dictionary<TextDocument, double> lFootnoteHeights = new Dictionary<TextDocument, double>();
    // The lowest and highest node indices touched during the current measure pass.
    private int lMeasureRealizedLowest = int.MaxValue;
    /// <summary>
    /// Both bounds are reset at the start of RealizeViewport and widened by every MeasureNodeAt
    /// call.
    /// </summary>
    private int lMeasureRealizedHighest = -1;

    /// <summary>
    /// Gets the <see cref="VirtualizingContentHost"/> that hosts the visuals for
    /// all the realized text nodes.
    /// </summary>
    protected VirtualizingContentHost? ContentHost => lContentHost;

    /// <summary>
    /// Populates <paramref name="destination"/> with every currently realized
    /// <see cref="DocumentNode"/>. The destination is cleared first so the caller can reuse
    /// the same list across calls without accumulating stale entries.
    /// </summary>
    /// <param name="destination">The list to fill with the realized nodes; it is cleared first.</param>
    protected void GetRealizedNodes(List<DocumentNode> destination)
    {
        destination.Clear();
        if (lLineNodes is null || lFirstRealizedIndex < 0)
            return;
        // The realized range can contain null slots, for example blocks whose element materialized
        // to null; these are skipped.
        for (int n = lFirstRealizedIndex; n <= lLastRealizedIndex && n < lLinesCount; n++)
        {
            var node = lLineNodes[n];
            if (node is not null)
                destination.Add(node);
        }
    }

    /// <summary>
    /// Fills <paramref name="destination"/> with every realized line node followed by every
    /// nested node (footnotes and page bands). The destination is cleared first.
    /// </summary>
    /// <param name="destination">The list to fill.</param>
    internal void CollectAllNodes(List<DocumentNode> destination)
    {
        GetRealizedNodes(destination);
        foreach (var node in lNestedPlacements.Values)
            destination.Add(node);
    }

    /// <inheritdoc/>
    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        // Get requires the template to define this part. Until a template is applied the host
        // stays null, and node additions to it are skipped.
        lContentHost = e.NameScope.Get<VirtualizingContentHost>("PART_ContentHost");
    }

    /// <inheritdoc/>
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == DocumentProperty)
        {
            OnDocumentChanged(change.OldValue as FlowDocument, change.NewValue as FlowDocument);
        }
        else if (change.Property == PagePaddingProperty)
        {
            // Padding changes the column width, so every node must be measured again.
            InvalidateMeasure();
        }
        else if (change.Property == ShowPageBoundsProperty || change.Property == PageBoundsBrushProperty)
        {
            // Page bounds are drawn by this control's own Render, so only a repaint is needed.
            InvalidateVisual();
        }
        else if (change.Property == PageBreakMarkerBrushProperty || change.Property == ShowPageBreakMarkersProperty)
        {
            // Break markers are drawn by the nodes themselves, so each realized node repaints
            // itself and the view's layout is unaffected.
            if (lLineNodes is not null)
            {
                foreach (var node in lLineNodes)
                    node?.InvalidateVisual();
            }
        }
        else if (change.Property == TextElement.FontFamilyProperty ||
                    change.Property == TextElement.FontSizeProperty)
        {
            // Zero marks the cached default line height as stale; GetDefaultLineHeight recomputes
            // it from the new font on next use.
            lDefaultLineHeight = 0;
        }
        else if (change.Property == PagedTextView.PageContextProperty)
        {
            // Page number fields are laid out with the current page; rebuild them.
            if (lLineNodes is not null)
            {
                // Every realized node is refreshed, not just those holding fields, and the
                // following measure picks up any size changes.
                foreach (var node in lLineNodes)
                    node?.Refresh();
            }
            InvalidateMeasure();
        }
        else if (change.Property == ShowPageBandsInContinuousLayoutProperty)
        {
            // Unsubscribes the cached bands and forgets their heights. Pruning with no header and
            // no footer removes every band node on page 0. If bands are now shown, the next
            // measure recreates them.
            ClearPageBandCache();
            PruneStaleNestedNodes(null, null);
            InvalidateMeasure();
        }
    }

    /// <summary>
    /// Resolves the <see cref="TextDocument"/> hosting <paramref name="line"/> through the line's
    /// containing <see cref="DocumentNode"/>, falling back to the view's document.
    /// </summary>
    private TextDocument? GetLineTextDocument(ITextLine line)
    {
        return (line.ContainingElement as DocumentNode)?.Document ?? lTextDocument;
    }

    /// <summary>
    /// Resolves the document owning <paramref name="position"/>, falling back to the view's document.
    /// </summary>
    private TextDocument? GetTextDocument(TextPointer position)
    {
        return position.TextDocument ?? lTextDocument;
    }

    /// <summary>
    /// Returns node's index among parent's children, or -1. The binary search relies on children
    /// being sorted by RelativeStart. If it misses, or meets a different child with the same start,
    /// the linear scan decides. Example: starts 0, 5, 9 and a node starting at 9: mid 1 (5 &lt; 9)
    /// sets lo to 2, mid 2 matches, giving 2.
    /// </summary>
    private static int LeafIndex(TextNode parent, TextNode node)
    {
        var children = parent.Children;
        var count = children.Count;

        // Children are ordered by their start offset, so try a binary search first.
        if (node.Span.RelativeStart >= 0 && count > 0)
        {
            int lo = 0, hi = count - 1;
            while (lo <= hi)
            {
                var mid = lo + ((hi - lo) >> 1);
                var start = children[mid].Span.RelativeStart;
                if (start < node.Span.RelativeStart)
                    lo = mid + 1;
                else if (start > node.Span.RelativeStart)
                    hi = mid - 1;
                else if (children[mid] == node)
                    return mid;
                else
                    break;
            }
        }

        for (var n = 0; n < count; ++n)
        {
            if (children[n] == node)
                return n;
        }

        return -1;
    }

    /// <summary>
    /// True when ancestor is node itself or one of its parents; a null ancestor contains nothing.
    /// </summary>
    private static bool IsWithin(TextNode node, TextNode? ancestor)
    {
        if (ancestor is null)
            return false;

        for (TextNode? current = node; current is not null; current = current.Parent)
        {
            if (current == ancestor)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Moves event subscriptions from the old flow document to the new one and resets all view
    /// state in between, so no node, cache or pending scroll from the old document survives.
    /// </summary>
    private void OnDocumentChanged(FlowDocument? oldDocument, FlowDocument? newDocument)
    {
        if (oldDocument == newDocument)
            return;

        if (oldDocument is not null)
        {
            oldDocument.ChildIndexChanged -= OnDocumentChildIndexChanged;
            ((AvaloniaObject)oldDocument).PropertyChanged -= OnFlowDocumentPropertyChanged;
            oldDocument.PageBandsChanged -= OnPageBandsChanged;
            oldDocument.FootnotesChanged -= OnFootnotesChanged;
            // The text document handlers are removed through lTextDocument, which at this point
            // still refers to the old document.
            if (lTextDocument is not null)
            {
                lTextDocument.ContentChanged -= OnNodePropertyChanged;
                lTextDocument.NodeContentChanged -= OnNodeContentChanged;
            }
        }

        // Teardown runs before lLinesCount and lLineNodes are cleared. RecycleAllNodes walks the
        // array up to lLinesCount, and RemoveAllNodes needs the nested placements and their flows
        // intact.
        ClearPageBandCache();
        ClearFootnoteCache();
        RemoveAllNodes();
        RecycleAllNodes();
        lRootNode = null;
        lTextDocument = null;
        lLinesCount = 0;
        lLineNodes = null;
        // ResetAnchor's negative-infinity offset places the new document at its very top.
        ResetAnchor();
        lMeasuredOffsetY = 0;
        lFirstRealizedIndex = -1;
        lLastRealizedIndex = -1;
        lTextLineHeightSum = 0;
        lTextLineHeightCount = 0;
        lTextLineHeight = lInitialTextLineHeight;
        lMaxLineWidth = 0;
        lScrollOffset = default;

        if (newDocument is not null)
        {
            newDocument.ChildIndexChanged += OnDocumentChildIndexChanged;
            ((AvaloniaObject)newDocument).PropertyChanged += OnFlowDocumentPropertyChanged;
            newDocument.PageBandsChanged += OnPageBandsChanged;
            newDocument.FootnotesChanged += OnFootnotesChanged;
            // The view's PagePadding mirrors the document's. SetCurrentValue changes the value
            // without replacing its existing priority source.
            SetCurrentValue(PagePaddingProperty, newDocument.PagePadding);
            lTextDocument = newDocument.TextDocument;
            lTextDocument.ContentChanged += OnNodePropertyChanged;
            lTextDocument.NodeContentChanged += OnNodeContentChanged;
            lRootNode = lTextDocument.RootNode;
            // Builds the node array sized for the new root's children. Nodes themselves are only
            // realized later, during measure.
            SyncNodesWithDocument();
        }
        else
        {
            SetCurrentValue(PagePaddingProperty, default(Thickness));
        }

        // Tells the derived hook that every index from 0 onward changed.
        OnRealizedIndexChanged(0);
        InvalidateMeasure();
    }

    private void OnFlowDocumentPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        // Keeps PagePadding in step with the document after the initial copy made in
        // OnDocumentChanged.
        if (e.Property == FlowDocument.PagePaddingProperty && sender is FlowDocument flowDocument)
        {
            SetCurrentValue(PagePaddingProperty, flowDocument.PagePadding);
            InvalidateMeasure();
            return;
        }

        if (e.Property == FlowDocument.PageWidthProperty || e.Property == FlowDocument.PageHeightProperty)
        {
            InvalidateMeasure();
            return;
        }

        if (e.Property == FlowDocument.PageBandDistanceProperty)
        {
            OnPageBandDistanceChanged();
            return;
        }

        // Any other section property that affects page bands drops the band cache and remeasures.
        if (Section.IsPageBandProperty(e.Property))
            ResetPageBandCache();
    }

    /// <summary>
    /// Hook for derived views. The continuous view places bands directly against the content, so it
    /// ignores the band distance.
    /// </summary>
    private protected virtual void OnPageBandDistanceChanged()
    {
    }

    private void OnPageBandsChanged(object? sender, EventArgs e)
    {
        ResetPageBandCache();
    }

    private protected virtual void ResetPageBandCache()
    {
        ClearPageBandCache();
        InvalidateMeasure();
    }

    private void OnDocumentChildIndexChanged(object? sender, ChildIndexChangedEventArgs e)
    {
        if (lRootNode is null)
            return;

        // When e() on the sender gives a non-null result, its Start, Length and Marker are applied
        // as start, removed count and added count, shifting the array in place. Otherwise the
        // whole array is re-aligned by text node identity.
        if ((sender as FlowDocument)?.e() is { } change)
        {
            ApplyChildRangeChange(change.Start, change.Length, change.Marker);
            OnRealizedIndexChanged(change.Start);
        }
        else
        {
            var previousCount = lLinesCount;
            SyncNodesWithDocument();
            // Passes -1 to the hook when the child count is unchanged, and 0 when it changed.
            OnRealizedIndexChanged(lLinesCount == previousCount ? -1 : 0);
        }

        InvalidateMeasure();
    }

    private void OnNodePropertyChanged(TextNode textNode, AvaloniaPropertyChangedEventArgs e)
    {
        // The hook learns the top-level index first, even when the node is not realized and
        // nothing else happens.
        OnRealizedIndexChanged(GetTopLevelIndex(textNode));
        var node = FindRealizedNode(textNode);
        if (node is null)
            return;

        node.HandlePropertyChanged(e);
        // Every ancestor container resets its rendering too, since the output of one of its
        // children changed.
        for (var parent = node.ParentNode; parent is not null; parent = parent.ParentNode)
            parent.ResetRendering();
    }

    private void OnNodeContentChanged(TextNode textNode)
    {
        OnRealizedIndexChanged(GetTopLevelIndex(textNode));
        var node = FindRealizedNode(textNode);
        if (node is null)
            return;

        // Content changes use Refresh instead of HandlePropertyChanged, followed by the same reset
        // of ancestors.
        node.Refresh();
        for (var parent = node.ParentNode; parent is not null; parent = parent.ParentNode)
            parent.ResetRendering();
    }

    /// <summary>
    /// Finds the realized node for <paramref name="textNode"/> by following its child index path
    /// from the top-level node; stops at the deepest realized container on the way.
    /// </summary>
    private DocumentNode? FindRealizedNode(TextNode textNode)
    {
        if (lRootNode is null || lLineNodes is null)
            return null;

        // Records child indices from the text node up to its top-level block, innermost first.
        // Nesting deeper than 8 levels, or a node missing from its parent, gives null.
        Span<int> path = stackalloc int[8];
        var depth = 0;
        var topLevel = textNode;
        for (; topLevel.Parent is not null && !topLevel.Parent.IsRoot; topLevel = topLevel.Parent)
        {
            var childIndex = topLevel.GetIndexInParent();
            if (childIndex < 0 || depth >= path.Length)
                return null;
            path[depth++] = childIndex;
        }

        // The top-level block's index among the root's children selects the realized slot.
        var index = LeafIndex(lRootNode, topLevel);
        if (index < 0 || index >= lLinesCount)
            return null;

        var node = lLineNodes[index];
        if (node is null)
            return null;

        // Replays the path from the outermost level inward. If a level is not a container or lacks
        // that child, the walk stops and the deepest node reached is returned.
        for (var i = depth - 1; i >= 0; i--)
        {
            if (node is not ContainerNode container || path[i] >= container.ChildNodes.Count)
                break;
            node = container.ChildNodes[path[i]];
        }

        return node;
    }

    /// <summary>
    /// Re-aligns the node array with the root's children, keeping nodes whose text node is still
    /// present and recycling the others.
    /// </summary>
    private void SyncNodesWithDocument()
    {
        if (lRootNode is null)
            return;

        var children = lRootNode.Children;
        var count = children.Count;

        // The array is too small: allocate a larger one (at least 16 slots) and carry nodes across
        // by text node identity.
        if (lLineNodes is null || lLineNodes.Length < count)
        {
            var previous = lLineNodes;
            lLineNodes = new DocumentNode?[Math.Max(count, 16)];
            if (previous is not null)
            {
                // Maps each realized node's text node to the node, so a block keeps its node even
                // when it now sits at another index.
                var byTextNode = new Dictionary<TextNode, DocumentNode>();
                for (var i = 0; i < lLinesCount && i < previous.Length; i++)
                {
                    if (previous[i] is { TextNodeReference: { } textNode } node)
                        byTextNode[textNode] = node;
                }
                for (var i = 0; i < count; i++)
                {
                    if (byTextNode.Remove(children[i], out var node))
                        lLineNodes[i] = node;
                }
                // Nodes whose text node is no longer a child of the root are recycled.
                foreach (var node in byTextNode.Values)
                    RecycleNode(node);
            }
        }
        else
        {
            // The same matching done in place. Each old slot is cleared as it is read, so no node
            // can end up at two indices.
            var byTextNode = new Dictionary<TextNode, DocumentNode>();
            for (var i = 0; i < lLinesCount; i++)
            {
                if (lLineNodes[i] is { TextNodeReference: { } textNode } node)
                    byTextNode[textNode] = node;
                lLineNodes[i] = null;
            }
            for (var i = 0; i < count; i++)
            {
                if (byTextNode.Remove(children[i], out var node))
                    lLineNodes[i] = node;
            }
            foreach (var node in byTextNode.Values)
                RecycleNode(node);
            // Slots past the new count are cleared, so nodes beyond lLinesCount cannot be read
            // back later.
            for (var i = count; i < lLineNodes.Length; i++)
                lLineNodes[i] = null;
        }

        lLinesCount = count;
        // The realized range is rebuilt from whichever slots ended up filled.
        RecomputeRealizedRange();

        if (lLinesCount == 0)
        {
            lAnchorIndex = 0;
            lAnchorNode = null;
            return;
        }

        // A view at the top stays at the top. Otherwise the anchor follows its text node to its
        // new index. If that node was removed, the old index is clamped and a positive offset into
        // it is dropped. Example: anchor 7 with offset 12, block deleted, 5 children left: anchor
        // 4, offset 0.
        var atStart = lAnchorIndex == 0 && lOffsetInsideContent <= 0;
        var anchorIndex = !atStart && lAnchorNode is not null ? LeafIndex(lRootNode, lAnchorNode) : -1;
        if (anchorIndex >= 0)
        {
            lAnchorIndex = anchorIndex;
        }
        else
        {
            lAnchorIndex = MathUtilities.Clamp(lAnchorIndex, 0, lLinesCount - 1);
            if (!atStart && lOffsetInsideContent > 0)
                lOffsetInsideContent = 0;
        }
        lAnchorNode = lRootNode.Children[lAnchorIndex];
    }

    /// <summary>
    /// Applies a change of the root's children: <paramref name="removedCount"/> children at
    /// <paramref name="start"/> were replaced by <paramref name="addedCount"/> new ones.
    /// </summary>
    private void ApplyChildRangeChange(int start, int removedCount, int addedCount)
    {
        if (lRootNode is null)
            return;

        var count = lRootNode.Children.Count;
        var previousCount = lLinesCount;
        // Net change in child count. Example: removing 2 and adding 4 gives +2.
        var shift = addedCount - removedCount;

        if (lLineNodes is not null)
        {
            // Nodes of the removed children are recycled before any shifting, so they cannot
            // survive in moved slots.
            for (int i = start, end = Math.Min(start + removedCount, previousCount); i < end; i++)
            {
                var node = lLineNodes[i];
                if (node is not null)
                {
                    RecycleNode(node);
                    lLineNodes[i] = null;
                }
            }
        }

        // Growing: the head before start is copied as is, and the tail after the removed range
        // lands after the added range. Example: 10 children, start 3, removed 2, added 4: slots
        // 0–2 stay, old 5–9 move to 7–11, and 3–6 stay null.
        if (lLineNodes is null || lLineNodes.Length < count)
        {
            var previous = lLineNodes;
            lLineNodes = new DocumentNode?[Math.Max(count, 16)];
            if (previous is not null)
            {
                var head = Math.Min(start, previousCount);
                if (head > 0)
                    Array.Copy(previous, 0, lLineNodes, 0, head);
                var oldTail = start + removedCount;
                var newTail = start + addedCount;
                var tailLength = previousCount - oldTail;
                if (tailLength > 0 && newTail < lLineNodes.Length)
                    Array.Copy(previous, oldTail, lLineNodes, newTail, Math.Min(tailLength, lLineNodes.Length - newTail));
            }
        }
        else if (shift != 0)
        {
            // In-place shift; Array.Copy handles the overlapping source and destination.
            // Afterwards the added slots are cleared, and when shrinking, the slots from the new
            // count up to the old count are cleared.
            var oldTail = start + removedCount;
            var newTail = start + addedCount;
            var tailLength = previousCount - oldTail;
            if (tailLength > 0)
                Array.Copy(lLineNodes, oldTail, lLineNodes, newTail, tailLength);
            for (var i = start; i < start + addedCount; i++)
                lLineNodes[i] = null;
            for (var i = count; i < previousCount; i++)
                lLineNodes[i] = null;
        }
        else
        {
            // Same count: the replaced slots are cleared; their nodes were already recycled above.
            for (int i = start, end = Math.Min(start + addedCount, count); i < end; i++)
                lLineNodes[i] = null;
        }

        lLinesCount = count;
        RecomputeRealizedRange();

        if (count == 0)
        {
            lAnchorIndex = 0;
            lAnchorNode = null;
            return;
        }

        // An anchor at the top or before start is left alone. An anchor inside the removed range
        // moves to start, dropping a positive offset. One after that range shifts by the
        // difference. Example: start 3, removed 2, added 4: anchor 6 becomes 8 and anchor 4
        // becomes 3.
        if (!(lAnchorIndex == 0 && lOffsetInsideContent <= 0) && lAnchorIndex >= start)
        {
            if (lAnchorIndex < start + removedCount)
            {
                lAnchorIndex = Math.Min(start, count - 1);
                if (lOffsetInsideContent > 0)
                    lOffsetInsideContent = 0;
            }
            else
            {
                lAnchorIndex += shift;
            }
        }
        lAnchorIndex = MathUtilities.Clamp(lAnchorIndex, 0, count - 1);
        lAnchorNode = lRootNode.Children[lAnchorIndex];
    }

    /// <summary>
    /// Sets the realized range to the lowest and highest non-null slots below lLinesCount, or -1
    /// for both when none exist. Null slots between them are allowed.
    /// </summary>
    private void RecomputeRealizedRange()
    {
        lFirstRealizedIndex = -1;
        lLastRealizedIndex = -1;
        for (var i = 0; i < lLinesCount; i++)
        {
            if (lLineNodes![i] is not null)
            {
                if (lFirstRealizedIndex < 0)
                    lFirstRealizedIndex = i;
                lLastRealizedIndex = i;
            }
        }
    }

    /// <inheritdoc/>
    protected override Size MeasureOverride(Size availableSize)
    {
        var padding = Padding;
        var infiniteWidth = double.IsPositiveInfinity(availableSize.Width);
        var infiniteHeight = double.IsPositiveInfinity(availableSize.Height);
        // An infinite axis cannot be virtualized, so that case realizes and measures every node.
        var measureAll = infiniteWidth | infiniteHeight;

        // Padding is removed from the viewport, and an infinite axis gets 0 for now.
        lViewport = new Size(
            infiniteWidth ? 0 : Math.Max(0, availableSize.Width - padding.Left - padding.Right),
            infiniteHeight ? 0 : Math.Max(0, availableSize.Height - padding.Top - padding.Bottom));
        // A positive scale other than 1 converts the viewport into unscaled units. Example: 800
        // wide at scale 2 gives 400.
        var scale = GetScaleFactor(lViewport);
        if (scale > 0 && scale != 1)
            lViewport = new Size(lViewport.Width / scale, lViewport.Height / scale);

        // With infinite width there is no column to centre in. The width stays infinite while
        // nodes are measured and becomes the widest node afterwards.
        if (infiniteWidth)
        {
            _pageColumnLeft = PagePadding.Left;
            _pageColumnWidth = double.PositiveInfinity;
        }
        else
        {
            UpdatePageColumnMetrics();
        }

        // Band heights must be current before GetPageBandPadding is used in the estimates below.
        UpdateLiveBands();

        // Re-aligns when the root's child count differs from the array, covering changes that
        // reached the tree without a handled event.
        if (lRootNode is not null && lRootNode.Children.Count != lLinesCount)
            SyncNodesWithDocument();

        if (lRootNode is null || lLinesCount == 0)
        {
            ResetAnchor();
            lMeasuredAll = false;
            var bandPadding = GetPageBandPadding();
            var contentHeight = bandPadding.Top + GetDefaultLineHeight() + bandPadding.Bottom;
            lViewport = new Size(infiniteWidth ? 0 : lViewport.Width, infiniteHeight ? contentHeight : lViewport.Height);
            SetExtent(0, contentHeight);
            var coercedEmpty = CoerceOffset(lScrollOffset);
            if (lScrollOffset != coercedEmpty)
            {
                lScrollOffset = coercedEmpty;
                NotifyScrollInvalidated();
            }
            if (infiniteWidth)
            {
                _pageColumnWidth = 0;
                _pageColumnLeft = bandPadding.Left;
            }
            // Infinite width collapses to the paddings only; otherwise the full available width is
            // taken.
            var emptyWidth = infiniteWidth
                ? padding.Left + padding.Right + bandPadding.Left + bandPadding.Right
                : availableSize.Width;
            var emptyHeight = contentHeight + padding.Top + padding.Bottom;
            MeasureVisualChild(new Size(emptyWidth, infiniteHeight ? emptyHeight : availableSize.Height));
            lMeasuredOffsetY = lScrollOffset.Y;
            return new Size(emptyWidth, emptyHeight);
        }

        var maxWidth = 0.0;
        lMeasuredAll = measureAll;
        // Measure-all path: recycling outside the whole range removes nothing, every node is
        // attached in order, and each is measured with its column size.
        if (measureAll)
        {
            RecycleOutside(0, lLinesCount - 1);
            AttachRealizedNodes(0, lLinesCount - 1, _pageColumnWidth);
            for (var i = 0; i < lLinesCount; i++)
            {
                var node = lLineNodes![i];
                if (node is not null)
                {
                    PrepareNode(i, node);
                    node.Measure(GetColumnMeasureSize(i));
                    maxWidth = Math.Max(maxWidth, node.DesiredSize.Width);
                }
            }
            lFirstRealizedIndex = 0;
            lLastRealizedIndex = lLinesCount - 1;
        }
        else
        {
            // Virtualized path: resolves pending scroll requests and updates the anchor and the
            // realized range.
            RealizeViewport(ref maxWidth);
        }

        // Infinite width uses the widest node as the column. Bounded width keeps the largest width
        // seen so far.
        if (infiniteWidth)
        {
            lMaxLineWidth = maxWidth;
            _pageColumnWidth = maxWidth;
        }
        else
        {
            lMaxLineWidth = Math.Max(lMaxLineWidth, maxWidth);
        }

        // Measure-all keeps the requested offset. Otherwise the offset is derived from the anchor,
        // so the scrollbar position follows the content actually shown.
        var offsetY = measureAll ? lScrollOffset.Y : EstimateAnchorOffset();
        var extentHeight = EstimateExtentHeight(offsetY);
        // Measure-all placed every node, so pending scroll requests are dropped. An infinite axis
        // reports the full content as its viewport.
        if (measureAll)
        {
            lViewport = new Size(infiniteWidth ? lMaxLineWidth : lViewport.Width, infiniteHeight ? extentHeight : lViewport.Height);
            lPendingAnchorDelta = 0;
            lPendingAnchorVerticalOffset = double.NaN;
            lPendingLineVisibility = -1;
        }

        SetExtent(lMaxLineWidth, extentHeight);
        // Coercion keeps the derived offset inside the new extent; scroll viewers are notified
        // only when it changes.
        var coerced = CoerceOffset(measureAll ? lScrollOffset : new Vector(lScrollOffset.X, offsetY));
        if (lScrollOffset != coerced)
        {
            lScrollOffset = coerced;
            NotifyScrollInvalidated();
        }
        lMeasuredOffsetY = lScrollOffset.Y;

        var pagePadding = PagePadding;
        var desiredWidth = infiniteWidth
            ? maxWidth + pagePadding.Left + pagePadding.Right + padding.Left + padding.Right
            : availableSize.Width;
        // A bounded height never asks for more than the content extent, so a short document can
        // occupy less than the available height.
        var desiredHeight = infiniteHeight
            ? lExtent.Height + padding.Top + padding.Bottom
            : Math.Min(availableSize.Height, lExtent.Height);
        MeasureVisualChild(new Size(desiredWidth, infiniteHeight ? desiredHeight : availableSize.Height));
        return new Size(desiredWidth, desiredHeight);
    }

    /// <inheritdoc/>
    protected override Size ArrangeOverride(Size finalSize)
    {
        ArrangeVisualChild(finalSize);

        // Nothing realized: the bands are arranged around the single default-height line at the
        // top.
        if (lLineNodes is null || lRootNode is null || lContentHost is null || lFirstRealizedIndex < 0)
        {
            var emptyTop = GetPageBandPadding().Top - lScrollOffset.Y;
            ArrangeLiveBands(emptyTop, emptyTop + GetDefaultLineHeight(), true, true);
            return finalSize;
        }

        double y;
        // Measure-all lays out from the scroll offset. The virtualized case starts at the anchor's
        // top minus the offset inside it, then steps back over the realized nodes above. Example:
        // anchor 5, offset 10, first realized 2, nodes 20 high: y = -10 - 60 = -70.
        if (lMeasuredAll)
        {
            y = GetPageBandPadding().Top - lScrollOffset.Y;
        }
        else
        {
            y = -lOffsetInsideContent;
            for (var i = lAnchorIndex - 1; i >= lFirstRealizedIndex; i--)
                y -= GetNodeSpacing(i, GetRealizedOrEstimatedHeight(i));
        }

        var top = y;
        for (var i = lFirstRealizedIndex; i <= lLastRealizedIndex && i < lLinesCount; i++)
        {
            var node = lLineNodes[i];
            // A null slot inside the range still advances y by the average height, so later nodes
            // keep their place.
            var height = node is not null ? node.DesiredSize.Height : lTextLineHeight;
            if (node is not null)
            {
                var (left, width) = GetColumnBounds(i);
                node.Arrange(new Rect(left, y, width, height));
            }
            y += GetNodeSpacing(i, height);
        }

        // The header shows only when the first block is realized, and footnotes and footer only
        // when the last is. Otherwise their nested nodes are removed.
        ArrangeLiveBands(top, y, lFirstRealizedIndex == 0, lLastRealizedIndex == lLinesCount - 1);
        return finalSize;
    }

    /// <summary>
    /// Desired height of a realized node, or the running average for a null slot.
    /// </summary>
    private double GetRealizedOrEstimatedHeight(int index)
    {
        var node = lLineNodes![index];
        return node is null ? lTextLineHeight : node.DesiredSize.Height;
    }

    /// <summary>
    /// Measures the template root. The host's SuppressParentInvalidation stays true for the call
    /// and is reset in finally, even if measuring throws.
    /// </summary>
    private void MeasureVisualChild(Size size)
    {
        if (VisualChildren.Count > 0 && VisualChildren[0] is Layoutable child)
        {
            if (lContentHost is not null)
                lContentHost.SuppressParentInvalidation = true;
            try
            {
                child.Measure(size);
            }
            finally
            {
                if (lContentHost is not null)
                    lContentHost.SuppressParentInvalidation = false;
            }
        }
    }

    /// <summary>
    /// Caches the line height of the inherited font family and size at normal style, weight and
    /// stretch; 0 means not computed yet.
    /// </summary>
    private double GetDefaultLineHeight()
    {
        if (lDefaultLineHeight > 0)
            return lDefaultLineHeight;

        var fontFamily = GetValue(TextElement.FontFamilyProperty);
        var fontSize = GetValue(TextElement.FontSizeProperty);
        var typeface = new Typeface(fontFamily, FontStyle.Normal, FontWeight.Normal, FontStretch.Normal);
        var metrics = new Avalonia.Media.TextFormatting.TextMetrics(typeface.GlyphTypeface, fontSize);
        // Line height is descent minus ascent plus the line gap of the font metrics.
        lDefaultLineHeight = metrics.Descent - metrics.Ascent + metrics.LineGap;
        return lDefaultLineHeight;
    }

    private void ArrangeVisualChild(Size size)
    {
        if (VisualChildren.Count > 0 && VisualChildren[0] is Layoutable child)
            child.Arrange(new Rect(size));
    }

    /// <summary>
    /// Centres a fixed-width page in the viewport and derives the column from it. Example: viewport
    /// 1000, fixed page 800, page padding 50 on each side: page left 100, column left 150, column
    /// width 700. Without a fixed width the page fills the viewport.
    /// </summary>
    private protected virtual void UpdatePageColumnMetrics()
    {
        var pagePadding = PagePadding;
        var available = lViewport.Width;
        var pageWidth = available;
        if (lTextDocument is { } document
            && document.PageSetup is { IsPageWidthFixed: true, PageWidth: { } fixedWidth })
        {
            pageWidth = Math.Min(fixedWidth, available);
        }

        var columnWidth = Math.Max(0, pageWidth - pagePadding.Left - pagePadding.Right);
        var pageLeft = Math.Max(0, (available - pageWidth) / 2);
        _pageColumnLeft = pageLeft + pagePadding.Left;
        _pageColumnWidth = columnWidth;
    }

    private protected int RealizedCount => lLinesCount;

    private protected TextNode? RootNode => lRootNode;

    private protected TextDocument? ActiveDocument => lTextDocument;

    /// <summary>
    /// Reads PagedTextView.PageContext. Returns null when none is set, the page count for
    /// PageCount, and the page number for any other kind.
    /// </summary>
    internal int? GetPageNumberField(PageNumberFieldKind kind)
    {
        if (GetValue(PagedTextView.PageContextProperty) is not { } context)
            return null;
        return kind == PageNumberFieldKind.PageCount ? context.PageCount : context.PageNumber;
    }

    /// <summary>
    /// Bounded by the array length rather than lLinesCount; the sync methods keep slots past
    /// lLinesCount null.
    /// </summary>
    private protected DocumentNode? GetRealizedNode(int index)
    {
        if (lLineNodes is null || index < 0 || index >= lLineNodes.Length)
            return null;
        return lLineNodes[index];
    }

    private protected Size ViewportSize => lViewport;

    private protected Vector ScrollOffset => lScrollOffset;

    /// <summary>
    /// Example: page padding top 20 and header band 30 put the first node at 50.
    /// </summary>
    private protected virtual Thickness GetPageBandPadding()
    {
        var pagePadding = PagePadding;
        return new Thickness(
            pagePadding.Left,
            pagePadding.Top + lLiveHeaderBandHeight,
            pagePadding.Right,
            pagePadding.Bottom + lLiveBottomBandsHeight);
    }

    /// <summary>
    /// Walks up to the ancestor whose parent is the root. Returns -1 when the node is not under the
    /// current root.
    /// </summary>
    private int GetTopLevelIndex(TextNode textNode)
    {
        if (lRootNode is null)
            return -1;

        TextNode? node = textNode;
        while (node is not null && node.Parent != lRootNode)
            node = node.Parent;
        if (node is null)
            return -1;

        var index = node.GetIndexInParent();
        return index < 0 ? -1 : index;
    }

    /// <summary>
    /// Hook told the first top-level index affected by a change. The base view does nothing with
    /// it.
    /// </summary>
    private protected virtual void OnRealizedIndexChanged(int index)
    {
    }

    /// <summary>
    /// Vertical distance a node takes in the column; the base view stacks nodes with no gaps.
    /// </summary>
    private protected virtual double GetNodeSpacing(int index, double height)
    {
        return height;
    }

    /// <summary>
    /// Estimated height of count nodes from startIndex, using the running average. Example: 10
    /// nodes at 24 give 240.
    /// </summary>
    private protected virtual double GetEstimatedHeight(int startIndex, int count)
    {
        return count * lTextLineHeight;
    }

    /// <summary>
    /// Example: average 24 and content offset 100 give index 4 with 4 left over. With only 3 nodes
    /// the index caps at 2, leaving 52. The floor of 1 guards against a zero average.
    /// </summary>
    private protected virtual (int Index, double Offset) GetIndexAndOffsetEstimate(double offset)
    {
        var lineHeight = Math.Max(1, lTextLineHeight);
        var index = Math.Min((int)(offset / lineHeight), lLinesCount - 1);
        return (index, offset - index * lineHeight);
    }

    /// <summary>
    /// Nodes get the column width and an unbounded height, so DesiredSize.Height is their natural
    /// height.
    /// </summary>
    private protected virtual Size GetColumnMeasureSize()
    {
        return new Size(_pageColumnWidth, double.PositiveInfinity);
    }

    private protected virtual Size GetColumnMeasureSize(int index)
    {
        return GetColumnMeasureSize();
    }

    /// <summary>
    /// Every node shares the same column in the base view.
    /// </summary>
    private protected virtual (double Left, double Width) GetColumnBounds(int index)
    {
        return (_pageColumnLeft, _pageColumnWidth);
    }

    /// <summary>
    /// Hook called before each node is measured; the base view has nothing to prepare.
    /// </summary>
    private protected virtual void PrepareNode(int index, DocumentNode node)
    {
    }

    /// <summary>
    /// A factor of 1, 0 or below leaves the viewport unscaled.
    /// </summary>
    private protected virtual double GetScaleFactor(Size viewport)
    {
        return 1;
    }

    /// <summary>
    /// Maps an absolute vertical scroll offset to an anchor node index and the offset inside it.
    /// </summary>
    private (int Index, double Offset) GetAnchorFromOffset(double offset)
    {
        var top = GetPageBandPadding().Top;
        var contentOffset = offset - top;
        // Inside the top band padding: anchor 0 with a negative offset, never above the padding's
        // top. Example: top 40 and offset 10 give (0, -30).
        if (contentOffset < 0)
            return (0, Math.Max(contentOffset, -top));

        var maxOffset = Math.Max(0, lExtent.Height - lViewport.Height);
        // Within half a unit of the maximum offset the view pins to the end: last node with an
        // infinite offset. RealizeViewport clamps that to the node's height and then pulls the
        // anchor up to fill the viewport.
        if (maxOffset > 0 && offset >= maxOffset - 0.5)
            return (lLinesCount - 1, double.PositiveInfinity);

        return GetIndexAndOffsetEstimate(contentOffset);
    }

    /// <summary>
    /// Computes the vertical scroll offset of the current anchor, exactly when all nodes above it
    /// are realized and by estimate otherwise.
    /// </summary>
    private double EstimateAnchorOffset()
    {
        var top = GetPageBandPadding().Top;
        // Exact when every node from 0 to the anchor is inside the realized range. Example: top
        // 40, nodes 20, 30 and 25 above anchor 3, offset 5: 120. The estimate below would give 40
        // + 72 + 5 = 117.
        if (lLineNodes is not null && lFirstRealizedIndex == 0 && lAnchorIndex <= lLastRealizedIndex)
        {
            var offset = top + lOffsetInsideContent;
            for (var i = 0; i < lAnchorIndex; i++)
                offset += GetNodeSpacing(i, GetRealizedOrEstimatedHeight(i));
            return Math.Max(0, offset);
        }

        return Math.Max(0, top + GetEstimatedHeight(0, lAnchorIndex) + lOffsetInsideContent);
    }

    private double EstimateExtentHeight(double anchorOffset)
    {
        var bandPadding = GetPageBandPadding();
        // Every node realized: the exact sum of spacings between the band paddings.
        if (lLineNodes is not null && lFirstRealizedIndex == 0 && lLastRealizedIndex == lLinesCount - 1)
        {
            var height = 0.0;
            for (var i = 0; i < lLinesCount; i++)
                height += GetNodeSpacing(i, GetRealizedOrEstimatedHeight(i));
            return bandPadding.Top + height + bandPadding.Bottom;
        }

        // Realized through the end: the anchor's offset plus the exact distance from the anchor to
        // the last node. This makes the bottom of the extent exact even when the part above is
        // estimated.
        if (lLineNodes is not null && lLinesCount > 0 && lFirstRealizedIndex >= 0 && lLastRealizedIndex == lLinesCount - 1)
        {
            var remaining = -lOffsetInsideContent;
            for (var i = lAnchorIndex; i < lLinesCount; i++)
                remaining += GetNodeSpacing(i, GetRealizedOrEstimatedHeight(i));
            return anchorOffset + remaining + bandPadding.Bottom;
        }

        // Otherwise a pure estimate: average height times node count between the band paddings.
        return bandPadding.Top + GetEstimatedHeight(0, lLinesCount) + bandPadding.Bottom;
    }

    /// <summary>
    /// Resolves the anchor from the pending scroll request, realizes and measures the nodes that
    /// cover the viewport plus the overscan, and recycles the rest.
    /// </summary>
    private (int First, int Last) RealizeViewport(ref double maxWidth)
    {
        var children = lRootNode!.Children;
        var bandPadding = GetPageBandPadding();
        var count = lLinesCount;
        var viewportHeight = lViewport.Height;
        lMeasureRealizedLowest = int.MaxValue;
        lMeasureRealizedHighest = -1;

        // Pending requests apply in priority order: a node to bring into view, then an absolute
        // offset plus any later delta, then a delta alone.
        var anchor = lAnchorIndex;
        var offset = lOffsetInsideContent;
        var alignBottomIndex = -1;
        if (lPendingLineVisibility >= 0)
        {
            // The target node starts at the viewport top. With the fully flag its bottom is
            // aligned to the viewport bottom once its height is known.
            anchor = Math.Min(lPendingLineVisibility, count - 1);
            offset = 0;
            if (lPendingLineVisibilityFully)
                alignBottomIndex = anchor;
        }
        else if (!double.IsNaN(lPendingAnchorVerticalOffset))
        {
            (anchor, offset) = GetAnchorFromOffset(lPendingAnchorVerticalOffset);
            offset += lPendingAnchorDelta;
        }
        else
        {
            offset += lPendingAnchorDelta;
        }

        // Pending requests are consumed here, so each one affects exactly one measure.
        lPendingLineVisibility = -1;
        lPendingAnchorDelta = 0;
        lPendingAnchorVerticalOffset = double.NaN;
        anchor = MathUtilities.Clamp(anchor, 0, count - 1);
        // The at-top sentinel becomes the top of the band padding.
        if (double.IsNegativeInfinity(offset))
            offset = -bandPadding.Top;

        var last = anchor;
        // Up to four passes normalize the anchor and fill the viewport. Another pass runs only
        // when the content ends above the viewport bottom.
        for (var pass = 0; pass < 4; pass++)
        {
            var height = MeasureNodeAt(anchor, ref maxWidth);
            if (alignBottomIndex >= 0 && anchor == alignBottomIndex)
            {
                // Example: node height 500 and viewport 300 give offset 200, which shows the
                // node's last 300 units.
                offset = height - viewportHeight;
                alignBottomIndex = -1;
            }

            // Moves the anchor down while the offset lies past the current node. Example: offset
            // 50 with node heights 30 then 40: anchor +1, offset 20.
            while (offset >= height && anchor < count - 1)
            {
                offset -= height;
                anchor++;
                height = MeasureNodeAt(anchor, ref maxWidth);
            }

            // Moves the anchor up while the offset is negative, adding each newly measured height.
            while (offset < 0 && anchor > 0)
            {
                anchor--;
                height = MeasureNodeAt(anchor, ref maxWidth);
                offset += height;
            }

            // The first node cannot go further down than the band padding's top, and the last node
            // cannot scroll past its own bottom.
            if (anchor == 0 && offset < -bandPadding.Top)
                offset = -bandPadding.Top;
            if (anchor == count - 1 && offset > height)
                offset = height;

            // Measures nodes below the anchor until their bottoms reach the viewport height.
            var bottom = -offset + height;
            last = anchor;
            while (bottom < viewportHeight && last < count - 1)
            {
                last++;
                bottom += MeasureNodeAt(last, ref maxWidth);
            }

            // When the content ends above the viewport bottom, pull the anchor up and try again.
            var atTop = anchor == 0 && offset <= -bandPadding.Top + 0.5;
            // Example: viewport 300, last node ending at 200, bottom band padding 20: gap 80. The
            // offset drops by 80, and the next pass walks the anchor up to fill the space. The
            // loop stops at the top, when nodes remain below, or when the gap is at most half a
            // unit.
            var gap = viewportHeight - (bottom + bandPadding.Bottom);
            if (last != count - 1 || !(gap > 0.5) || atTop)
                break;
            offset -= gap;
        }

        // Overscan nodes above and below are realized and measured, but they do not move the
        // anchor.
        var first = anchor;
        for (var i = 0; i < lOverscanLinesAbove && first > 0; i++)
        {
            first--;
            MeasureNodeAt(first, ref maxWidth);
        }
        for (var i = 0; i < lOverscanLinesBelow && last < count - 1; i++)
        {
            last++;
            MeasureNodeAt(last, ref maxWidth);
        }

        // Widens the recorded range to every node touched in the passes. RecycleOutside then also
        // recycles nodes measured during the passes that ended up outside the final range.
        if (lMeasureRealizedHighest >= 0)
        {
            lFirstRealizedIndex = lFirstRealizedIndex < 0
                ? lMeasureRealizedLowest
                : Math.Min(lFirstRealizedIndex, lMeasureRealizedLowest);
            lLastRealizedIndex = Math.Max(lLastRealizedIndex, lMeasureRealizedHighest);
        }

        RecycleOutside(first, last);
        // Reinserts the kept nodes into the host in index order, starting at position 0.
        AttachRealizedNodes(first, last, _pageColumnWidth);
        lAnchorIndex = anchor;
        lOffsetInsideContent = offset;
        lAnchorNode = anchor < children.Count ? children[anchor] : null;
        lFirstRealizedIndex = first;
        lLastRealizedIndex = last;
        return (first, last);
    }

    /// <summary>
    /// Realizes (if needed) and measures the node at <paramref name="index"/> and returns its spacing.
    /// </summary>
    private double MeasureNodeAt(int index, ref double maxWidth)
    {
        // Widens the touched range used by RealizeViewport.
        if (index < lMeasureRealizedLowest)
            lMeasureRealizedLowest = index;
        if (index > lMeasureRealizedHighest)
            lMeasureRealizedHighest = index;

        var node = lLineNodes![index];
        var created = false;
        if (node is null)
        {
            var textNode = lRootNode!.Children[index];
            var element = textNode.Materialize();
            // A block without an element is not realized; the average height stands in for it.
            if (element is null)
                return GetNodeSpacing(index, lTextLineHeight);

            node = DocumentNode.CreateNodeForElement(element);
            node.TextView = this;
            node.TextNodeReference = textNode;
            lLineNodes[index] = node;
            // New nodes join the host before being measured, so they are in the visual tree when
            // Measure runs.
            lContentHost?.AddNode(node);
            created = true;
        }

        PrepareNode(index, node);
        node.Measure(GetColumnMeasureSize(index));
        var height = node.DesiredSize.Height;
        maxWidth = Math.Max(maxWidth, node.DesiredSize.Width);
        // Only first measurements feed the average, so re-measuring a realized node does not count
        // it twice. Example: first heights 20 and 30 give an average of 25.
        if (created)
            RecordLineHeight(height);
        return GetNodeSpacing(index, height);
    }

    /// <summary>
    /// Recycles nodes of the previously realized range that fall outside first..last. It leaves
    /// lFirstRealizedIndex and lLastRealizedIndex to its callers.
    /// </summary>
    private void RecycleOutside(int first, int last)
    {
        if (lLineNodes is null)
            return;

        if (lFirstRealizedIndex >= 0)
        {
            for (var i = lFirstRealizedIndex; i < first && i <= lLastRealizedIndex && i < lLinesCount; i++)
            {
                if (lLineNodes[i] is { } node)
                {
                    RecycleNode(node);
                    lLineNodes[i] = null;
                }
            }
        }

        if (lLastRealizedIndex >= 0)
        {
            for (var i = last + 1; i <= lLastRealizedIndex && i < lLinesCount; i++)
            {
                if (lLineNodes[i] is { } node)
                {
                    RecycleNode(node);
                    lLineNodes[i] = null;
                }
            }
        }
    }

    /// <summary>
    /// Materializes any missing node in first..last and inserts every node into the host at
    /// consecutive positions from 0. The host's order thus follows document order. Blocks whose
    /// element is null are skipped without taking a position.
    /// </summary>
    private void AttachRealizedNodes(int first, int last, double columnWidth)
    {
        if (lLineNodes is null || lRootNode is null || lContentHost is null)
            return;

        var children = lRootNode.Children;
        var childCount = children.Count;
        var position = 0;
        for (var i = first; i <= last && i < lLinesCount && i < childCount; i++)
        {
            var node = lLineNodes[i];
            if (node is null)
            {
                var textNode = children[i];
                var element = textNode.Materialize();
                if (element is null)
                    continue;

                node = DocumentNode.CreateNodeForElement(element);
                node.TextView = this;
                node.TextNodeReference = textNode;
                lLineNodes[i] = node;
            }

            lContentHost.InsertNode(node, position);
            position++;
        }
    }

    /// <summary>
    /// Removes a node from the host and clears its links to this view. Callers clear its array slot
    /// or placement entry.
    /// </summary>
    private void RecycleNode(DocumentNode node)
    {
        lContentHost?.RemoveNode(node);
        node.TextNodeReference = null;
        node.TextView = null;
        node.Detach();
    }

    /// <summary>
    /// Recycles every node below lLinesCount and marks the realized range empty.
    /// </summary>
    private void RecycleAllNodes()
    {
        if (lLineNodes is null)
            return;

        for (var i = 0; i < lLinesCount; i++)
        {
            if (lLineNodes[i] is { } node)
            {
                RecycleNode(node);
                lLineNodes[i] = null;
            }
        }

        lFirstRealizedIndex = -1;
        lLastRealizedIndex = -1;
    }

    private protected IReadOnlyDictionary<NestedPlacement, DocumentNode> NodesByPlacement => lNestedPlacements;

    private protected DocumentNode? GetNodeByPlacement(in NestedPlacement placement)
    {
        return lNestedPlacements.TryGetValue(placement, out var node) ? node : null;
    }

    /// <summary>
    /// Reuses the node at placement only when it presents the same flow document; otherwise the old
    /// node is removed and replaced. New nodes join the host and add one reference to their flow's
    /// event tracking.
    /// </summary>
    private protected NestedDocumentNode GetOrCreateNestedNode(in NestedPlacement placement, FlowDocument flowDocument)
    {
        if (lNestedPlacements.TryGetValue(placement, out var existing))
        {
            if (existing is NestedDocumentNode nested && nested.FlowDocument == flowDocument)
                return nested;
            RemoveNodeByPlacement(in placement);
        }

        var node = new NestedDocumentNode(flowDocument);
        node.TextView = this;
        node.TextNodeReference = flowDocument.TextDocument.RootNode;
        lContentHost?.AddNode(node);
        lNestedPlacements[placement] = node;
        TrackNestedFlow(flowDocument);
        return node;
    }

    /// <summary>
    /// Placement nodes built by a factory. The factory runs only when the placement is empty, and
    /// these nodes are not tracked as nested flows.
    /// </summary>
    private protected DocumentNode GetOrCreateNode(in NestedPlacement placement, Func<DocumentNode> factory)
    {
        if (lNestedPlacements.TryGetValue(placement, out var existing))
            return existing;

        var node = factory();
        lContentHost?.AddNode(node);
        lNestedPlacements[placement] = node;
        return node;
    }

    /// <summary>
    /// Removes each placement not in keep, or all of them when keep is null. Keys are collected
    /// first, because the dictionary cannot change during enumeration.
    /// </summary>
    private protected void RemoveNodesExcept(HashSet<NestedPlacement>? keep)
    {
        if (lNestedPlacements.Count == 0)
            return;

        List<NestedPlacement>? stale = null;
        foreach (var placement in lNestedPlacements.Keys)
        {
            if (keep is null || !keep.Contains(placement))
                (stale ??= new List<NestedPlacement>()).Add(placement);
        }

        if (stale is null)
            return;

        foreach (var placement in stale)
            RemoveNodeByPlacement(in placement);
    }

    /// <summary>
    /// Also drops the document lookup entry when it points at this node, and releases one reference
    /// on the flow's events.
    /// </summary>
    private protected void RemoveNodeByPlacement(in NestedPlacement placement)
    {
        if (!lNestedPlacements.Remove(placement, out var node))
            return;

        if (node is NestedDocumentNode nested)
        {
            if (lNestedDocumentsByTextDocument.TryGetValue(placement.Document2, out var registered) && registered == nested)
                lNestedDocumentsByTextDocument.Remove(placement.Document2);
            UntrackNestedFlow(nested.FlowDocument);
        }

        RecycleNode(node);
    }

    private protected void RemoveAllNodes()
    {
        if (lNestedPlacements.Count == 0)
            return;

        // Iterates a copy of the keys, since each removal changes the dictionary.
        foreach (var placement in new List<NestedPlacement>(lNestedPlacements.Keys))
            RemoveNodeByPlacement(in placement);
    }

    /// <summary>
    /// Gets the nested node presenting <paramref name="document"/>; when several exist, the one
    /// closest to the viewport center is chosen and remembered.
    /// </summary>
    internal NestedDocumentNode? GetNestedNodeForDocument(TextDocument document)
    {
        if (lNestedDocumentsByTextDocument.TryGetValue(document, out var registered))
            return registered;

        NestedDocumentNode? best = null;
        var bestDistance = double.PositiveInfinity;
        var center = lViewport.Height / 2;
        foreach (var node in lNestedPlacements.Values)
        {
            if (node is NestedDocumentNode nested && nested.Document == document)
            {
                // Distance between the node's vertical centre and the viewport centre. Example:
                // viewport 400 with nodes centred at 150 and 260: 50 against 60, so the first is
                // chosen.
                var distance = Math.Abs(nested.Bounds.Center.Y - center);
                if (distance < bestDistance)
                {
                    best = nested;
                    bestDistance = distance;
                }
            }
        }

        if (best is not null)
            lNestedDocumentsByTextDocument[document] = best;
        return best;
    }

    /// <summary>
    /// Makes node the answer for its document in later lookups, replacing any earlier choice.
    /// </summary>
    internal void RegisterNestedNode(NestedDocumentNode node)
    {
        var document = node.Document;
        if (document is not null)
            lNestedDocumentsByTextDocument[document] = node;
    }

    /// <summary>
    /// Measures the height of <paramref name="flowDocument"/> at the given width, using an existing
    /// nested node for it or a temporary one.
    /// </summary>
    private protected double MeasureDocumentHeight(FlowDocument flowDocument, double width, PageContext? pageContext, int footnoteNumber = 0)
    {
        // Without a host or blocks the height is 0.
        if (lContentHost is null || flowDocument.Blocks.Count == 0)
            return 0;

        var size = new Size(width, double.PositiveInfinity);
        // A placed node for the same flow is measured in place, keeping its own page context and
        // number.
        foreach (var node in lNestedPlacements.Values)
        {
            if (node is NestedDocumentNode nested && nested.FlowDocument == flowDocument)
            {
                nested.Measure(size);
                return nested.DesiredSize.Height;
            }
        }

        // Otherwise a temporary node with the given page context and footnote number is added,
        // measured, and recycled in finally even if measuring throws.
        var temporary = new NestedDocumentNode(flowDocument) { ActivePageContext = pageContext, FootnoteCount = footnoteNumber };
        temporary.TextView = this;
        temporary.TextNodeReference = flowDocument.TextDocument.RootNode;
        lContentHost.AddNode(temporary);
        try
        {
            temporary.Measure(size);
            return temporary.DesiredSize.Height;
        }
        finally
        {
            RecycleNode(temporary);
        }
    }

    /// <summary>
    /// Refreshes every node presenting flowDocument, then drops its cached height and remeasures
    /// through OnNestedDocumentRemoved.
    /// </summary>
    private protected void InvalidateNestedDocument(FlowDocument flowDocument)
    {
        foreach (var node in lNestedPlacements.Values)
        {
            if (node is NestedDocumentNode nested && nested.FlowDocument == flowDocument)
                nested.Refresh();
        }

        OnNestedDocumentRemoved(flowDocument);
    }

    private protected virtual void OnNestedDocumentRemoved(FlowDocument flowDocument)
    {
        if (flowDocument is PageBand pageBand)
        {
            // Band heights are cached by Id, footnote heights by their text document.
            lPageBandHeightsById.Remove(pageBand.Id);
        }
        else if (flowDocument is Footnote && flowDocument.RawTextDocument is { } document)
        {
            lFootnoteHeights.Remove(document);
        }

        InvalidateMeasure();
    }

    /// <summary>
    /// Whether the continuous layout shows header and footer; derived views can override it.
    /// </summary>
    private protected virtual bool ShowsPageBands => ShowPageBandsInContinuousLayout;

    private protected virtual bool ShowsFootnotes => true;

    /// <summary>
    /// Measures the header band, footer band and footnotes shown around the continuous content.
    /// </summary>
    private void UpdateLiveBands()
    {
        lLiveHeaderBandHeight = 0;
        lLiveBottomBandsHeight = 0;
        lLiveFooterBandHeight = 0;
        lLiveFootnotesHeight = 0;

        // With nothing to show or no document, subscriptions and cached heights are dropped and
        // all band heights stay 0.
        if (!(ShowsPageBands || ShowsFootnotes) || lTextDocument is null || Document is not { } flowDocument)
        {
            if (lPageBandDocumentsById.Count > 0)
                ClearPageBandCache();
            if (lFootnoteDocuments.Count > 0)
                ClearFootnoteCache();
            return;
        }

        // Heights depend on the column width, so a new width invalidates both height caches.
        if (lLiveColumnWidth != _pageColumnWidth)
        {
            lPageBandHeightsById.Clear();
            lFootnoteHeights.Clear();
            lLiveColumnWidth = _pageColumnWidth;
        }

        TextPageBand? header = null;
        TextPageBand? footer = null;
        if (ShowsPageBands)
        {
            // Only the default header and footer appear in the continuous layout.
            header = lTextDocument.PageBands.Find(PageBandRole.Header, PageBandRule.Default);
            footer = lTextDocument.PageBands.Find(PageBandRole.Footer, PageBandRule.Default);
        }
        else if (lPageBandDocumentsById.Count > 0)
        {
            ClearPageBandCache();
        }

        // Nested nodes of bands that changed or stopped showing are removed before heights are
        // measured.
        PruneStaleNestedNodes(header, footer);
        if (header is not null)
            lLiveHeaderBandHeight = GetPageBandHeight(flowDocument, header);
        if (footer is not null)
            lLiveFooterBandHeight = GetPageBandHeight(flowDocument, footer);

        var footnotes = lTextDocument.Footnotes;
        if (ShowsFootnotes && footnotes.Count > 0)
        {
            // The separator space comes first. Example: two footnotes of 30 and 18 give 12 + 48 =
            // 60.
            var height = lFootnoteSeparatorSpace;
            for (var i = 0; i < footnotes.Count; i++)
                height += GetFootnoteHeight(flowDocument, footnotes[i], i + 1);
            lLiveFootnotesHeight = height;
        }
        else if (lFootnoteDocuments.Count > 0)
        {
            ClearFootnoteCache();
        }

        // Footnotes sit above the footer, and together they form the bottom band padding.
        lLiveBottomBandsHeight = lLiveFootnotesHeight + lLiveFooterBandHeight;
    }

    /// <summary>
    /// Subscribes once per footnote document. Returns the cached height, or measures the wrapped
    /// footnote at the column width with its 1-based number and caches it.
    /// </summary>
    private double GetFootnoteHeight(FlowDocument flowDocument, TextFootnote footnote, int number)
    {
        if (!lFootnoteDocuments.ContainsKey(footnote.Document))
        {
            lFootnoteDocuments[footnote.Document] = footnote;
            footnote.Document.Changed += OnFootnoteDocumentChanged;
        }

        if (lFootnoteHeights.TryGetValue(footnote.Document, out var cached))
            return cached;

        var height = MeasureDocumentHeight(flowDocument.Footnotes.WrapFootnote(footnote), _pageColumnWidth, null, number);
        lFootnoteHeights[footnote.Document] = height;
        return height;
    }

    /// <summary>
    /// Subscribes once per band Id. Returns the cached height, or measures the wrapped band at the
    /// column width without a page context and caches it.
    /// </summary>
    private double GetPageBandHeight(FlowDocument flowDocument, TextPageBand pageBand)
    {
        if (!lPageBandDocumentsById.ContainsKey(pageBand.Id))
        {
            lPageBandDocumentsById[pageBand.Id] = pageBand;
            pageBand.Document.Changed += OnPageBandDocumentChanged;
        }

        if (lPageBandHeightsById.TryGetValue(pageBand.Id, out var cached))
            return cached;

        var height = MeasureDocumentHeight(flowDocument.PageBands.WrapPageBand(pageBand), _pageColumnWidth, null, 0);
        lPageBandHeightsById[pageBand.Id] = height;
        return height;
    }

    /// <summary>
    /// contentTop and contentBottom are the arranged top and bottom of the realized nodes. The
    /// header goes directly above contentTop, footnotes directly below contentBottom, and the
    /// footer below the footnotes.
    /// </summary>
    private void ArrangeLiveBands(double contentTop, double contentBottom, bool showTop, bool showBottom)
    {
        // Cleared first, so the separator disappears whenever footnotes are not arranged.
        lFootnoteSeparatorOffset = null;
        if (lTextDocument is null || Document is not { } flowDocument)
            return;

        if (ShowsPageBands)
        {
            ArrangePageBand(
                flowDocument,
                lTextDocument.PageBands.Find(PageBandRole.Header, PageBandRule.Default),
                PageBandRole.Header,
                showTop,
                contentTop - lLiveHeaderBandHeight,
                lLiveHeaderBandHeight);
        }

        var footerTop = contentBottom;
        if (ShowsFootnotes && lLiveFootnotesHeight > 0)
        {
            ArrangeFootnotes(flowDocument, contentBottom, showBottom);
            footerTop += lLiveFootnotesHeight;
        }

        if (ShowsPageBands)
        {
            ArrangePageBand(
                flowDocument,
                lTextDocument.PageBands.Find(PageBandRole.Footer, PageBandRule.Default),
                PageBandRole.Footer,
                showBottom,
                footerTop,
                lLiveFooterBandHeight);
        }
    }

    /// <summary>
    /// Footnotes stack down from top plus the separator space. Each takes the larger of its cached
    /// and current heights, so the stack fills the height reserved during measure.
    /// </summary>
    private void ArrangeFootnotes(FlowDocument flowDocument, double top, bool visible)
    {
        var footnotes = lTextDocument!.Footnotes;
        var y = top + lFootnoteSeparatorSpace;
        for (var i = 0; i < footnotes.Count; i++)
        {
            var footnote = footnotes[i];
            var placement = new NestedPlacement(0, footnote.Document, NoteSlot);
            if (!visible)
            {
                RemoveNodeByPlacement(in placement);
                continue;
            }

            var node = GetOrCreateNestedNode(in placement, flowDocument.Footnotes.WrapFootnote(footnote));
            // Numbers follow list position, so reordering footnotes renumbers them.
            node.FootnoteCount = i + 1;
            node.Measure(new Size(_pageColumnWidth, double.PositiveInfinity));
            var height = lFootnoteHeights.TryGetValue(footnote.Document, out var cached)
                ? Math.Max(cached, node.DesiredSize.Height)
                : node.DesiredSize.Height;
            node.Arrange(new Rect(_pageColumnLeft, y, _pageColumnWidth, height));
            y += height;
        }

        lFootnoteSeparatorOffset = visible ? top : null;
    }

    /// <summary>
    /// Removes the band's node when it is not visible. Otherwise the band is arranged at least as
    /// tall as its measured height, even when the reserved height is smaller.
    /// </summary>
    private void ArrangePageBand(FlowDocument flowDocument, TextPageBand? pageBand, PageBandRole role, bool visible, double top, double height)
    {
        if (pageBand is null)
            return;

        var placement = new NestedPlacement(0, pageBand.Document, (int)role);
        if (!visible)
        {
            RemoveNodeByPlacement(in placement);
            return;
        }

        var node = GetOrCreateNestedNode(in placement, flowDocument.PageBands.WrapPageBand(pageBand));
        node.Measure(new Size(_pageColumnWidth, double.PositiveInfinity));
        node.Arrange(new Rect(_pageColumnLeft, top, _pageColumnWidth, Math.Max(height, node.DesiredSize.Height)));
    }

    /// <summary>
    /// Removes the nested nodes of footnotes and page bands that are no longer shown.
    /// </summary>
    private void PruneStaleNestedNodes(TextPageBand? header, TextPageBand? footer)
    {
        if (lNestedPlacements.Count == 0)
            return;

        List<NestedPlacement>? stale = null;
        foreach (var placement in lNestedPlacements.Keys)
        {
            // Only page-0 placements of documents other than the main one belong to the live
            // bands; all others are left alone.
            if (placement.Page != 0 || placement.Document2 == lTextDocument)
                continue;

            // Footnote placements go when footnotes are hidden or their document is no longer a
            // footnote. Band placements go when the current band for their role presents another
            // document or none.
            if (placement.Slot == NoteSlot)
            {
                if (!ShowsFootnotes || !IsFootnoteDocument(placement.Document2))
                    (stale ??= new List<NestedPlacement>()).Add(placement);
            }
            else
            {
                var pageBand = placement.Slot == (int)PageBandRole.Header ? header : footer;
                if (pageBand is null || pageBand.Document != placement.Document2)
                    (stale ??= new List<NestedPlacement>()).Add(placement);
            }
        }

        if (stale is null)
            return;

        foreach (var placement in stale)
            RemoveNodeByPlacement(in placement);
    }

    /// <summary>
    /// Tells whether document is the shown default header or footer, or null when it is neither or
    /// bands are hidden.
    /// </summary>
    private PageBandRole? GetPageBandRole(TextDocument document)
    {
        if (!ShowsPageBands || lTextDocument is null)
            return null;

        var header = lTextDocument.PageBands.Find(PageBandRole.Header, PageBandRule.Default);
        if (header is not null && header.Document == document)
            return PageBandRole.Header;

        var footer = lTextDocument.PageBands.Find(PageBandRole.Footer, PageBandRule.Default);
        if (footer is not null && footer.Document == document)
            return PageBandRole.Footer;

        return null;
    }

    /// <summary>
    /// Linear scan over the main document's footnotes.
    /// </summary>
    private bool IsFootnoteDocument(TextDocument document)
    {
        if (lTextDocument is null)
            return false;

        foreach (var footnote in lTextDocument.Footnotes)
        {
            if (footnote.Document == document)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Unsubscribes before clearing, so no handler outlives its cache entry.
    /// </summary>
    private void ClearPageBandCache()
    {
        foreach (var pageBand in lPageBandDocumentsById.Values)
            pageBand.Document.Changed -= OnPageBandDocumentChanged;
        lPageBandDocumentsById.Clear();
        lPageBandHeightsById.Clear();
    }

    private void OnPageBandDocumentChanged(object? sender, DocumentChangedEventArgs e)
    {
        // Band heights are keyed by Id rather than by document, so any band edit clears them all.
        lPageBandHeightsById.Clear();
        InvalidateMeasure();
    }

    private void ClearFootnoteCache()
    {
        foreach (var footnote in lFootnoteDocuments.Values)
            footnote.Document.Changed -= OnFootnoteDocumentChanged;
        lFootnoteDocuments.Clear();
        lFootnoteHeights.Clear();
    }

    private void OnFootnoteDocumentChanged(object? sender, DocumentChangedEventArgs e)
    {
        // Only the changed footnote's height is dropped.
        if (sender is TextDocument document)
            lFootnoteHeights.Remove(document);
        InvalidateMeasure();
    }

    private void OnFootnotesChanged(object? sender, EventArgs e)
    {
        OnFootnotesChangedInternal();
    }

    private protected virtual void OnFootnotesChangedInternal()
    {
        // Footnote numbering follows list position, so footnote nodes and the paragraphs of the
        // main document are refreshed along with the caches.
        ClearFootnoteCache();
        RefreshFootnoteNodes();
        RefreshFootnoteReferenceParagraphs();
        InvalidateMeasure();
    }

    private void RefreshFootnoteReferenceParagraphs()
    {
        if (lTextDocument is null)
            return;

        // Refreshes the enclosing paragraph of each enumerated node. lastParagraph skips repeats
        // only for consecutive nodes in the same paragraph.
        TextNode? lastParagraph = null;
        foreach (var textNode in lTextDocument.EnumerateNodes())
        {
            var paragraph = textNode.Parent;
            while (paragraph is not null && paragraph.Kind != TextDocumentNodeKind.Paragraph)
                paragraph = paragraph.Parent;

            if (paragraph is not null && paragraph != lastParagraph)
            {
                lastParagraph = paragraph;
                OnNodeContentChanged(paragraph);
            }
        }
    }

    private void RefreshFootnoteNodes()
    {
        foreach (var node in lNestedPlacements.Values)
        {
            // Nodes with a footnote count above zero are the footnote nodes.
            if (node is NestedDocumentNode nested && nested.FootnoteCount > 0)
                nested.Refresh();
        }
    }

    /// <summary>
    /// Subscribes only on the first reference. Example: a second placement of the same flow raises
    /// the count to 2 without subscribing again, and UntrackNestedFlow unsubscribes only when the
    /// count falls from 1.
    /// </summary>
    private void TrackNestedFlow(FlowDocument flowDocument)
    {
        if (lNestedFlows.TryGetValue(flowDocument, out var count))
        {
            lNestedFlows[flowDocument] = count + 1;
            return;
        }

        lNestedFlows[flowDocument] = 1;
        flowDocument.ChildIndexChanged += OnNestedFlowChildIndexChanged;
        if (flowDocument.RawTextDocument is { } document)
            document.ContentChanged += OnNestedNodePropertyChanged;
    }

    private void UntrackNestedFlow(FlowDocument flowDocument)
    {
        if (!lNestedFlows.TryGetValue(flowDocument, out var count))
            return;

        if (count > 1)
        {
            lNestedFlows[flowDocument] = count - 1;
            return;
        }

        lNestedFlows.Remove(flowDocument);
        flowDocument.ChildIndexChanged -= OnNestedFlowChildIndexChanged;
        if (flowDocument.RawTextDocument is { } document)
            document.ContentChanged -= OnNestedNodePropertyChanged;
    }

    private void OnNestedFlowChildIndexChanged(object? sender, ChildIndexChangedEventArgs e)
    {
        if (sender is FlowDocument flowDocument)
            InvalidateNestedDocument(flowDocument);
    }

    private void OnNestedNodePropertyChanged(TextNode textNode, AvaloniaPropertyChangedEventArgs e)
    {
        // Walks to the root text node and invalidates its owning flow if that flow is tracked.
        var root = textNode;
        while (root.Parent is not null)
            root = root.Parent;

        if (root.Owner is FlowDocument flowDocument && lNestedFlows.ContainsKey(flowDocument))
            InvalidateNestedDocument(flowDocument);
    }

    /// <inheritdoc/>
    public override void Render(DrawingContext context)
    {
        base.Render(context);

        if (ShowPageBounds)
            DrawPageBounds(context);

        // Footnote separator line.
        if (PageOverlayBounds is { } bounds)
        {
            // The line runs through the vertical middle of the separator space. Example: bounds Y
            // 500 and height 12 give 506.
            var y = bounds.Y + bounds.Height * 0.5;
            context.DrawLine(new Pen(Brushes.Gray, 1), new Point(bounds.X, y), new Point(bounds.Right, y));
        }
    }

    internal Rect? PageOverlayBounds
    {
        get
        {
            if (lFootnoteSeparatorOffset is not { } offset || lContentHost is null)
                return null;

            // Converts the separator offset from content-host coordinates to this control's,
            // falling back to the padding corner when no translation exists. The rectangle spans a
            // third of the column width.
            var origin = lContentHost.TranslatePoint(new Point(0, 0), this) ?? new Point(Padding.Left, Padding.Top);
            return new Rect(origin.X + _pageColumnLeft, origin.Y + offset, _pageColumnWidth / 3, lFootnoteSeparatorSpace);
        }
    }

    private void DrawPageBounds(DrawingContext context)
    {
        var pagePadding = PagePadding;
        var padding = Padding;
        var brush = PageBoundsBrush;
        if (brush is null)
            return;

        var top = padding.Top;
        var bottom = Bounds.Height - padding.Bottom;
        var left = padding.Left;
        var right = Bounds.Width - padding.Right;
        if (bottom - top <= 0 || right <= left)
            return;

        // Column and page edges in control coordinates, from the column metrics of the last
        // measure.
        var columnLeft = left + _pageColumnLeft;
        var columnRight = columnLeft + _pageColumnWidth;
        var pageLeft = columnLeft - pagePadding.Left;
        var pageRight = columnRight + pagePadding.Right;
        var hasPagePadding = pagePadding.Left > 0 || pagePadding.Top > 0 || pagePadding.Right > 0 || pagePadding.Bottom > 0;
        var hasFixedPageWidth = lTextDocument?.PageSetup is { IsPageWidthFixed: true, PageWidth: not null };

        // Fixed page width without page padding: a solid rectangle frames the page when it is
        // inset from the left edge by more than half a unit.
        if (hasFixedPageWidth && !hasPagePadding && pageLeft > left + 0.5)
        {
            var pen = new Pen(brush, 1);
            context.DrawRectangle(pen, new Rect(pageLeft, top, pageRight - pageLeft, bottom - top));
        }

        if (!hasPagePadding)
            return;

        // Dashes of 4 units separated by gaps of 3.
        var dashedPen = new Pen(brush, 1) { DashStyle = new DashStyle(new double[] { 4, 3 }, 0) };

        if (pagePadding.Left > 0 && columnLeft > pageLeft + 0.5)
            context.DrawLine(dashedPen, new Point(columnLeft, top), new Point(columnLeft, bottom));

        if (pagePadding.Right > 0 && columnRight < pageRight - 0.5)
            context.DrawLine(dashedPen, new Point(columnRight, top), new Point(columnRight, bottom));

        // Top and bottom margin lines are drawn only when the first or last block is realized, at
        // that node's arranged edge.
        if (pagePadding.Top > 0 && lLineNodes is not null && lFirstRealizedIndex == 0 && lLineNodes[0] is { } firstNode)
        {
            var y = top + firstNode.Bounds.Top;
            if (y > top && y < bottom)
                context.DrawLine(dashedPen, new Point(Math.Max(pageLeft, left), y), new Point(Math.Min(pageRight, right), y));
        }

        if (pagePadding.Bottom > 0 && lLineNodes is not null && lLinesCount > 0
            && lLastRealizedIndex == lLinesCount - 1 && lLineNodes[lLinesCount - 1] is { } lastNode)
        {
            var y = top + lastNode.Bounds.Bottom;
            if (y > top && y < bottom)
                context.DrawLine(dashedPen, new Point(Math.Max(pageLeft, left), y), new Point(Math.Min(pageRight, right), y));
        }
    }

    #region IScrollable / ILogicalScrollable implementation

    Size IScrollable.Extent => lExtent;

    Vector IScrollable.Offset
    {
        get => lScrollOffset;
        set
        {
            var coerced = CoerceOffset(value);
            var delta = value.Y - lScrollOffset.Y;
            // Deltas beyond twice the viewport height, or 64 at least, are treated as jumps.
            // Example: viewport 300 gives 600.
            var maxDelta = Math.Max(lViewport.Height * 2, 64);

            if (lScrollOffset == coerced)
            {
                // The offset is clamped (e.g. the extent estimate is too small): keep the scroll as a
                // relative move of the anchor so the content still follows the input.
                if (Math.Abs(delta) < 0.01 || lPendingLineVisibility >= 0)
                    return;
                lPendingAnchorDelta += MathUtilities.Clamp(delta, -maxDelta, maxDelta);
                InvalidateMeasure();
                return;
            }

            // Small moves accumulate as a delta applied to the anchor, so content moves by exactly
            // the requested distance. Large moves, or moves while another request is pending,
            // re-resolve the anchor from the absolute offset by estimate.
            if (Math.Abs(delta) <= maxDelta && double.IsNaN(lPendingAnchorVerticalOffset) && lPendingLineVisibility < 0)
            {
                lPendingAnchorDelta += delta;
            }
            else
            {
                lPendingAnchorVerticalOffset = coerced.Y;
                lPendingAnchorDelta = 0;
                lPendingLineVisibility = -1;
            }

            lScrollOffset = coerced;
            InvalidateMeasure();
            NotifyScrollInvalidated();
        }
    }

    Size IScrollable.Viewport => lViewport;

    bool IScrollable.CanHorizontallyScroll => lCanHorizontallyScroll;

    bool IScrollable.CanVerticallyScroll => lCanVerticallyScroll;

    bool ILogicalScrollable.CanHorizontallyScroll
    {
        get => lCanHorizontallyScroll;
        set => lCanHorizontallyScroll = value;
    }

    bool ILogicalScrollable.CanVerticallyScroll
    {
        get => lCanVerticallyScroll;
        set => lCanVerticallyScroll = value;
    }

    bool ILogicalScrollable.IsLogicalScrollEnabled => true;

    /// <summary>
    /// Example: a default line height of 16 gives a step of 48.
    /// </summary>
    Size ILogicalScrollable.ScrollSize => new Size(1, GetDefaultLineHeight() * 3);

    Size ILogicalScrollable.PageScrollSize => new Size(lViewport.Width, lViewport.Height);

    event EventHandler? ILogicalScrollable.ScrollInvalidated
    {
        add => lScrollInvalidated += value;
        remove => lScrollInvalidated -= value;
    }

    bool ILogicalScrollable.BringIntoView(Control target, Rect targetRect)
    {
        if (lLineNodes is null || lRootNode is null || lContentHost is null || lFirstRealizedIndex < 0)
            return false;

        var found = false;
        for (var i = lFirstRealizedIndex; i <= lLastRealizedIndex && i < lLinesCount; i++)
        {
            // Only targets inside realized line nodes are handled; nested nodes are not searched.
            if (ReferenceEquals(lLineNodes[i], target) || IsVisualDescendant(target, lLineNodes[i]))
            {
                found = true;
                break;
            }
        }

        if (!found)
            return false;

        var origin = target.TranslatePoint(default, lContentHost);
        if (!origin.HasValue)
            return false;

        // Smallest scroll that shows the rectangle, with the top edge winning when it does not
        // fit. Example: viewport 300 and rect 280–320 give +20; rect -10–40 gives -10.
        var rect = targetRect.Translate(new Vector(origin.Value.X, origin.Value.Y));
        var delta = 0.0;
        if (rect.Bottom > lViewport.Height)
            delta = rect.Bottom - lViewport.Height;
        if (rect.Top < delta)
            delta = rect.Top;
        if (Math.Abs(delta) < 0.5)
            return false;

        ((IScrollable)this).Offset = new Vector(lScrollOffset.X, lScrollOffset.Y + delta);
        return true;
    }

    /// <summary>
    /// Returns null for every direction.
    /// </summary>
    Control? ILogicalScrollable.GetControlInDirection(Avalonia.Input.NavigationDirection direction, Control? from)
    {
        return null;
    }

    void ILogicalScrollable.RaiseScrollInvalidated(EventArgs e)
    {
        lScrollInvalidated?.Invoke(this, e);
    }

    #endregion IScrollable / ILogicalScrollable implementation

    /// <summary>
    /// Scrolls so that the block containing <paramref name="position"/> is visible.
    /// </summary>
    public void EnsurePositionVisible(TextPointer position)
    {
        if (position is null || lRootNode is null || lLinesCount == 0)
            return;

        var document = position.TextDocument;
        // Positions inside footnotes or bands scroll through ScrollToPointer.
        if (document is not null && document != lTextDocument)
        {
            ScrollToPointer(position);
            return;
        }

        // Climbs to the top-level block that holds the position.
        var topLevel = position.AdjacentNode;
        while (topLevel.Parent is not null && !topLevel.Parent.IsRoot)
            topLevel = topLevel.Parent;

        var index = LeafIndex(lRootNode, topLevel);
        if (index < 0)
            return;

        var node = lLineNodes is not null && index < lLinesCount ? lLineNodes[index] : null;
        // The base ScrollToPointer returns false for main-document positions, so an unrealized
        // block falls through to the index scroll.
        if (node is null && ScrollToPointer(position))
            return;

        // A realized block and no absolute request pending: the delta comes from its arranged
        // bounds, shifted by the scroll still waiting for a measure.
        if (node is not null && double.IsNaN(lPendingAnchorVerticalOffset) && lPendingLineVisibility < 0)
        {
            var pendingDelta = ContentScrollDelta;
            var top = node.Bounds.Top - pendingDelta;
            var bottom = node.Bounds.Bottom - pendingDelta;
            var delta = 0.0;
            if (bottom > lViewport.Height)
                delta = bottom - lViewport.Height;
            if (top < delta)
                delta = top;
            if (Math.Abs(delta) < 0.5)
                return;

            ((IScrollable)this).Offset = new Vector(lScrollOffset.X, lScrollOffset.Y + delta);
            return;
        }

        // Otherwise scroll by index, aligning the node's bottom when the target lies below the
        // anchor.
        var anchor = lPendingLineVisibility >= 0 ? lPendingLineVisibility : lAnchorIndex;
        ScrollToRealizedIndex(index, index > anchor);
    }

    /// <summary>
    /// Replaces any pending delta or absolute offset. The offset set here is only an estimate for
    /// the scrollbar; RealizeViewport places the node exactly.
    /// </summary>
    private protected void ScrollToRealizedIndex(int index, bool alignBottom)
    {
        lPendingLineVisibility = index;
        lPendingLineVisibilityFully = alignBottom;
        lPendingAnchorDelta = 0;
        lPendingAnchorVerticalOffset = double.NaN;

        var offset = CoerceOffset(new Vector(lScrollOffset.X, GetPageBandPadding().Top + GetEstimatedHeight(0, index)));
        if (lScrollOffset != offset)
        {
            lScrollOffset = offset;
            NotifyScrollInvalidated();
        }

        InvalidateMeasure();
    }

    /// <summary>
    /// Returns to the very top and drops every pending request.
    /// </summary>
    private void ResetAnchor()
    {
        lAnchorIndex = 0;
        lOffsetInsideContent = double.NegativeInfinity;
        lAnchorNode = null;
        lPendingAnchorDelta = 0;
        lPendingAnchorVerticalOffset = double.NaN;
        lPendingLineVisibility = -1;
    }

    /// <summary>
    /// The scroll distance requested since the last measure, which the arranged nodes do not yet reflect.
    /// </summary>
    private double ContentScrollDelta
    {
        get
        {
            // A pending node request: the difference between the current offset and the offset at
            // the last measure. An absolute request: its target minus that offset, plus any later
            // delta. Otherwise the plain delta.
            if (lPendingLineVisibility >= 0)
                return lScrollOffset.Y - lMeasuredOffsetY;
            if (!double.IsNaN(lPendingAnchorVerticalOffset))
                return lPendingAnchorVerticalOffset - lMeasuredOffsetY + lPendingAnchorDelta;
            return lPendingAnchorDelta;
        }
    }

    /// <summary>
    /// Example: extent 1000 and viewport 300 allow Y from 0 to 700, and a request for 900 becomes
    /// 700.
    /// </summary>
    private Vector CoerceOffset(Vector offset)
    {
        var maxX = Math.Max(0, lExtent.Width - lViewport.Width);
        var maxY = Math.Max(0, lExtent.Height - lViewport.Height);
        return new Vector(MathUtilities.Clamp(offset.X, 0, maxX), MathUtilities.Clamp(offset.Y, 0, maxY));
    }

    /// <summary>
    /// A changed extent re-clamps the offset and notifies scroll viewers; an unchanged one does
    /// nothing.
    /// </summary>
    private void SetExtent(double width, double height)
    {
        var extent = new Size(width, height);
        if (lExtent != extent)
        {
            lExtent = extent;
            lScrollOffset = CoerceOffset(lScrollOffset);
            NotifyScrollInvalidated();
        }
    }

    private void NotifyScrollInvalidated()
    {
        lScrollInvalidated?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Example: heights 20, 30 and 40 make the average 30.
    /// </summary>
    private void RecordLineHeight(double height)
    {
        lTextLineHeightSum += height;
        lTextLineHeightCount++;
        lTextLineHeight = lTextLineHeightSum / lTextLineHeightCount;
    }

    #region ITextView implementation

    /// <inheritdoc/>
    TextDocument? ITextView.TextDocument => lTextDocument;

    /// <inheritdoc/>
    bool ITextView.IsLayoutValid => IsArrangeValid;

    /// <inheritdoc/>
    event EventHandler? ITextView.LayoutUpdated
    {
        // Forwards to the control's own LayoutUpdated event.
        add => LayoutUpdated += value;
        remove => LayoutUpdated -= value;
    }

    /// <summary>
    /// Gets the bounds of a <see cref="TextPointer"/> relative to this control.
    /// </summary>
    /// <param name="position">The text position.</param>
    /// <param name="direction">The <see cref="LogicalDirection"/> of the position.</param>
    /// <returns>The bounds of the text pointer in control coordinates.</returns>
    public Rect GetRectangleFromTextPosition(TextPointer position, LogicalDirection direction)
    {
        if (position is null || lRootNode is null)
            return default;

        // Empty document: a zero-width caret rectangle, one default line high, at the column's
        // top-left.
        if (lLinesCount == 0)
        {
            var padding = Padding;
            return new Rect(padding.Left + _pageColumnLeft, padding.Top + GetPageBandPadding().Top, 0, GetDefaultLineHeight());
        }

        var (node, _) = ResolveNode(position);
        if (node is null)
            return default;

        var rectFromTextPointer = node.GetRectFromTextPointer(position, direction);
        if (rectFromTextPointer is null)
            return default;

        var rect = rectFromTextPointer.Value;
        // Maps the node-local rectangle into this control; TransformToAABB keeps the result
        // axis-aligned under any transform.
        var transformToVisual = node.TransformToVisual(this);
        if (!transformToVisual.HasValue)
            return rect;
        return rect.TransformToAABB(transformToVisual.Value);
    }

    /// <summary>
    /// Gets the <see cref="TextPointer"/> at a relative control location.
    /// </summary>
    /// <param name="point">The point in control coords.</param>
    /// <param name="snapToText">Flag indicating if there is no hit on text, return the nearest text position</param>
    /// <returns>The text position.</returns>
    public TextPointer? GetTextPositionFromPoint(Point point, bool snapToText)
    {
        if (lRootNode is null || lLinesCount == 0)
        {
            // Empty document with snapping: a point above the control gives the start, and
            // anything else the end.
            if (!snapToText)
                return null;

            if (lTextDocument is null)
                return null;

            return point.Y < 0 ? lTextDocument.ContentStart : lTextDocument.ContentEnd;
        }

        if (lLineNodes is null || lFirstRealizedIndex < 0)
            return null;

        var translatedPoint = TranslatePointToContent(point);
        // Adding the pending scroll delta maps the point into the last arranged bounds, so hits
        // match the content shown once that scroll is applied.
        var pointContentSpace = new Point(translatedPoint.X, translatedPoint.Y + ContentScrollDelta);

        // Footnotes and page bands are hit first.
        var nestedHit = HitTestNode(pointContentSpace);
        if (nestedHit is not null)
            return ResolveTextPointer(nestedHit, pointContentSpace, snapToText);

        // Find the first and last realized line nodes for boundary logic
        DocumentNode? firstLineNode = null;
        DocumentNode? lastLineNode = null;
        for (var n = lFirstRealizedIndex; n <= lLastRealizedIndex && n < lLinesCount; n++)
        {
            var node = lLineNodes[n];
            if (node is not null)
            {
                firstLineNode ??= node;
                lastLineNode = node;
            }
        }

        if (firstLineNode is null || lastLineNode is null)
            return null;

        // Above the first realized node
        if (pointContentSpace.Y < firstLineNode.Bounds.Top)
        {
            // Above the first realized node: null unless the first block is realized and snapping
            // is on. Above the top band padding gives the document's start; inside it, the first
            // node is hit below.
            if (lFirstRealizedIndex > 0 || !snapToText)
                return null;

            if (pointContentSpace.Y <= firstLineNode.Bounds.Top - GetPageBandPadding().Top)
            {
                if (lTextDocument is null)
                    return null;
                return lTextDocument.GetBlockStartPointer2(lTextDocument.ContentStart)
                    ?? lTextDocument.ContentStart.CreatePointer(0, LogicalDirection.Backward);
            }
        }

        // Below the last realized node
        if (pointContentSpace.Y >= lastLineNode.Bounds.Bottom)
        {
            // Below the last realized node: null unless the last block is realized and snapping is
            // on, then the document's end.
            if (lLastRealizedIndex < lLinesCount - 1 || !snapToText)
                return null;

            if (lTextDocument is null)
                return null;
            return lTextDocument.GetBlockEndPointer2(lTextDocument.ContentEnd)
                ?? lTextDocument.ContentEnd.CreatePointer(lTextDocument.Length, LogicalDirection.Forward);
        }

        // Within the realized range: the first node whose bottom lies below the point
        DocumentNode? targetNode = null;
        // Example: node bottoms at 100, 180 and 260 with the point at 150 select the second node.
        // Any point past all bottoms takes the last realized node.
        for (var n = lFirstRealizedIndex; n <= lLastRealizedIndex && n < lLinesCount; n++)
        {
            var node = lLineNodes[n];
            if (node is not null && (pointContentSpace.Y < node.Bounds.Bottom || n == lLastRealizedIndex))
            {
                targetNode = node;
                break;
            }
        }

        if (targetNode is null)
            return null;

        return ResolveTextPointer(targetNode, pointContentSpace, snapToText);
    }

    /// <summary>
    /// Hit-tests the node directly. When snapping, clamps X into the node, then falls back to the
    /// nearer content edge by the node's midline.
    /// </summary>
    private static TextPointer? ResolveTextPointer(DocumentNode node, Point point, bool snapToText)
    {
        var pointer = node.HitTestPoint(point);
        if (pointer is not null)
            return pointer;

        if (snapToText)
        {
            // Snap horizontally into the node and try again; otherwise use the nearer content edge.
            var clampedX = MathUtilities.Clamp(point.X, node.Bounds.Left, node.Bounds.Right);
            var clampedPoint = new Point(clampedX, point.Y);
            var hitPointer = node.HitTestPoint(clampedPoint);
            if (hitPointer is not null)
                return hitPointer;

            var midY = node.Bounds.Top + node.Bounds.Height * 0.5;
            return point.Y > midY ? node.ContentEnd : node.ContentStart;
        }

        return null;
    }

    /// <summary>
    /// Gets the line at the specified text position.
    /// </summary>
    public ITextLine? GetLineFromPosition(TextPointer position)
    {
        if (position is null)
            return null;

        var (node, index) = ResolveNode(position);
        if (node is null)
            return null;

        // A forward position at the end of a block that lies outside that block belongs to the
        // first line of the next block.
        var contentRange = node.ContentRange;
        // Example: a block ending at offset 42 and a forward pointer at 42 whose adjacent node
        // lies outside that block resolve to the next block's first line, when that block is
        // realized.
        if (index >= 0
            && contentRange is not null
            && position.Offset == contentRange.End.Offset
            && position.LogicalDirection == LogicalDirection.Forward
            && !IsWithin(position.AdjacentNode, node.TextNodeReference))
        {
            var nextIndex = index + 1;
            if (nextIndex < lLinesCount && lLineNodes is not null && lLineNodes[nextIndex] is { } nextNode)
            {
                var nextInfo = nextNode.GetLineFromPosition(position);
                if (nextInfo is { IsValid: true })
                    return nextInfo.Value;
            }
        }

        var lineInfo = node.GetLineFromPosition(position);
        if (lineInfo is { IsValid: true })
            return lineInfo.Value;
        return null;
    }

    /// <summary>
    /// Gets the line below the specified current line.
    /// </summary>
    public ITextLine? GetNextLine(ITextLine currentLine)
    {
        if (currentLine is null || GetLineTextDocument(currentLine) is not { } document)
            return null;

        // An empty line has no offsets to step from; continue at the next block.
        if (currentLine.Length == 0)
            return GetNextLineFromPinnedLine(currentLine);

        if (TryGetBoundaryLine(currentLine, forward: true, out var boundaryLine))
            return boundaryLine;

        // Offsets of the line's end are stepped over to find the next line.
        var forwardPointer = document.CreatePointer(currentLine.EndPosition.Offset, LogicalDirection.Forward);
        if (forwardPointer is null)
            return null;

        var nextLine = GetLineFromPosition(forwardPointer);
        if (nextLine is null)
            return null; // Last line.

        // The position resolved back to the same line: step one offset further.
        if (AreEqual(currentLine, nextLine))
        {
            // Example: the line ends at 42 and a pointer at 42 still gives this line, so 43 is
            // tried. If that also gives it, there is no next line.
            var overshotOffset = currentLine.EndPosition.Offset + 1;
            if (overshotOffset > document.Length)
                return null;
            var overshotPointer = document.CreatePointer(overshotOffset, LogicalDirection.Forward);
            if (overshotPointer is null)
                return null;
            nextLine = GetLineFromPosition(overshotPointer);
            if (nextLine is not null && AreEqual(currentLine, nextLine))
                return null;
        }
        return nextLine;
    }

    /// <summary>
    /// Gets the line above the specified current line.
    /// </summary>
    public ITextLine? GetPreviousLine(ITextLine currentLine)
    {
        if (currentLine is null || GetLineTextDocument(currentLine) is not { } document)
            return null;

        // An empty line has no offsets to step from; continue at the previous block.
        if (currentLine.Length == 0)
            return GetPreviousLineFromPinnedLine(currentLine);

        // The preceding sibling is an empty block: go to it through the block navigation.
        if (currentLine.ContainingElement is DocumentNode containingNode
            && containingNode.TextNodeReference is { Parent: not null } lineTextNode)
        {
            // An empty preceding block has no offsets to land on, so it is reached through sibling
            // navigation instead.
            var index = lineTextNode.GetIndexInParent();
            if (index > 0 && lineTextNode.Parent.Children[index - 1].Span.Length == 0)
                return GetPreviousLineFromPinnedLine(currentLine);
        }

        if (TryGetBoundaryLine(currentLine, forward: false, out var boundaryLine))
            return boundaryLine;

        var backwardPointer = document.CreatePointer(currentLine.StartPosition.Offset, LogicalDirection.Backward);
        if (backwardPointer is null)
            return null;

        var previousLine = GetLineFromPosition(backwardPointer);
        if (previousLine is null)
            return null; // First line.

        if (AreEqual(currentLine, previousLine))
        {
            // Example: the line starts at 10 and a backward pointer at 10 gives this line again,
            // so 9 is tried; below 0 there is no previous line.
            var overshotOffset = currentLine.StartPosition.Offset - 1;
            if (overshotOffset < 0)
                return null;
            var overshotPointer = document.CreatePointer(overshotOffset, LogicalDirection.Backward);
            if (overshotPointer is null)
                return null;
            previousLine = GetLineFromPosition(overshotPointer);
            if (previousLine is not null && AreEqual(currentLine, previousLine))
                return null;
        }
        return previousLine;
    }

    /// <summary>
    /// When <paramref name="currentLine"/> is the first (or last) line of its block, resolves the
    /// adjacent line in the previous (or next) block.
    /// </summary>
    private bool TryGetBoundaryLine(ITextLine currentLine, bool forward, out ITextLine? line)
    {
        line = null;
        if (currentLine.ContainingElement is not DocumentNode node
            || GetLineTextDocument(currentLine) is not { } document)
        {
            return false;
        }

        var nodeStart = node.ContentStart;
        var nodeEnd = node.ContentEnd;
        if (nodeStart is null || nodeEnd is null)
            return false;

        if (forward)
        {
            // Only a line touching the node's end (going down) or its start (going up) crosses to
            // a sibling block.
            if (currentLine.EndPosition.Offset != nodeEnd.Offset)
                return false;
        }
        else if (currentLine.StartPosition.Offset != nodeStart.Offset)
        {
            return false;
        }

        var siblingPointer = forward ? document.GetNextSiblingPointer(nodeStart) : document.GetPreviousSiblingPointer(nodeStart);
        if (siblingPointer is null)
            return false;

        var siblingNode = document.ResolveNodeAt(siblingPointer);
        if (siblingNode is null)
            return false;

        // Going up lands on the last line of the previous block.
        var target = siblingPointer;
        // Going up into a non-empty block uses its end, so the caret lands on its last line rather
        // than its first.
        if (!forward && siblingNode.Span.Length > 0)
            target = document.CreateEndPointer(siblingNode);

        line = GetLineFromPosition(target);
        return line is not null;
    }

    /// <summary>
    /// Gets the text position at the start of the line containing the specified position.
    /// </summary>
    public TextPointer? GetPositionAtLineStart(TextPointer position)
    {
        var line = GetLineFromPosition(position);
        if (line is null || GetTextDocument(position) is not { } document)
            return null;

        // An empty line maps to its node's content start.
        if (line.Length == 0 && line.ContainingElement is DocumentNode node && node.ContentStart is not null)
            return node.ContentStart;

        return document.CreatePointer(line.StartPosition.Offset, line.StartPosition.Direction);
    }

    /// <summary>
    /// Gets the text position at the end of the line containing the specified position.
    /// </summary>
    public TextPointer? GetPositionAtLineEnd(TextPointer position)
    {
        var line = GetLineFromPosition(position);
        if (line is null || GetTextDocument(position) is not { } document)
            return null;

        if (line.Length == 0 && line.ContainingElement is DocumentNode node && node.ContentEnd is not null)
            return node.ContentEnd;

        // A wrapped line ends before the wrap point; only a line ending in a break keeps its direction.
        var direction = line.HasLineBreak ? line.EndPosition.Direction : LogicalDirection.Backward;
        return document.CreatePointer(line.EndPosition.Offset, direction);
    }

    /// <summary>
    /// Gets the text position on the given line closest to the specified horizontal position.
    /// </summary>
    public TextPointer? GetPositionAtLineX(ITextLine line, double x)
    {
        if (line is null || lTextDocument is null)
            return null;

        // Inside side-by-side containers (e.g. table cells) the horizontal position picks the column.
        if (line.ContainingElement is DocumentNode elementNode)
        {
            // A hit in another column of a side-by-side container returns that column's position
            // directly.
            var centerY = line.Bounds.Top + line.Bounds.Height * 0.5;
            var columnPointer = HitTestChildBand(elementNode, x, centerY);
            if (columnPointer is not null)
                return columnPointer;
        }

        if (line.Length == 0 && line.ContainingElement is DocumentNode emptyNode && emptyNode.ContentStart is { } emptyStart)
            return emptyStart;

        // Clamp X to line bounds — callers may pass X values outside the line range
        // (e.g. saved column offset from a longer line being applied to a shorter line)
        var clampedX = MathUtilities.Clamp(x, line.Bounds.Left, line.Bounds.Right);
        var halfLineHeight = line.Bounds.Top + line.Bounds.Height * 0.5;
        var point = new Point(clampedX, halfLineHeight);

        if (line.ContainingElement is DocumentNode nodeOwner)
        {
            // The point is translated from this control into the coordinates of the node's parent,
            // or of the content host for a top-level node. If no translation exists, the
            // view-level hit test is used.
            Point? localPoint = nodeOwner.ParentNode is { } parentNode
                ? this.TranslatePoint(point, parentNode)
                : TranslatePointToContent(point);
            if (!localPoint.HasValue)
                return GetTextPositionFromPoint(point, true);

            var hit = nodeOwner.HitTestPoint(localPoint.Value);
            if (hit is not null)
            {
                // The end of a wrapped line must stay on this line rather than the next one.
                if (!line.HasLineBreak
                    && hit.Offset == line.EndPosition.Offset
                    && hit.LogicalDirection == LogicalDirection.Forward)
                {
                    return hit.CreatePointer(hit.Offset, LogicalDirection.Backward);
                }
                return hit;
            }

            // With no hit, the nearer content edge is chosen by the node's midline.
            var bounds = nodeOwner.Bounds;
            var midY = bounds.Top + bounds.Height * 0.5;
            return localPoint.Value.Y <= midY ? nodeOwner.ContentStart : nodeOwner.ContentEnd;
        }

        return GetTextPositionFromPoint(point, true);
    }

    /// <summary>
    /// Gets the visible <see cref="ITextLine"/> at or following the specified <see cref="TextPointer"/> position.
    /// </summary>
    public ITextLine? GetVisibleLineAtOrAfter(TextPointer position)
    {
        if (position is null || lTextDocument is null || lLineNodes is null || lFirstRealizedIndex < 0)
            return null;

        var currentLine = GetLineFromPosition(position);
        if (currentLine is not null)
            return currentLine;

        var posDocument = position.TextDocument;
        if (posDocument is not null && posDocument != lTextDocument)
            return null;

        // First realized node whose content reaches the position; the line at its content start is
        // returned.
        for (var n = lFirstRealizedIndex; n <= lLastRealizedIndex && n < lLinesCount; n++)
        {
            var node = lLineNodes[n];
            if (node is null)
                continue;

            var range = node.ContentRange;
            if (range is null || range.End.Offset < position.Offset)
                continue;

            var probe = range.Start.CreatePointer(range.Start.Offset, LogicalDirection.Forward);
            if (probe is null)
                continue;

            var line = node.GetLineFromPosition(probe);
            if (line is { IsValid: true })
                return line.Value;
        }

        return null;
    }
    #endregion ITextView implementation

    /// <summary>
    /// Finds the realized node presenting <paramref name="element"/>, also inside footnotes and page bands.
    /// </summary>
    internal DocumentNode? FindNodeForElement(RichTextElement element)
    {
        if (lRootNode is null || lLineNodes is null)
            return null;

        var textNode = element.Model;
        if (textNode is null)
            return null;

        Span<int> path = stackalloc int[8];
        var depth = 0;
        var topLevel = textNode;
        for (; topLevel.Parent is not null && !topLevel.Parent.IsRoot; topLevel = topLevel.Parent)
        {
            var childIndex = topLevel.GetIndexInParent();
            if (childIndex < 0 || depth >= path.Length)
                return null;
            path[depth++] = childIndex;
        }

        // Unlike FindRealizedNode, a path that cannot be followed gives null rather than the
        // container reached.
        DocumentNode? node;
        var document = element.TextDocument;
        if (document is not null && document != lTextDocument)
        {
            // Elements of another document go through that document's nested node, whose children
            // are indexed by the nested root's children.
            var nested = GetNestedNodeForDocument(document);
            if (nested is null)
                return null;

            var index = LeafIndex(document.RootNode, topLevel);
            if (index < 0 || index >= nested.ChildNodes.Count)
                return null;
            node = nested.ChildNodes[index];
        }
        else
        {
            var index = LeafIndex(lRootNode, topLevel);
            if (index < 0 || index >= lLinesCount)
                return null;
            node = lLineNodes[index];
            if (node is null)
                return null;
        }

        for (var i = depth - 1; i >= 0; i--)
        {
            if (node is not ContainerNode container || path[i] >= container.ChildNodes.Count)
                return null;
            node = container.ChildNodes[path[i]];
        }

        return node;
    }

    /// <summary>
    /// Resolves the top-level node containing <paramref name="position"/> and its index, falling
    /// back to the nested node of the position's document.
    /// </summary>
    private (DocumentNode? Node, int Index) ResolveNode(TextPointer position)
    {
        var topLevel = position.AdjacentNode;
        while (topLevel.Parent is not null && !topLevel.Parent.IsRoot)
            topLevel = topLevel.Parent;

        // The index is returned even when the node comes from the nested fallback, so it can be -1
        // or point at a null slot.
        var index = lRootNode is not null ? LeafIndex(lRootNode, topLevel) : -1;
        var node = index >= 0 && index < lLinesCount && lLineNodes is not null ? lLineNodes[index] : null;
        node ??= FindNodeForPointer(position);
        return (node, index);
    }

    /// <summary>
    /// Positions in another document resolve to that document's nested node; the main document
    /// yields null.
    /// </summary>
    private protected virtual DocumentNode? FindNodeForPointer(TextPointer position)
    {
        var document = position.TextDocument;
        if (document is null || document == lTextDocument)
            return null;
        return GetNestedNodeForDocument(document);
    }

    /// <summary>
    /// The first placement whose bounds contain the point wins, and a nested node becomes the
    /// registered answer for its document.
    /// </summary>
    private protected virtual DocumentNode? HitTestNode(Point point)
    {
        foreach (var node in lNestedPlacements.Values)
        {
            if (node.Bounds.Contains(point))
            {
                if (node is NestedDocumentNode nested)
                    RegisterNestedNode(nested);
                return node;
            }
        }

        return null;
    }

    /// <summary>
    /// Scrolls to a position inside a footnote or page band. Returns false for positions in the
    /// main document.
    /// </summary>
    private protected virtual bool ScrollToPointer(TextPointer position)
    {
        var document = position.TextDocument;
        if (document is null || document == lTextDocument)
            return false;

        var nested = GetNestedNodeForDocument(document);
        if (nested is null)
        {
            // Without a node: a header scrolls to the top, and a footer or footnote to the bottom,
            // where double.MaxValue is clamped to the maximum offset.
            if (GetPageBandRole(document) is { } role)
            {
                ((IScrollable)this).Offset = new Vector(lScrollOffset.X, role == PageBandRole.Header ? 0 : double.MaxValue);
                return true;
            }

            if (ShowsFootnotes && IsFootnoteDocument(document))
            {
                ((IScrollable)this).Offset = new Vector(lScrollOffset.X, double.MaxValue);
                return true;
            }

            return false;
        }

        // Uses the pointer's rectangle inside the nested node, or the whole node when it has none.
        var pointerRect = nested.GetRectFromTextPointer(position, position.LogicalDirection);
        var rect = pointerRect is { } localRect
            ? localRect.Translate(new Vector(nested.Bounds.X, nested.Bounds.Y))
            : nested.Bounds;
        var delta = 0.0;
        if (rect.Bottom > lViewport.Height)
            delta = rect.Bottom - lViewport.Height;
        if (rect.Top < delta)
            delta = rect.Top;
        if (Math.Abs(delta) >= 0.5)
            ((IScrollable)this).Offset = new Vector(lScrollOffset.X, lScrollOffset.Y + delta);
        // Returns true even when no scroll was needed, telling callers the position was handled.
        return true;
    }

    /// <summary>
    /// Converts a point from this control into the content host's coordinates, leaving it unchanged
    /// when no host or translation exists.
    /// </summary>
    private Point TranslatePointToContent(Point point)
    {
        if (lContentHost is null)
            return point;
        return this.TranslatePoint(point, lContentHost).GetValueOrDefault(point);
    }

    /// <summary>
    /// Two lines are equal when start offset, end offset and containing element all match; null
    /// never equals anything.
    /// </summary>
    private static bool AreEqual(ITextLine? first, ITextLine? second)
    {
        if (first is null || second is null)
            return false;

        return first.StartPosition.Offset == second.StartPosition.Offset
            && first.EndPosition.Offset == second.EndPosition.Offset
            && Equals(first.ContainingElement, second.ContainingElement);
    }

    /// <summary>
    /// Steps from the node's content start to the next sibling block and takes the line there.
    /// </summary>
    private ITextLine? GetNextLineFromPinnedLine(ITextLine line)
    {
        if (line.ContainingElement is not DocumentNode node || GetLineTextDocument(line) is not { } document)
            return null;

        var start = node.ContentStart;
        if (start is null)
            return null;

        var next = document.GetNextSiblingPointer(start);
        if (next is null)
            return null;

        return GetLineFromPosition(next);
    }

    /// <summary>
    /// Walks up from <paramref name="node"/> to the nearest layout-transparent container and hits the
    /// column at <paramref name="x"/> when it differs from the one holding the node.
    /// </summary>
    private TextPointer? HitTestChildBand(DocumentNode node, double x, double y)
    {
        // Walks up to the nearest layout-transparent container and hit-tests the column at x
        // there. Returns null when no such container exists.
        var current = node;
        while (current.ParentNode is { } parent)
        {
            if (parent is ContainerNode { IsLayoutTransparent: true } container)
                return HitTestSiblingColumn(container, current, x, y);
            current = parent;
        }

        return null;
    }

    private TextPointer? HitTestSiblingColumn(ContainerNode container, DocumentNode current, double x, double y)
    {
        // Picks the child with the greatest left edge not past x. Example: children at 0, 200 and
        // 400 with x = 250 pick the one at 200. It returns null when that is the column already
        // holding the line.
        DocumentNode? column = null;
        var columnLeft = double.NegativeInfinity;
        foreach (var child in container.ChildNodes)
        {
            if (child.TranslatePoint(new Point(0, 0), this) is { } origin && origin.X <= x && origin.X > columnLeft)
            {
                columnLeft = origin.X;
                column = child;
            }
        }

        if (column is null || column == current)
            return null;

        var left = column.TranslatePoint(new Point(0, 0), this) is { } columnOrigin ? columnOrigin.X : columnLeft;
        var right = left + column.DesiredSize.Width;
        var clampedX = MathUtilities.Clamp(x, left, right);
        // X is clamped into the column before hit-testing, so the result stays inside it; a failed
        // translation or hit gives the column's start.
        var localPoint = this.TranslatePoint(new Point(clampedX, y), container);
        if (!localPoint.HasValue)
            return column.ContentStart;

        return column.HitTestPoint(localPoint.Value) ?? column.ContentStart;
    }

    /// <summary>
    /// Steps from the node's content start to the previous sibling block and takes the line there.
    /// </summary>
    private ITextLine? GetPreviousLineFromPinnedLine(ITextLine line)
    {
        if (line.ContainingElement is not DocumentNode node || GetLineTextDocument(line) is not { } document)
            return null;

        var start = node.ContentStart;
        if (start is null)
            return null;

        var previous = document.GetPreviousSiblingPointer(start);
        if (previous is null)
            return null;

        return GetLineFromPosition(previous);
    }

    /// <summary>
    /// True when ancestor appears among the visual parents of visual; visual itself is not
    /// compared.
    /// </summary>
    private static bool IsVisualDescendant(Visual visual, Visual? ancestor)
    {
        if (ancestor is null)
            return false;

        for (var current = Avalonia.VisualTree.VisualExtensions.GetVisualParent(visual); current is not null; current = Avalonia.VisualTree.VisualExtensions.GetVisualParent(current))
        {
            if (current == ancestor)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Identifies a nested node (footnote or page band) by page, document and slot.
    /// </summary>
    private protected readonly record struct NestedPlacement(int Page, TextDocument Document2, int Slot)
    {
        /// <summary>
        /// Value equality over Page, Document2 and Slot makes this a dictionary key, so one
        /// document needs a different page or slot to be placed twice. This controls the record's
        /// ToString member list, printing Document2 under the label Document.
        /// </summary>
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Page = ");
            builder.Append(Page.ToString());
            builder.Append(", Document = ");
            builder.Append((object?)Document2);
            builder.Append(", Slot = ");
            builder.Append(Slot.ToString());
            return true;
        }
    }
}
