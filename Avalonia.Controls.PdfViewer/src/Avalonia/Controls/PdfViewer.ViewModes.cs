/*
 * Implements the PDF viewer's page-number box, view-mode buttons, continuous-mode scroll
 * arithmetic, visible-range and spread calculations, scroll restore, pseudo-class refresh and
 * render-scale tracking. The continuous layout is modelled as pages stacked top to bottom, each
 * taking its height times ZoomLevel plus a 20.0 gap, and this same formula is repeated in every
 * scroll and range method, so they must change together. The mode buttons and their click handlers
 * share the isViewModeChanging flag, which makes the handlers return early while SyncModeButtons
 * is writing IsChecked. Render scale is clamped to at least 1 and at most MaxRenderScale, and the
 * last applied value sits in currentZoomFactor.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Threading;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        #region Event Handlers

        /// <summary>
        /// Number parsing wins over labels, so numeric text is never compared with page labels. An
        /// in-range number navigates. Out-of-range numbers such as "0" fall through to the final
        /// reset.
        /// </summary>
        private void NavigateToTypedPage()
        {
            if (pageNumberTextBox is null)
            {
                return;
            }

            // A non-numeric entry is matched against the page labels.
            if (int.TryParse(pageNumberTextBox.Text, out var pageNumber))
            {
                if (pageNumber >= 1 && pageNumber <= PageCount)
                {
                    GoToPage(pageNumber);
                    return;
                }
            }
            else if (loadedDocument is global::PdfDocumentAdapter pdfAdapter && pdfAdapter.IsOpen)
            {
                var name = pageNumberTextBox.Text?.Trim();
                if (name is not null)
                {
                    for (var i = 0; i < pdfAdapter.PageCount; i++)
                    {
                        // The first matching label wins, and the comparison ignores case. For
                        // example, "iv" labelling index 3 leads to GoToPage(4), because GoToPage
                        // takes 1-based numbers.
                        if (string.Equals(pdfAdapter.GetPageLabel(i), name, StringComparison.OrdinalIgnoreCase))
                        {
                            GoToPage(i + 1);
                            return;
                        }
                    }
                }
            }

            // Every path that did not navigate ends here, including a missing or unmatched label
            // and a closed adapter.
            UpdatePageNumberText();
        }

        /// <summary>
        /// Writes all three button states from ViewMode alone. The finally block clears the guard
        /// even if a setter throws; without it, every later click would be ignored.
        /// </summary>
        private void SyncModeButtons()
        {
            isViewModeChanging = true;
            try
            {
                if (continuousModeButton is not null)
                {
                    continuousModeButton.IsChecked = ViewMode == PdfViewMode.Continuous;
                }
                if (singlePageModeButton is not null)
                {
                    singlePageModeButton.IsChecked = ViewMode == PdfViewMode.SinglePage;
                }
                if (continuousToggle is not null)
                {
                    // The single two-page toggle shows checked for both two-page modes, although
                    // its click handler only ever selects TwoPages.
                    continuousToggle.IsChecked = ViewMode == PdfViewMode.TwoPages || ViewMode == PdfViewMode.TwoPagesContinuous;
                }
            }
            finally
            {
                isViewModeChanging = false;
            }
        }

        /// <summary>
        /// Must be paired with UnsubscribeModeButtons on the same button instances. If the fields
        /// are replaced before unsubscribing, the old buttons keep their handlers.
        /// </summary>
        private void SubscribeModeButtons()
        {
            if (continuousModeButton is not null)
                continuousModeButton.Click += OnContinuousModeClicked;
            if (singlePageModeButton is not null)
                singlePageModeButton.Click += OnSinglePageModeClicked;
            if (continuousToggle is not null)
                continuousToggle.Click += OnTwoPagesModeClicked;
        }

        private void UnsubscribeModeButtons()
        {
            if (continuousModeButton is not null)
                continuousModeButton.Click -= OnContinuousModeClicked;
            if (singlePageModeButton is not null)
                singlePageModeButton.Click -= OnSinglePageModeClicked;
            if (continuousToggle is not null)
                continuousToggle.Click -= OnTwoPagesModeClicked;
        }

        /// <summary>
        /// Each mode handler sets ViewMode, then resyncs so the other buttons uncheck, then moves
        /// focus.
        /// </summary>
        private void OnContinuousModeClicked(object? sender, RoutedEventArgs e)
        {
            if (isViewModeChanging) return;
            ViewMode = PdfViewMode.Continuous;
            SyncModeButtons();
            PostFocus();
        }

        private void OnSinglePageModeClicked(object? sender, RoutedEventArgs e)
        {
            if (isViewModeChanging) return;
            ViewMode = PdfViewMode.SinglePage;
            SyncModeButtons();
            PostFocus();
        }

        private void OnTwoPagesModeClicked(object? sender, RoutedEventArgs e)
        {
            if (isViewModeChanging) return;
            ViewMode = PdfViewMode.TwoPages;
            SyncModeButtons();
            PostFocus();
        }

        #endregion
        #region Continuous Mode Scroll

        /// <summary>
        /// Only acts in Continuous mode and needs a non-null anchorY. viewportHeight is accepted
        /// but not read here.
        /// </summary>
        private void ScrollToPageOffset(int pageIndex, double? viewportHeight, double? anchorY)
        {
            var document = loadedDocument;
            if (scrollViewer is null || document is null || anchorY is null) return;
            if (ViewMode != PdfViewMode.Continuous) return;
            if (pageIndex < 0 || pageIndex >= document.PageCount) return;

            var scaleFactor = ZoomLevel;

            try
            {
                var offsetY = 0.0;
                for (var i = 0; i < pageIndex; i++)
                {
                    var (_, height) = document.GetPageSize(i);
                    // Sums the scaled heights of the earlier pages plus a 20.0 gap after each. For
                    // example, two 792-high pages at zoom 1 put page index 2 at 1624.
                    offsetY += height * scaleFactor + 20.0;
                }

                var (_, targetHeight) = document.GetPageSize(pageIndex);
                // anchorY counts up from the page bottom, so the distance from the top is height
                // minus anchorY, then scaled. With height 800, anchorY 600 and zoom 1.5, the
                // result is 300. The clamp keeps the target inside the page.
                var anchorOffset = Math.Clamp((targetHeight - anchorY.Value) * scaleFactor, 0, targetHeight * scaleFactor);
                scrollViewer.Offset = new Vector(scrollViewer.Offset.X, offsetY + anchorOffset);
            }
            catch (ObjectDisposedException)
            {
                // Ignore - deferred task ran after document was disposed.
            }
        }

        /// <summary>
        /// Takes a 1-based number and scrolls to the page's top edge. Unlike ScrollToPageOffset, it
        /// does not check ViewMode.
        /// </summary>
        private void ScrollToPageNumber(int pageNumber)
        {
            var document = loadedDocument;
            if (scrollViewer is null || document is null) return;
            if (pageNumber < 1 || pageNumber > document.PageCount) return;

            var pageIndex = pageNumber - 1;
            var offsetY = 0.0;
            var scaleFactor = ZoomLevel;

            try
            {
                for (var i = 0; i < pageIndex; i++)
                {
                    var (_, height) = document.GetPageSize(i);
                    offsetY += height * scaleFactor + 20.0;
                }
            }
            catch (ObjectDisposedException)
            {
                return;
            }

            // The offset is only written if every page size was read, so a disposed document
            // leaves the scroll untouched.
            scrollViewer.Offset = new Vector(scrollViewer.Offset.X, offsetY);
        }

        /// <summary>
        /// The current page is the one whose band contains the viewport's vertical centre. For
        /// example, offset 1000 and height 600 give a centre of 1300. With 812-high bands, page 1
        /// ends at 812 and page 2 ends at 1624, so page 2 is chosen.
        /// </summary>
        private void OnScrollChanged(object? sender, ScrollChangedEventArgs e)
        {
            var document = loadedDocument;
            if (ViewMode != PdfViewMode.Continuous || document is null || scrollViewer is null) return;
            // Mobile and narrow layouts do not track the current page from scrolling.
            if (isMobileLayout || isNarrowLayout) return;

            var viewportCenter = scrollViewer.Offset.Y + scrollViewer.Viewport.Height / 2;

            var scaleFactor = ZoomLevel;
            var offsetY = 0.0;

            try
            {
                for (var i = 0; i < document.PageCount; i++)
                {
                    var (_, height) = document.GetPageSize(i);
                    var pageHeight = height * scaleFactor + 20.0;

                    if (offsetY + pageHeight > viewportCenter)
                    {
                        var newPage = i + 1;
                        if (newPage != CurrentPage)
                        {
                            // isMobileLayout stays true while CurrentPage is assigned, so any
                            // OnScrollChanged raised during that assignment returns early at the
                            // check above.
                            isMobileLayout = true;
                            CurrentPage = newPage;
                            isMobileLayout = false;
                        }
                        break;
                    }

                    offsetY += pageHeight;
                }
            }
            catch (ObjectDisposedException)
            {
                return;
            }

            // Rendering is restarted after every scroll, even when the page did not change. It is
            // skipped when the document was disposed.
            StartContinuousRender();
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Returns an inclusive index range, with (0, -1) meaning empty so loops from first to last
        /// run zero times. For example, visible pages 4–5 with extraPages 2 in a ten-page document
        /// give 2–7.
        /// </summary>
        private (int first, int last) GetRenderPageRange(int extraPages)
        {
            var document = loadedDocument;
            if (document is null)
            {
                return (0, -1);
            }

            var viewportTop = scrollViewer?.Offset.Y ?? 0;
            // Despite its name, this holds the viewport height, which GetVisiblePageRange adds to
            // the top. Bounds.Height is the fallback before the viewport has been measured.
            var viewportBottom = scrollViewer?.Viewport.Height ?? 0;
            if (viewportBottom <= 0)
            {
                viewportBottom = scrollViewer?.Bounds.Height ?? 0;
            }

            var (first, last) = GetVisiblePageRange(viewportTop, viewportBottom);
            if (first < 0)
            {
                // When no page overlaps the viewport, the range centres on the current page
                // (CurrentPage minus one, floored at 0) instead.
                first = last = Math.Max(0, CurrentPage - 1);
            }

            var buffer = Math.Max(0, extraPages);
            var bufferedFirst = Math.Max(0, first - buffer);
            var bufferedLast = Math.Min(document.PageCount - 1, last + buffer);
            return (bufferedFirst, bufferedLast);
        }

        /// <summary>
        /// The overlap test uses &gt;= and &lt;=, so a page that only touches an edge counts as
        /// visible. It returns (-1, -1) when nothing overlaps and (0, -1) if the document is
        /// disposed mid-scan.
        /// </summary>
        private (int first, int last) GetVisiblePageRange(double viewportTop, double viewportHeight)
        {
            var document = loadedDocument;
            if (document is null)
            {
                return (0, -1);
            }

            var scaleFactor = ZoomLevel;
            var viewportBottom = viewportTop + Math.Max(0, viewportHeight);
            var first = -1;
            var last = -1;
            var offsetY = 0.0;

            try
            {
                for (var i = 0; i < document.PageCount; i++)
                {
                    var (_, height) = document.GetPageSize(i);
                    var pageHeight = height * scaleFactor + 20.0;
                    var pageTop = offsetY;
                    var pageBottom = offsetY + pageHeight;

                    if (pageBottom >= viewportTop && pageTop <= viewportBottom)
                    {
                        if (first < 0)
                        {
                            first = i;
                        }

                        last = i;
                    }
                    else if (first >= 0 && pageTop > viewportBottom)
                    {
                        // Pages lie in order, so once a page starts below the viewport after a
                        // visible one, the rest cannot overlap.
                        break;
                    }

                    offsetY = pageBottom;
                }
            }
            catch (ObjectDisposedException)
            {
                return (0, -1);
            }

            return (first, last);
        }

        /// <summary>
        /// Pairs an even page with the following odd page, and 0 in the second slot means no
        /// partner. For example, 4 and 5 both give (4, 5). In a six-page document, 6 gives (6, 0).
        /// </summary>
        private (int first, int last) GetSpreadPages(int pageNumber)
        {
            if (pageNumber <= 0)
            {
                return (1, 0);
            }

            // Page 1 stands alone, and non-positive input is treated the same way.
            if (pageNumber == 1)
            {
                return (1, 0);
            }

            var first = pageNumber;
            if (first % 2 != 0)
            {
                first--;
            }

            var second = first + 1;
            if (second > PageCount)
            {
                return (first, 0);
            }

            return (first, second);
        }

        private void ScheduleScrollRestore()
        {
            // The pending flag is cleared before posting, so repeated calls before the callback
            // runs queue only one restore.
            if (scrollViewer is null || !isIdleRefreshPending)
            {
                return;
            }

            isIdleRefreshPending = false;
            Dispatcher.UIThread.Post(() =>
            {
                if (scrollViewer is null)
                {
                    return;
                }

                // The offset is read inside the posted callback, which runs after the current work
                // rather than immediately, so it uses Extent and Viewport as they are then.
                var maxOffset = Math.Max(0, scrollViewer.Extent.Height - scrollViewer.Viewport.Height);
                // Forward navigation lands at the top and backward navigation at the bottom.
                // Direction 0 leaves the offset alone, and the reset stops a later restore from
                // reusing a stale direction.
                if (navigationDirection > 0)
                {
                    scrollViewer.Offset = new Vector(scrollViewer.Offset.X, 0);
                }
                else if (navigationDirection < 0)
                {
                    scrollViewer.Offset = new Vector(scrollViewer.Offset.X, maxOffset);
                }

                navigationDirection = 0;
            }, DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Recomputes every pseudo-class from current state each time, so it must be called after
        /// any of these values changes.
        /// </summary>
        private void UpdatePseudoClasses()
        {
            PseudoClassesExtensions.Set(PseudoClasses, HasDocumentClass, HasDocument);
            PseudoClassesExtensions.Set(PseudoClasses, LoadingClass, IsLoading);
            PseudoClassesExtensions.Set(PseudoClasses, ErrorClass, !string.IsNullOrEmpty(ErrorMessage));
            PseudoClassesExtensions.Set(PseudoClasses, ReadOnlyClass, IsReadOnly);
            PseudoClassesExtensions.Set(PseudoClasses, AnnotatingClass, AnnotationMode != AnnotationMode.None);
            PseudoClassesExtensions.Set(PseudoClasses, SidebarOpenClass, SidebarMode != SidebarMode.None);
            PseudoClassesExtensions.Set(PseudoClasses, MobileClass, IsMobileLayout);
            PseudoClassesExtensions.Set(PseudoClasses, TextSelectedClass, selection.HasSelection);
            PseudoClassesExtensions.Set(PseudoClasses, ShapeSelectedClass, CurrentPageIndex >= 0);
            PseudoClassesExtensions.Set(PseudoClasses, FormFieldFocusedClass, IsFormFocused);
            PseudoClassesExtensions.Set(PseudoClasses, EditingTextClass, IsAnnotating);
            PseudoClassesExtensions.Set(PseudoClasses, NarrowClass, IsNarrowLayout);
            // The search pseudo-class applies only when the layout is narrow and the narrow
            // toolbar is open.
            PseudoClassesExtensions.Set(PseudoClasses, SearchOpenClass, IsNarrowLayout && isNarrowToolbarOpen);
        }

        #endregion

        #region Render Scale Driver

        /// <summary>
        /// Gets or sets the upper limit applied to the display's rendering scaling.
        /// </summary>
        public double MaxRenderScale
        {
            get => GetValue(MaxRenderScaleProperty);
            set => SetValue(MaxRenderScaleProperty, value);
        }

        /// <summary>
        /// No top level yields 1.0. For example, scaling 2.5 with MaxRenderScale 2 gives 2. A
        /// MaxRenderScale below 1 lifts the ceiling to 1, giving 1. The result is stored for the
        /// comparison in OnTopLevelScalingChanged.
        /// </summary>
        private double ComputeRenderScale()
        {
            var requestedScale = TopLevel.GetTopLevel(this)?.RenderScaling ?? 1.0;
            var scale = Math.Clamp(requestedScale, 1.0, Math.Max(1.0, MaxRenderScale));
            currentZoomFactor = scale;
            return scale;
        }

        private void OnTopLevelScalingChanged(object? sender, EventArgs e)
        {
            if (loadedDocument is null)
            {
                return;
            }

            var requestedScale = TopLevel.GetTopLevel(this)?.RenderScaling ?? 1.0;
            var newScale = Math.Clamp(requestedScale, 1.0, Math.Max(1.0, MaxRenderScale));
            // Differences below 0.001 are treated as unchanged, so tiny floating-point drift does
            // not trigger a re-render.
            if (Math.Abs(newScale - currentZoomFactor) < 0.001)
            {
                return;
            }

            // The task's faults are observed here because nothing awaits it.
            global::TaskExtensions.ObserveTaskFaults(ScrollAndRenderAsync(0), "OnTopLevelScalingChanged");
        }

        private Task ScrollAndRenderAsync(int animationDirection = 0)
        {
            var task = AnimateScrollAsync(animationDirection);
            // Keeps a handle to the most recent scroll-and-render task.
            lastRenderTask = task;
            return task;
        }
        #endregion
    }
}
