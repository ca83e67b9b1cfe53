using Avalonia.Automation.Peers;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls;

/// <summary>
/// Paginated, scrollable view of a <see cref="FlowDocument"/> with page separators,
/// zoom, and page navigation.
/// </summary>
[TemplatePart("PART_TextView", typeof(PagedTextView))]
[TemplatePart("PART_ScrollViewer", typeof(ScrollViewer))]
public class FlowDocumentPageViewer : FlowDocumentScrollViewer
{
    /// <summary>
    /// Width and height of the individual pages. If PageMargins are set those are
    /// subtracted from the value set here. If not set a default page size is calculated from the viewport size.
    /// </summary>
    public static readonly StyledProperty<Size?> PageSizeProperty
        = PagedTextView.PageSizeProperty.AddOwner<FlowDocumentPageViewer>();
    /// <summary>
    /// Every styled property here is added from PagedTextView's own definition with AddOwner. The
    /// viewer and the template's view therefore share one property identity, and values set here
    /// can flow to the view.
    /// </summary>
    public Size? PageSize
    {
        get => GetValue(PageSizeProperty);
        set => SetValue(PageSizeProperty, value);
    }

    /// <summary>
    /// Margins between the edges of each page and the inner content area.
    /// </summary>
    public static readonly StyledProperty<Thickness?> PageMarginsProperty
        = PagedTextView.PageMarginsProperty.AddOwner<FlowDocumentPageViewer>();
    public Thickness? PageMargins
    {
        get => GetValue(PageMarginsProperty);
        set => SetValue(PageMarginsProperty, value);
    }

    /// <summary>
    /// Vertical space rendered between adjacent pages.
    /// </summary>
    public static readonly StyledProperty<double> PageGapProperty
        = PagedTextView.PageGapProperty.AddOwner<FlowDocumentPageViewer>();
    public double PageGap
    {
        get => GetValue(PageGapProperty);
        set => SetValue(PageGapProperty, value);
    }

    /// <summary>
    /// Zoom factor applied to pages when <see cref="ZoomModeProperty"/> is <see cref="PageZoomMode.Custom"/>.
    /// </summary>
    public static readonly StyledProperty<double> ZoomProperty
        = PagedTextView.ZoomProperty.AddOwner<FlowDocumentPageViewer>();
    public double Zoom
    {
        get => GetValue(ZoomProperty);
        set => SetValue(ZoomProperty, value);
    }

    /// <summary>
    /// Gets or sets the <see cref="PagedTextView"/> zoom mode.
    /// </summary>
    public static readonly StyledProperty<PageZoomMode> ZoomModeProperty
        = PagedTextView.ZoomModeProperty.AddOwner<FlowDocumentPageViewer>();
    public PageZoomMode ZoomMode
    {
        get => GetValue(ZoomModeProperty);
        set => SetValue(ZoomModeProperty, value);
    }

    /// <summary>
    /// Minimum allowed custom zoom factor.
    /// </summary>
    public static readonly StyledProperty<double> MinZoomProperty
        = PagedTextView.MinZoomProperty.AddOwner<FlowDocumentPageViewer>();
    public double MinZoom
    {
        get => GetValue(MinZoomProperty);
        set => SetValue(MinZoomProperty, value);
    }

    /// <summary>
    /// Maximum allowed custom zoom factor.
    /// </summary>
    public static readonly StyledProperty<double> MaxZoomProperty
        = PagedTextView.MaxZoomProperty.AddOwner<FlowDocumentPageViewer>();
    public double MaxZoom
    {
        get => GetValue(MaxZoomProperty);
        set => SetValue(MaxZoomProperty, value);
    }

    /// <summary>
    /// Background brush drawn behind each page.
    /// </summary>
    public static readonly StyledProperty<IBrush> PageBackgroundProperty
        = PagedTextView.PageBackgroundProperty.AddOwner<FlowDocumentPageViewer>();
    public IBrush PageBackground
    {
        get => GetValue(PageBackgroundProperty);
        set => SetValue(PageBackgroundProperty, value);
    }

    /// <summary>
    /// Brush used to stroke the border around each page.
    /// </summary>
    public static readonly StyledProperty<IBrush> PageBorderBrushProperty
        = PagedTextView.PageBorderBrushProperty.AddOwner<FlowDocumentPageViewer>();
    public IBrush PageBorderBrush
    {
        get => GetValue(PageBorderBrushProperty);
        set => SetValue(PageBorderBrushProperty, value);
    }

    //
    // Read-only computed props, bound from the internal PagedTextView
    //

    /// <summary>
    /// Total page count after pagination completes.
    /// </summary>
    public static readonly DirectProperty<FlowDocumentPageViewer, int> PageCountProperty
        = AvaloniaProperty.RegisterDirect<FlowDocumentPageViewer, int>(
            nameof(PageCount), o => o.PageCount);
    /// <summary>
    /// Set only from the view, either when the template is applied or in
    /// PagedTextViewPropertyChanged. The private setter keeps the property read-only to callers.
    /// </summary>
    private int _pageCount;
    /// <summary>
    /// Total page count after pagination completes.
    /// </summary>
    public int PageCount
    {
        get => _pageCount;
        private set => SetAndRaise(PageCountProperty, ref _pageCount, value);
    }

