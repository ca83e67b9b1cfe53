/*
 * Opens and runs the PDF viewer's context popups. It decides which menu a page right-click shows,
 * builds the vertical format menu and the horizontal toolbar as stacks of buttons, and routes
 * pointer presses inside the flyout card. A press on a button in the card is captured and marked
 * handled, so the popup does not close on its own. The matching release hides the flyout first,
 * then raises the button's Click only if the pointer is still over that button. Buttons in the
 * built menus call CloseContextPopup before running their item's command.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.VisualTree;

namespace Avalonia.Controls;

public partial class PdfViewer
{
    /// <summary>
    /// Tells every command field to raise CanExecuteChanged so bound controls re-check whether they
    /// are enabled; null-conditional calls skip fields that are not set.
    /// </summary>
    private void DisposeHandlers()
    {
        menuHandler?.RaiseCanExecuteChanged();
        printAction?.RaiseCanExecuteChanged();
        pageNavigator?.RaiseCanExecuteChanged();
        openAction?.RaiseCanExecuteChanged();
        fitWidthCommand?.RaiseCanExecuteChanged();
        fitPageCommand?.RaiseCanExecuteChanged();
        nextPageCommand?.RaiseCanExecuteChanged();
        previousPageCommand?.RaiseCanExecuteChanged();
        annotationHandler?.RaiseCanExecuteChanged();
        inkHandler?.RaiseCanExecuteChanged();
        copyCommand?.RaiseCanExecuteChanged();
        previousPageAction?.RaiseCanExecuteChanged();
        nextPageAction?.RaiseCanExecuteChanged();
        colorHandler?.RaiseCanExecuteChanged();
        closeSearchAction?.RaiseCanExecuteChanged();
        bookmarkAction?.RaiseCanExecuteChanged();
        addBookmarkCommand?.RaiseCanExecuteChanged();
        customZoomHandler?.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Press half of the press/release pair; it stores the pressed button in dismissButton for
    /// OnSurfacePointerReleased to read.
    /// </summary>
    private void OnSurfacePointerPressed(object sender, PointerPressedEventArgs e)
    {
        Border card = flyoutCard;
        if (card == null)
            return;

        // Only the card's own rect counts, so a click just outside the visible box doesn't pass.
        Point position = e.GetPosition(card);
        if (!new Rect(card.Bounds.Size).Contains(position))
            return;

        isPointerDown = true;
        // flyoutSerial goes up on every press inside the card, including presses that are not
        // captured below.
        flyoutSerial++;

        // Capture only Button presses.
        if (contextFlyout == null || !e.GetCurrentPoint(card).Properties.IsLeftButtonPressed)
            return;
        // The hit element or its nearest Button ancestor must sit inside the card, so a Button
        // found above the card in the tree is rejected.
        Visual hit = card.InputHitTest(position) as Visual;
        Button button = hit?.FindAncestorOfType<Button>(includeSelf: true);
        if (button == null || !card.IsVisualAncestorOf(button))
            return;

        dismissButton = button;
        e.Pointer.Capture(card);
        e.Handled = true;   // block Popup self-close
    }

    private void OnSurfacePointerReleased(object sender, PointerReleasedEventArgs e)
    {
        isPointerDown = false;

        // dismissButton is cleared before anything else, so a later release with no matching
        // captured press does nothing.
        Button pressed = dismissButton;
        dismissButton = null;
        if (pressed == null || flyoutCard is not { } box)
            return;

        Visual hit = box.InputHitTest(e.GetPosition(box)) as Visual;
        // Counts as a click if the release lands on the pressed button or any element inside it,
        // such as its label; dragging off the button before release gives false, and no Click is
        // raised.
        bool releasedOnButton = hit != null && (hit == pressed || pressed.IsVisualAncestorOf(hit));

        // isFlyoutHiding is true only while Hide runs; finally resets it even if Hide throws.
        isFlyoutHiding = true;
        try { contextFlyout?.Hide(); }
        finally { isFlyoutHiding = false; }

        // Click is raised after the flyout is hidden, so the button's handler runs with the popup
        // already closed.
        if (releasedOnButton)
            pressed.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

        e.Handled = true;
    }

    /// <summary>
    /// flyoutCard is cleared even when no popup is open, so later pointer handlers return early.
    /// </summary>
    private void CloseContextPopup()
    {
        if (contextPopup is { } popup)
        {
            popup.IsOpen = false;
            contextPopup = null;
        }
        flyoutCard = null;
    }

    /// <summary>
    /// Tries the menus in priority order and returns true once one is shown: link menu, then
    /// selected-annotation menu (skipped when the mode is OperationCode.Code2), then selected-text
    /// menu when the point hits the page, then a Paste-only menu; false means no menu applies.
    /// </summary>
    private bool HandleContextRequest(SelectionHighlightCanvas pageView, double pdfX, double pdfY)
    {
        if (pageView.Page == null)
            return false;

        // A link hit resets all annotation tools before its menu opens, and no later case is
        // tried.
        if (HitTestLink(pageView, pdfX, pdfY) is { } link)
        {
            ResetAllAnnotationTools();
            this.ShowLinkContextMenu(pageView, link.Item1, link.Item2, link.Item3);
            return true;
        }

        if (CurrentPageIndex < 0)
            this.TryHitTestEdit(pageView, pdfX, pdfY);

        if (HasSelectedAnnotation && annotationMode != OperationCode.Code2)
        {
            this.ShowAnnotationContextMenu(annotationMode);
            return true;
        }

        if (selection.HasSelection && pageView.HitTest(pdfX, pdfY))
        {
            this.ShowSelectedTextContextMenu();
            return true;
        }

        // Paste runs asynchronously; ObserveTaskFaults watches the returned task so its faults are
        // not left unobserved.
        if (HasCopiedAnnotation && CanEditAnnotations)
        {
            List<ContextMenuItem> items = new()
            {
                new ContextMenuItem { Label = Strings.Paste, Icon = PasteIcon, Command = () => TaskExtensions.ObserveTaskFaults(this.PasteAnnotationAsync(), "TryShowContextMenuForPoint") }
            };
            this.ShowContextMenu(items, true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the theme's PdfPopupShadow resource for the current theme variant when it exists and is
    /// a BoxShadows; otherwise it uses the built-in two-layer shadow string.
    /// </summary>
    private BoxShadows GetPopupShadows()
    {
        if (Application.Current?.TryGetResource("PdfPopupShadow", ActualThemeVariant, out var res) == true && res is BoxShadows bs)
            return bs;
        return BoxShadows.Parse("0 0 0 1 #14000000, 0 4 12 -2 #29000000");
    }

    /// <summary>
    /// Builds one vertical row per item; items with IsChecked become a 1-pixel horizontal rule
    /// instead of a button.
    /// </summary>
    private Control BuildFormatMenu(IList<ContextMenuItem> items)
    {
        StackPanel panel = new() { Orientation = Orientation.Vertical, MinWidth = 160 };
        foreach (ContextMenuItem item in items)
        {
            if (item.IsChecked)
            {
                panel.Children.Add(new Border
                {
                    Height = 1,
                    Background = GetBrushResourceOrDefault("PdfTextFormatBorderColor", new SolidColorBrush(Color.FromRgb(229, 231, 235))),
                    Margin = new Thickness(6, 4)
                });

                continue;
            }

            // Text uses the destructive colour when the item's IsEnabled is true, and the normal
            // icon colour otherwise.
            TextBlock label = new() { Text = item.Name, FontSize = 13, VerticalAlignment = VerticalAlignment.Center, Foreground = item.IsEnabled ? GetBrushResourceOrDefault("PdfDestructiveColor", new SolidColorBrush(Color.FromRgb(204, 0, 0))) : GetBrushResourceOrDefault("PdfTextFormatIconColor", Brushes.Black) };
            Button button = new()
            {
                Content = label,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Padding = new Thickness(10, 6),
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                CornerRadius = new CornerRadius(6),
                Cursor = new Cursor(StandardCursorType.Hand),
                Classes = { "ctx-menu-list-item" }
            };
            // Each button's handler keeps its own item through this copy.
            ContextMenuItem captured = item;
            // The popup is closed before the command runs, except for items flagged IsSeparator,
            // whose commands run with the popup still open.
            button.Click += (_, _) =>
            {
                if (!captured.IsSeparator)
                    CloseContextPopup();
                captured.Command?.Invoke();
            };
            panel.Children.Add(button);
        }

        return panel;
    }

    /// <summary>
    /// Builds the horizontal toolbar, 32×32 buttons spaced 2 apart; items with IsChecked become a
    /// 1-pixel vertical divider.
    /// </summary>
    private Control BuildToolbarItems(IList<ContextMenuItem> items)
    {
        StackPanel panel = new() { Orientation = Orientation.Horizontal, Spacing = 2 };
        foreach (ContextMenuItem item in items)
        {
            if (item.IsChecked)
            {
                panel.Children.Add(new Border
                {
                    Width = 1,
                    Background = GetBrushResourceOrDefault("PdfTextFormatBorderColor", new SolidColorBrush(Color.FromRgb(229, 231, 235))),
                    Margin = new Thickness(4, 4)
                });

                continue;
            }

            // Content priority is item.Content, then a 14×14 icon from item.Icon, then the item's
            // Name as text.
            Control content = item.Content ?? (item.Icon is { } geometry ? new PathIcon
            {
                Data = geometry,
                Width = 14,
                Height = 14,
                Foreground = item.IsEnabled ? GetBrushResourceOrDefault("PdfDestructiveColor", new SolidColorBrush(Color.FromRgb(204, 0, 0))) : GetBrushResourceOrDefault("PdfToolbarIconColor", Brushes.Gray)
            } : new TextBlock { Text = item.Name, FontSize = 12, Foreground = GetBrushResourceOrDefault("PdfToolbarIconColor", Brushes.Gray) });
            Button button = new()
            {
                Content = content,
                Width = 32,
                Height = 32,
                Padding = new Thickness(0),
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                CornerRadius = new CornerRadius(6),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Cursor = new Cursor(StandardCursorType.Hand),
                Classes = { "ctx-menu-tool-btn" }
            };
            // A null Label gives an empty tooltip; IsVisible marks the button with the active
            // style class.
            button[ToolTip.TipProperty] = item.Label ?? string.Empty;
            if (item.IsVisible)
                button.Classes.Add("ctx-menu-tool-btn-active");

            ContextMenuItem captured = item;
            button.Click += (_, _) =>
            {
                if (!captured.IsSeparator)
                    CloseContextPopup();
                captured.Command?.Invoke();
            };
            panel.Children.Add(button);
        }

        return panel;
    }
}
