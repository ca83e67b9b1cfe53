using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Threading;

namespace Avalonia.Controls.Documents.Primitives
{
    /// <summary>
    /// A text view that shows its document as pages: the content column is as wide as a page's
    /// content area, the column is cut into pages of the page's content height, and each page can
    /// be brought into view or drawn on its own (for printing), with its page number known to the
    /// page-number fields it shows.
    /// </summary>
    public class PagedTextView : InteractiveTextView
    {
        public static readonly StyledProperty<Size?> PageSizeProperty =
            AvaloniaProperty.Register<PagedTextView, Size?>(nameof(PageSize));

        public static readonly StyledProperty<Thickness?> PageMarginsProperty =
            AvaloniaProperty.Register<PagedTextView, Thickness?>(nameof(PageMargins));

        public static readonly StyledProperty<double> PageGapProperty =
            AvaloniaProperty.Register<PagedTextView, double>(nameof(PageGap), 16);

        public static readonly StyledProperty<double> ZoomProperty =
            AvaloniaProperty.Register<PagedTextView, double>(nameof(Zoom), 1);

        public static readonly StyledProperty<PageZoomMode> ZoomModeProperty =
            AvaloniaProperty.Register<PagedTextView, PageZoomMode>(nameof(ZoomMode));

        public static readonly StyledProperty<double> MinZoomProperty =
            AvaloniaProperty.Register<PagedTextView, double>(nameof(MinZoom), 0.1);

        public static readonly StyledProperty<double> MaxZoomProperty =
            AvaloniaProperty.Register<PagedTextView, double>(nameof(MaxZoom), 5);

        public static readonly StyledProperty<IBrush> PageBackgroundProperty =
            AvaloniaProperty.Register<PagedTextView, IBrush>(nameof(PageBackground), Brushes.White);

        public static readonly StyledProperty<IBrush> PageBorderBrushProperty =
            AvaloniaProperty.Register<PagedTextView, IBrush>(nameof(PageBorderBrush), Brushes.Gray);

        public static readonly StyledProperty<double> PageBandDistanceProperty =
            AvaloniaProperty.Register<PagedTextView, double>(nameof(PageBandDistance), PageBandPolicy.DefaultDistance);

        /// <summary>
        /// The page a view is laid out for, which page-number fields show.
        /// </summary>
        public static readonly AttachedProperty<PageContext?> PageContextProperty =
            AvaloniaProperty.RegisterAttached<PagedTextView, TextViewBase, PageContext?>("PageContext");

        public static readonly DirectProperty<PagedTextView, int> PageCountProperty =
            AvaloniaProperty.RegisterDirect<PagedTextView, int>(nameof(PageCount), o => o.PageCount);

        public static readonly DirectProperty<PagedTextView, int> CurrentPageNumberProperty =
            AvaloniaProperty.RegisterDirect<PagedTextView, int>(nameof(CurrentPageNumber), o => o.CurrentPageNumber);

        public static readonly DirectProperty<PagedTextView, double> EffectiveZoomProperty =
            AvaloniaProperty.RegisterDirect<PagedTextView, double>(nameof(EffectiveZoom), o => o.EffectiveZoom);

        public static readonly DirectProperty<PagedTextView, bool> IsPaginationCompleteProperty =
            AvaloniaProperty.RegisterDirect<PagedTextView, bool>(nameof(IsPaginationComplete), o => o.IsPaginationComplete);

        private int _pageCount = 1;
        private int _currentPageNumber = 1;
        private double _effectiveZoom = 1;
        private bool _isPaginationComplete;
        private int _layoutVersion;

        public Size? PageSize { get => GetValue(PageSizeProperty); set => SetValue(PageSizeProperty, value); }

        public Thickness? PageMargins { get => GetValue(PageMarginsProperty); set => SetValue(PageMarginsProperty, value); }

        public double PageGap { get => GetValue(PageGapProperty); set => SetValue(PageGapProperty, value); }

        public double Zoom { get => GetValue(ZoomProperty); set => SetValue(ZoomProperty, value); }

        public PageZoomMode ZoomMode { get => GetValue(ZoomModeProperty); set => SetValue(ZoomModeProperty, value); }

        public double MinZoom { get => GetValue(MinZoomProperty); set => SetValue(MinZoomProperty, value); }

        public double MaxZoom { get => GetValue(MaxZoomProperty); set => SetValue(MaxZoomProperty, value); }

        public IBrush PageBackground { get => GetValue(PageBackgroundProperty); set => SetValue(PageBackgroundProperty, value); }

        public IBrush PageBorderBrush { get => GetValue(PageBorderBrushProperty); set => SetValue(PageBorderBrushProperty, value); }

        public double PageBandDistance { get => GetValue(PageBandDistanceProperty); set => SetValue(PageBandDistanceProperty, value); }

        public int PageCount { get => _pageCount; private set => SetAndRaise(PageCountProperty, ref _pageCount, value); }

        public int CurrentPageNumber { get => _currentPageNumber; private set => SetAndRaise(CurrentPageNumberProperty, ref _currentPageNumber, value); }

        public double EffectiveZoom { get => _effectiveZoom; private set => SetAndRaise(EffectiveZoomProperty, ref _effectiveZoom, value); }

