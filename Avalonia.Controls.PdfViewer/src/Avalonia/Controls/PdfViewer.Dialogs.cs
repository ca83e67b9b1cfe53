/*
 * Builds modal overlay dialogs inside the viewer's host panel, provides geometry helpers for
 * selection rectangles, and drives page navigation and the state that follows a page change.
 * ShowDialog and CloseDialog share the dialogOverlay field, which holds at most one open overlay;
 * each way out of a dialog closes it before running its callback. NextPage, PreviousPage and
 * GoToPage only set CurrentPage. UpdatePageState then snaps odd pages in two-page mode, clears
 * selection and annotation state, scrolls or renders, and raises PageChanged. It uses
 * activeSidebarTab as the previously handled page number.
 */
using System;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        /// <summary>
        /// Asks before opening url, which is shown wrapped and semibold under the message.
        /// onComplete gets true from the okLabel button and false from the Cancel button, a
        /// backdrop press or Escape. Enter does not confirm, because allowEnterToConfirm keeps its
        /// false default.
        /// </summary>
        void ShowOpenLinkDialog(string url, Action<bool> onComplete)
        {
            var urlDisplay = new TextBlock
            {
                Text = url,
                TextWrapping = TextWrapping.Wrap,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                FontWeight = FontWeight.SemiBold
            };

            ShowDialog(
                Strings.OpenLinkTitle,
                Strings.OpenLinkMessage,
                urlDisplay,
                Strings.OpenLink,
                primary: true,
                onOk: () => onComplete(true),
                onCancel: () => onComplete(false));
        }

        /// <summary>
        /// Each exit path calls CloseDialog before exactly one callback, so the callback sees
        /// dialogOverlay already null and may open another dialog.
        /// </summary>
        void ShowDialog(string title, string description, Control? content,
            string okLabel, bool primary, Action onOk, Action onCancel,
            Control? focusTarget = null, bool allowEnterToConfirm = false)
        {
            // Removes any earlier overlay first; otherwise it would stay attached once
            // dialogOverlay is overwritten, with no reference left to detach it.
            CloseDialog();

            var titleText = new TextBlock
            {
                Text = title,
                FontSize = 18,
                FontWeight = FontWeight.SemiBold
            };

            var descriptionText = new TextBlock
            {
                Text = description,
                Opacity = 0.7,
                FontSize = 12
            };

            // jumpButton carries the Cancel label and runs onCancel, while cancelButton carries
            // okLabel and runs onOk.
            var jumpButton = new Button
            {
                Content = Strings.Cancel,
                MinWidth = 80
            };
            jumpButton.Classes.Add("pdf-dialog-button");

            var cancelButton = new Button
            {
                Content = okLabel,
                MinWidth = 80
            };
            cancelButton.Classes.Add("pdf-dialog-button");

            // primary only adds a style class to the confirming button; its behaviour is
            // unchanged.
            if (primary)
                cancelButton.Classes.Add("pdf-dialog-primary");

            jumpButton.Click += (_, _) =>
            {
                CloseDialog();
                onCancel();
            };
            cancelButton.Click += (_, _) =>
            {
                CloseDialog();
                onOk();
            };

            var buttonRow = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Spacing = 8
            };
            buttonRow.Children.Add(jumpButton);
            buttonRow.Children.Add(cancelButton);

            var panel = new StackPanel { Spacing = 16 };
            panel.Children.Add(titleText);
            panel.Children.Add(descriptionText);
            panel.Children.Add(content!);
            panel.Children.Add(buttonRow);

            // Lookups fall back in order, e.g. Background tries PdfDialogBackground, then
            // PdfFlyoutBackground, then white; a missing or wrongly typed resource just yields the
            // fallback.
            var dialog = new Border
            {
                Background = GetBrushResourceOrDefault("PdfDialogBackground", GetBrushResourceOrDefault("PdfFlyoutBackground", Brushes.White)),
                BorderBrush = GetBrushResourceOrDefault("PdfDialogBorderBrush", Brushes.Transparent),
                BorderThickness = GetResourceOrDefault("PdfDialogBorderThickness", new Thickness(0)),
                CornerRadius = GetResourceOrDefault("PdfCornerRadiusLarge", new CornerRadius(10)),
                Padding = new Thickness(24),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                MinWidth = 360,
                Child = panel,
                BoxShadow = GetPopupShadows()
            };

            // The default scrim is black with alpha 120 of 255, about 47% opacity, and it fills
            // the whole overlay behind the centered card.
            var backdrop = new Border
            {
                Background = GetBrushResourceOrDefault("PdfDialogScrim",
                    GetBrushResourceOrDefault("PdfOverlayBackground", new SolidColorBrush(Color.FromArgb(120, 0, 0, 0))))
            };
            // The card is a sibling of the backdrop, not its child, so only presses outside the
            // card reach this handler and cancel.
            backdrop.PointerPressed += (_, _) =>
            {
                CloseDialog();
                onCancel();
            };

            var overlay = new Panel();
            overlay.Children.Add(backdrop);
            overlay.Children.Add(dialog);

            // Only keys routed through the overlay arrive here, so focus has to be inside it.
            // Handled = true keeps Escape or Enter from also reaching the viewer's own key
            // handlers.
            overlay.KeyDown += (_, args) =>
            {
                if (args.Key == Key.Escape)
                {
                    CloseDialog();
                    onCancel();
                    args.Handled = true;
                }
                else if (args.Key == Key.Enter && allowEnterToConfirm)
                {
                    CloseDialog();
                    onOk();
                    args.Handled = true;
                }
            };

            AttachToHost(overlay);
            dialogOverlay = overlay;

            if (focusTarget != null)
            {
                // Posted at Input priority rather than called directly, so focusing happens after
                // the overlay has been added to the tree.
                Dispatcher.UIThread.Post(() => focusTarget.Focus(), DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// Returns early when no dialog is open, so a second call does nothing and gives focus back
        /// only once.
        /// </summary>
        void CloseDialog()
        {
            if (dialogOverlay == null)
                return;

            DetachFromHost(dialogOverlay);
            dialogOverlay = null;

            PostFocus();
        }

        /// <summary>
        /// Places the overlay in the parent panel of anchorPanel. With no such parent nothing is
        /// added, although ShowDialog still records the overlay in dialogOverlay.
        /// </summary>
        void AttachToHost(Panel overlay)
        {
            var areaGrid = GetAnchorHost();
            if (areaGrid == null)
                return;

            // Spanning every row and column lets the scrim cover the whole grid, e.g. 3 rows and 2
            // columns give RowSpan 3 and ColumnSpan 2. A grid with no definitions has one implicit
            // cell and needs no span.
            if (areaGrid is Grid grid)
            {
                if (grid.RowDefinitions.Count > 0)
                    Grid.SetRowSpan(overlay, grid.RowDefinitions.Count);
                if (grid.ColumnDefinitions.Count > 0)
                    Grid.SetColumnSpan(overlay, grid.ColumnDefinitions.Count);
            }

            areaGrid.Children.Add(overlay);
        }

        /// <summary>
        /// Removes the overlay from whichever Panel currently holds it, even if the anchor host has
        /// since changed.
        /// </summary>
        void DetachFromHost(Panel overlay)
        {
            if (overlay.Parent is Panel parentPanel)
            {
                parentPanel.Children.Remove(overlay);
            }
        }

        Panel? GetAnchorHost()
        {
            if (anchorPanel?.Parent is Panel panel)
            {
                return panel;
            }

            return null;
        }

        /// <summary>
        /// Looks up key for the current theme variant and falls back when it is missing or of
        /// another type, e.g. a PdfCornerRadiusLarge resource that is not a CornerRadius yields
        /// CornerRadius(10).
        /// </summary>
        T GetResourceOrDefault<T>(string key, T fallback)
        {
            if (this.TryFindResource(key, ActualThemeVariant, out var resource) && resource is T value)
                return value;
            return fallback;
        }

        IBrush GetBrushResourceOrDefault(string key, IBrush fallback)
        {
            if (this.TryFindResource(key, ActualThemeVariant, out var resource)
                && resource is IBrush brush)
                return brush;
            return fallback;
        }

        /// <summary>
        /// Width and Height of each extent are used as x and y. Min and max order the edges
        /// whichever end came first: start (50,700) and end (20,650) give Left 20, Top 650, Right
        /// 50 and Bottom 700, so here Top holds the smaller y.
        /// </summary>
        static FloatRect MakeBounds(FloatExtent textStart, FloatExtent textEnd)
        {
            return new FloatRect
            {
                Left = Math.Min(textStart.Width, textEnd.Width),
                Top = Math.Min(textStart.Height, textEnd.Height),
                Right = Math.Max(textStart.Width, textEnd.Width),
                Bottom = Math.Max(textStart.Height, textEnd.Height)
            };
        }

        /// <summary>
        /// Re-sorts the edges because Top may be above or below Bottom. The y range is the smaller
        /// to the larger value, edges inclusive: with Top 650 and Bottom 700, y 650 and y 700 both
        /// count as inside.
        /// </summary>
        static bool ContainsPoint(FloatRect selection, double pdfX, double pdfY)
        {
            var left = Math.Min(selection.Left, selection.Right);
            var right = Math.Max(selection.Left, selection.Right);
            var bottom = Math.Min(selection.Top, selection.Bottom);
            var top = Math.Max(selection.Top, selection.Bottom);

            return pdfX >= left && pdfX <= right && pdfY >= bottom && pdfY <= top;
        }

        /// <summary>
        /// Each edge must differ by strictly less than 0.01; a shift of 0.01 or more on any edge
        /// makes the bounds differ.
        /// </summary>
        static bool AreBoundsApproximatelyEqual(FloatRect a, FloatRect b)
        {
            return Math.Abs(a.Left - b.Left) < 0.01f &&
                   Math.Abs(a.Right - b.Right) < 0.01f &&
                   Math.Abs(a.Bottom - b.Bottom) < 0.01f &&
                   Math.Abs(a.Top - b.Top) < 0.01f;
        }

        /// <summary>
        /// Maps two opposite corners with PageToDevicePoint at scale. The device points may come
        /// back in either order, so min and abs build a Rect with a non-negative size.
        /// </summary>
        static Rect ToScreenRect(PdfiumPage page, FloatRect selection, double scale)
        {
            var (blX, blY) = page.PageToDevicePoint(selection.Left, selection.Bottom, scale);
            var (trX, trY) = page.PageToDevicePoint(selection.Right, selection.Top, scale);
            return new Rect(Math.Min(blX, trX), Math.Min(blY, trY), Math.Abs(trX - blX), Math.Abs(trY - blY));
        }

        public PdfViewerStrings Strings
        {
            get => GetValue(StringsProperty);
            set => SetValue(StringsProperty, value);
        }

        /// <summary>
        /// Re-applies the current Strings to menu headers, stamp controls, the date toggle and
        /// search UI, and passes them to documentSession when one exists.
        /// </summary>
        void Refresh()
        {
            SetZoomMenuHeaders();
            RebuildStampControls();
            UpdateIncludeDateToggle();
            UpdateSearchUi();

            if (documentSession != null)
            {
                documentSession.Strings = Strings;
            }
        }

        /// <summary>
        /// Does nothing when the button or its flyout is null.
        /// </summary>
        public void OpenMoreOptions()
        {
            moreOptionsButton?.Flyout?.ShowAt(moreOptionsButton);
        }

        /// <summary>
        /// Performs no clamping or spread snapping itself; whatever reacts to CurrentPage handles
        /// that.
        /// </summary>
        public void GoToPage(int pageNumber)
        {
            CurrentPage = pageNumber;
        }

        /// <summary>
        /// In two-page mode page 1 stands alone and spreads start on even pages: 1 goes to 2, 4 to
        /// 6, and odd 5 to 7 and then 6. The result is capped at PageCount, so 4 of 5 pages gives
        /// 5.
        /// </summary>
        public void NextPage()
        {
            if (CurrentPage < PageCount)
            {

                if (ViewMode == PdfViewMode.TwoPages)
                {
                    if (CurrentPage == 1)
                    {
                        CurrentPage = 2;
                    }
                    else
                    {
                        var targetPage = CurrentPage + 2;
                        if (targetPage % 2 != 0) targetPage--;
                        CurrentPage = Math.Min(targetPage, PageCount);
                    }
                }
                else
                {
                    CurrentPage++;
                }
            }
            PostFocus();
        }

        /// <summary>
        /// In two-page mode 2 goes back to 1, 6 to 4, and 5 to 3 and then 2. Max keeps this branch
        /// at 2 or above: 3 gives 1, then 0, then 2.
        /// </summary>
        public void PreviousPage()
        {
            if (CurrentPage > 1)
            {

                if (ViewMode == PdfViewMode.TwoPages)
                {
                    if (CurrentPage == 2)
                    {
                        CurrentPage = 1;
                    }
                    else
                    {
                        var targetPage = CurrentPage - 2;
                        if (targetPage % 2 != 0) targetPage--;
                        CurrentPage = Math.Max(2, targetPage);
                    }
                }
                else
                {
                    CurrentPage--;
                }
            }
            PostFocus();
        }

        /// <summary>
        /// isPageAdjusting is set while CurrentPage is changed here, e.g. 5 becomes 4 in two-page
        /// mode, so a nested call made by that change returns at once.
        /// </summary>
        void UpdatePageState()
        {
            if (isPageAdjusting) return;

            if (ViewMode == PdfViewMode.TwoPages && CurrentPage > 1 && CurrentPage % 2 != 0)
            {
                isPageAdjusting = true;
                CurrentPage -= 1;
                isPageAdjusting = false;
            }

            (loadedDocument as PdfDocumentAdapter)?.SetCurrentPage(CurrentPage - 1);
            UpdatePageNumberText();

            // activeSidebarTab holds the last page handled here and is 0 after ResetToFirstPage,
            // which keeps shouldResetZoom false on the first update.
            var oldValue = activeSidebarTab;
            var scrollDirection = CurrentPage > oldValue ? 1 : -1;
            var isSinglePageOrTwoPages = ViewMode == PdfViewMode.SinglePage || ViewMode == PdfViewMode.TwoPages;
            var shouldResetZoom = oldValue > 0 && oldValue != CurrentPage && isSinglePageOrTwoPages;
            activeSidebarTab = CurrentPage;

            if (isSinglePageOrTwoPages && selection.HasSelection)
            {
                ClearSelection();
            }

            // A page change commits an active edit without awaiting it and clears the annotation
            // selection, except while an adorner is being dragged.
            if (oldValue != CurrentPage && HasSelectedAnnotation && !isDraggingAdorner)
            {
                if (IsAnnotating)
                {
                    CommitEditAsync();
                }

                ResetAnnotationState();
            }

            if (ViewMode == PdfViewMode.SinglePage)
            {
                TaskExtensions.ObserveTaskFaults(ScrollAndRenderAsync(shouldResetZoom ? scrollDirection : 0), "OnCurrentPageChanged");
            }
            else if (ViewMode == PdfViewMode.TwoPages)
            {
                // Scrolls with a direction only when the first page of the spread changes. A zero
                // oldValue is treated as page 1.
                var oldSpread = GetSpreadPages(oldValue > 0 ? oldValue : 1);
                var newSpread = GetSpreadPages(CurrentPage);
                var shouldReset = oldSpread.Item1 != newSpread.Item1;
                TaskExtensions.ObserveTaskFaults(ScrollAndRenderAsync(shouldResetZoom && shouldReset ? scrollDirection : 0), "OnCurrentPageChanged");
            }
            else if (!isMobileLayout)
            {
                // Other view modes scroll to the page, except in the mobile layout.
                ScrollToPageNumber(CurrentPage);
            }

            UpdateThumbnailHighlight();
            // PageChanged fires only on a real change to a page of 1 or more, carrying the old and
            // new numbers.
            if (oldValue != CurrentPage && CurrentPage >= 1)
            {
                PageChanged?.Invoke(this, new PdfPageChangedEventArgs(oldValue, CurrentPage));
                DisposeHandlers();
            }
        }

        /// <summary>
        /// isPageAdjusting makes a nested UpdatePageState return early. activeSidebarTab ends at 1,
        /// so the next update treats page 1 as already handled.
        /// </summary>
        void ResetToFirstPage()
        {
            activeSidebarTab = 0;
            isPageAdjusting = true;
            CurrentPage = 1;
            isPageAdjusting = false;
            activeSidebarTab = CurrentPage;
            UpdatePageNumberText();
        }

        /// <summary>
        /// isSearchFocused works as a flag while Text is written, and it also makes this return
        /// early if already set. A page of 0 or less shows an empty box.
        /// </summary>
        void UpdatePageNumberText()
        {
            if (pageNumberTextBox == null || isSearchFocused) return;
            isSearchFocused = true;
            pageNumberTextBox.Text = CurrentPage > 0 ? CurrentPage.ToString() : "";
            isSearchFocused = false;
        }

        /// <summary>
        /// Enter navigates to the typed page. Escape restores the box to the current page and
        /// discards the typed text.
        /// </summary>
        void OnPageNumberKeyDown(object? sender, KeyEventArgs args)
        {
            if (args.Key == Key.Enter)
            {
                NavigateToTypedPage();
                PostFocus();
                args.Handled = true;
            }
            else if (args.Key == Key.Escape)
            {
                UpdatePageNumberText();
                PostFocus();
                args.Handled = true;
            }
        }

        /// <summary>
        /// Leaving the box also navigates to the typed page, just as Enter does.
        /// </summary>
        void OnPageNumberLostFocus(object? sender, RoutedEventArgs args)
        {
            NavigateToTypedPage();
        }
    }
}