    /// <summary>
    /// Indicates that the whole document has been paginated.
    /// </summary>
    public static readonly DirectProperty<FlowDocumentPageViewer, bool> IsPaginationCompleteProperty
        = AvaloniaProperty.RegisterDirect<FlowDocumentPageViewer, bool>(
            nameof(IsPaginationComplete), o => o.IsPaginationComplete);
    /// <summary>
    /// Mirrors the view's flag, and stays false until the view reports otherwise.
    /// </summary>
    private bool _isPaginationComplete;
    /// <summary>
    /// Indicates that the whole document has been paginated.
    /// </summary>
    public bool IsPaginationComplete
    {
        get => _isPaginationComplete;
        private set => SetAndRaise(IsPaginationCompleteProperty, ref _isPaginationComplete, value);
    }

    /// <summary>
    /// One-based page number the viewport is centered on.
    /// </summary>
    public static readonly DirectProperty<FlowDocumentPageViewer, int> CurrentPageNumberProperty
        = AvaloniaProperty.RegisterDirect<FlowDocumentPageViewer, int>(
            nameof(CurrentPageNumber), o => o.CurrentPageNumber);
    /// <summary>
    /// Stays 1 until a template is applied and the view reports its own value.
    /// </summary>
    private int _currentPageNumber = 1;
    /// <summary>
    /// Current page number close to the centre of the viewport.
    /// </summary>
    public int CurrentPageNumber
    {
        get => _currentPageNumber;
        private set => SetAndRaise(CurrentPageNumberProperty, ref _currentPageNumber, value);
    }

    /// <summary>
    /// Zoom factor currently applied (may differ from <see cref="Zoom"/> in fit modes).
    /// </summary>
    public static readonly DirectProperty<FlowDocumentPageViewer, double> EffectiveZoomProperty
        = AvaloniaProperty.RegisterDirect<FlowDocumentPageViewer, double>(
            nameof(EffectiveZoom), o => o.EffectiveZoom);
    /// <summary>
    /// Stays 1, meaning unscaled, until the view reports the zoom it actually applied. In fit modes
    /// that value can differ from Zoom.
    /// </summary>
    private double _effectiveZoom = 1d;
    /// <summary>
    /// Zoom factor currently applied (may differ from <see cref="Zoom"/> in fit modes).
    /// </summary>
    public double EffectiveZoom
    {
        get => _effectiveZoom;
        private set => SetAndRaise(EffectiveZoomProperty, ref _effectiveZoom, value);
    }

    /// <summary>
    /// Scrolls the viewer so the specified page is brought into view.
    /// </summary>
    /// <param name="pageNumber">One-based number of the page to display.</param>
    public void GoToPage(int pageNumber)
    {
        // Before a template is applied there is no view, and navigation does nothing. The page
        // number is passed on unchecked, so range handling rests with BringPageIntoView.
        _pagedTextView?.BringPageIntoView(pageNumber);
    }

    /// <summary>
    /// Scrolls to the page after <see cref="CurrentPageNumber"/>.
    /// </summary>
    public void NextPage()
    {
        // Adds 1 to the mirrored page number with no clamp. On the last page this asks for a page
        // one past PageCount.
        GoToPage(CurrentPageNumber + 1);
    }

    /// <summary>
    /// Scrolls to the page before <see cref="CurrentPageNumber"/>.
    /// </summary>
    public void PreviousPage()
    {
        // Subtracts 1 with no clamp. On page 1 this asks for page 0.
        GoToPage(CurrentPageNumber - 1);
    }

    /// <summary>
    /// Scrolls to the first page of the document.
    /// </summary>
    public void FirstPage()
    {
        GoToPage(1);
    }

    /// <summary>
    /// Scrolls to the last page of the document.
    /// </summary>
    public void LastPage()
    {
        // Uses the page count mirrored at the time of the call. While pagination is still running,
        // this is the count reported so far, not necessarily the document's final one.
        GoToPage(PageCount);
    }

    private PagedTextView? _pagedTextView;
    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        // Subscribe to events from new PagedTextView
        if (_pagedTextView != null)
        {
            // Detach from the previous part so that a re-templated viewer no longer mirrors values
            // from a view it has discarded.
            _pagedTextView.PropertyChanged -= PagedTextViewPropertyChanged;
        }

        // The template must supply a PagedTextView named PART_TextView. Every navigation call and
        // every mirrored read-only property depends on it.
        _pagedTextView = e.NameScope.Get<PagedTextView>("PART_TextView");

        _pagedTextView.PropertyChanged += PagedTextViewPropertyChanged;
        // PropertyChanged reports only later changes, so copy the current state now. Without this,
        // the mirrored values would keep their defaults until the view next changed each one.
        PageCount = _pagedTextView.PageCount;
        CurrentPageNumber = _pagedTextView.CurrentPageNumber;
        EffectiveZoom = _pagedTextView.EffectiveZoom;
        IsPaginationComplete = _pagedTextView.IsPaginationComplete;
    }

    /// <summary>
    /// Forwards the view's computed values into this control's direct properties. SetAndRaise
    /// raises a change only when the new value differs, so repeated identical values raise nothing.
    /// </summary>
    private void PagedTextViewPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        if (e.Property == PagedTextView.PageCountProperty)
        {
            PageCount = e.GetNewValue<int>();
        }
        else if (e.Property == PagedTextView.CurrentPageNumberProperty)
        {
            // The view decides which page counts as current. The viewer only copies the one-based
            // number.
            CurrentPageNumber = e.GetNewValue<int>();
        }
        else if (e.Property == PagedTextView.EffectiveZoomProperty)
        {
            // Reflects the zoom the view chose, which may come from a fit mode rather than from
            // the Zoom property.
            EffectiveZoom = e.GetNewValue<double>();
        }
        else if (e.Property == PagedTextView.IsPaginationCompleteProperty)
        {
            IsPaginationComplete = e.GetNewValue<bool>();
        }
    }
}