        public bool IsPaginationComplete { get => _isPaginationComplete; private set => SetAndRaise(IsPaginationCompleteProperty, ref _isPaginationComplete, value); }

        /// <summary>
        /// Counts the layouts that changed the pages; a print job compares it to know its pages are stale.
        /// </summary>
        internal int LayoutVersion => _layoutVersion;

        /// <summary>
        /// The page size: the one set, else the document's page setup, else A4.
        /// </summary>
        public Size ViewportPageSize
        {
            get
            {
                if (PageSize is { } size)
                    return size;
                var setup = Document?.RawTextDocument?.PageSetup;
                return new Size(
                    setup?.PageWidth is { } width && width > 0 ? width : PageSizes.A4.Width,
                    setup?.PageHeight is { } height && height > 0 ? height : PageSizes.A4.Height);
            }
        }

        /// <summary>
        /// The page margins: the ones set, else the document's page padding.
        /// </summary>
        public Thickness ResolvedPageMargins => PageMargins ?? Document?.PagePadding ?? default;

        public Size GetPageSize(int pageIndex) => ViewportPageSize;

        public Thickness GetPageMargins(int pageIndex) => ResolvedPageMargins;

        private double PageContentHeight => Math.Max(1, ViewportPageSize.Height - ResolvedPageMargins.Top - ResolvedPageMargins.Bottom);

        private protected override Size GetColumnMeasureSize()
        {
            var margins = ResolvedPageMargins;
            return new Size(Math.Max(0, ViewportPageSize.Width - margins.Left - margins.Right), double.PositiveInfinity);
        }

        private protected override double GetScaleFactor(Size viewport)
        {
            var zoom = ZoomMode switch
            {
                PageZoomMode.FitWidth when viewport.Width > 0 => viewport.Width / ViewportPageSize.Width,
                PageZoomMode.FitPage when viewport.Width > 0 && viewport.Height > 0 =>
                    Math.Min(viewport.Width / ViewportPageSize.Width, viewport.Height / ViewportPageSize.Height),
                _ => Zoom,
            };
            zoom = Math.Clamp(zoom, MinZoom, Math.Max(MinZoom, MaxZoom));
            EffectiveZoom = zoom;
            return zoom;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var result = base.ArrangeOverride(finalSize);
            UpdatePages();
            return result;
        }

        private void UpdatePages()
        {
            var extent = ((IScrollable)this).Extent.Height;
            var count = Math.Max(1, (int)Math.Ceiling(extent / PageContentHeight));
            if (count != PageCount)
                _layoutVersion++;
            PageCount = count;
            var offset = ((IScrollable)this).Offset.Y;
            CurrentPageNumber = Math.Clamp((int)(offset / PageContentHeight) + 1, 1, PageCount);
            IsPaginationComplete = true;
        }

        /// <summary>
        /// Scrolls page <paramref name="pageNumber"/> (one-based, clamped to the pages there are) to the top.
        /// </summary>
        public void BringPageIntoView(int pageNumber)
        {
            var page = Math.Clamp(pageNumber, 1, Math.Max(1, PageCount));
            ((IScrollable)this).Offset = new Vector(((IScrollable)this).Offset.X, (page - 1) * PageContentHeight);
        }

        /// <summary>
        /// Lays the document out and counts its pages.
        /// </summary>
        public Task PaginateAsync(IProgress<int>? progress = null, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var size = ViewportPageSize;
            Measure(size);
            Arrange(new Rect(size));
            UpdatePages();
            progress?.Report(PageCount);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Draws page <paramref name="pageIndex"/> (zero-based): its slice of the content, inside the
        /// page margins, laid out with the page's number.
        /// </summary>
        public void RenderPage(DrawingContext context, int pageIndex)
        {
            var margins = ResolvedPageMargins;
            var contentHeight = PageContentHeight;
            SetValue(PageContextProperty, new PageContext(pageIndex + 1, PageCount));
            ((IScrollable)this).Offset = new Vector(0, pageIndex * contentHeight);
            var size = ViewportPageSize;
            Measure(size);
            Arrange(new Rect(size));

            var source = new Rect(0, 0, Bounds.Width, Math.Min(contentHeight, Bounds.Height));
            var brush = new VisualBrush(this)
            {
                SourceRect = new RelativeRect(source, RelativeUnit.Absolute),
                DestinationRect = new RelativeRect(new Rect(margins.Left, margins.Top, source.Width, source.Height), RelativeUnit.Absolute),
                Stretch = Stretch.None,
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Top,
            };
            context.FillRectangle(brush, new Rect(size));
            ClearValue(PageContextProperty);
        }

        /// <summary>
        /// The header or footer shown on the page that holds <paramref name="position"/>.
        /// </summary>
        internal PageBand? FindPageBandAt(TextPointer position, PageBandRole role)
        {
            if (Document is not { } document)
                return null;

            var rect = ((ITextView)this).GetRectangleFromTextPosition(position, LogicalDirection.Forward);
            var page = (int)((((IScrollable)this).Offset.Y + rect.Top) / PageContentHeight) + 1;
            var rule = page == 1 ? PageBandRule.FirstPage : page % 2 == 0 ? PageBandRule.EvenPage : PageBandRule.Default;
            return document.PageBands.Find(role, rule) ?? document.PageBands.Find(role, PageBandRule.Default);
        }
    }
}
