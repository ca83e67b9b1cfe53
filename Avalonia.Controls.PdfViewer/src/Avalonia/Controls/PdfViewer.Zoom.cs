/*
 * Keeps the zoom menu and label in step with the viewer's zoom mode and level, and wires the menu
 * items to zoom actions. SubscribeEvents sets the item headers and attaches click and flyout
 * handlers, and UnsubscribeEvents detaches the same pairs. Preset clicks switch to Manual mode
 * before setting ZoomLevel. UpdateZoomLabel writes the label text and then marks the matching menu
 * item with the menu-item-selected class.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;

namespace Avalonia.Controls;

public partial class PdfViewer 
{
    private void UpdateZoomLabel()
    {
        if (annotationLabel == null) return;

        // Fit modes show a fixed name; any other mode shows ZoomLevel as a whole percent, so 0.753
        // becomes 75%.
        annotationLabel.Text = zoomMode switch
        {
            PdfZoomMode.FitPage => "Fit Page",
            PdfZoomMode.FitWidth => "Fit Width",
            PdfZoomMode.FitHeight => "Fit Height",
            _ => $"{ZoomLevel * 100:F0}%"
        };

        UpdateZoomMenuSelection();
    }

    private void UpdateZoomMenuSelection()
    {
        double zoom = ZoomLevel;

        SetMenuItemSelected(fitPageItem, zoomMode == PdfZoomMode.FitPage);
        SetMenuItemSelected(fitWidthItem, zoomMode == PdfZoomMode.FitWidth);
        // Preset items are marked only in Manual mode and when ZoomLevel is within 0.001 of the
        // preset, so a zoom of 0.8 marks none of them.
        SetMenuItemSelected(zoom100Item, zoomMode == PdfZoomMode.Manual && Math.Abs(zoom - 1.00) < 0.001);
        SetMenuItemSelected(zoom75Item, zoomMode == PdfZoomMode.Manual && Math.Abs(zoom - 0.75) < 0.001);
        SetMenuItemSelected(zoom50Item, zoomMode == PdfZoomMode.Manual && Math.Abs(zoom - 0.50) < 0.001);
        SetMenuItemSelected(zoom25Item, zoomMode == PdfZoomMode.Manual && Math.Abs(zoom - 0.25) < 0.001);
    }

    private static void SetMenuItemSelected(MenuItem? item, bool selected)
    {
        if (item == null) return;
        if (selected)
        {
            // The Contains check keeps the class from being added twice when the same state is
            // applied again.
            if (!item.Classes.Contains("menu-item-selected"))
                item.Classes.Add("menu-item-selected");
        }
        else
        {
            item.Classes.Remove("menu-item-selected");
        }
    }

    private void SubscribeEvents()
    {
        SetZoomMenuHeaders();

        if (fitPageItem != null) fitPageItem.Click += OnFitPageClick;
        if (fitWidthItem != null) fitWidthItem.Click += OnFitWidthClick;
        if (zoom50MenuItem != null) zoom50MenuItem.Click += OnZoomInClick;
        if (zoom75MenuItem != null) zoom75MenuItem.Click += OnZoomOutClick;
        if (zoom100Item != null) zoom100Item.Click += OnZoom100Click;
        if (zoom75Item != null) zoom75Item.Click += OnZoom75Click;
        if (zoom50Item != null) zoom50Item.Click += OnZoom50Click;
        if (zoom25Item != null) zoom25Item.Click += OnZoom25Click;

        // Only a MenuFlyout on annotationDropDown gets the Opened handler; any other flyout type
        // is left alone.
        if (annotationDropDown?.Flyout is MenuFlyout menuFlyout)
        {
            menuFlyout.Opened += OnZoomFlyoutOpened;
        }
    }

    private const string _keyPrefix = "Ctrl";

    private void OnZoomFlyoutOpened(object? sender, EventArgs e)
    {
        // The reset is posted at Input priority, so it runs later from the dispatcher queue rather
        // than inside the Opened event. It clears IsSelected on every listed item that exists.
        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            var items = new[] { zoom50MenuItem, zoom75MenuItem, fitPageItem,
                fitWidthItem, zoom100Item, zoom75Item, zoom50Item, zoom25Item };
            foreach (var item in items)
            {
                if (item != null) item.IsSelected = false;
            }
        }, Avalonia.Threading.DispatcherPriority.Input);
    }

    private void SetZoomMenuHeaders()
    {
        SetMenuItemHeader(zoom100Item, "0", "100%");
        SetMenuItemHeader(fitPageItem, "1", Strings.FitToPage);
        SetMenuItemHeader(fitWidthItem, "2", Strings.FitToWidth);
        // Zoom in and zoom out get plain text headers with no shortcut hint.
        if (zoom50MenuItem != null) zoom50MenuItem.Header = Strings.ZoomIn;
        if (zoom75MenuItem != null) zoom75MenuItem.Header = Strings.ZoomOut;
    }

    /// <summary>
    /// Shortcut hints are dropped whenever ForceMobileLayout is set.
    /// </summary>
    internal static bool ShortcutsEnabled => !ForceMobileLayout;

    internal static void SetMenuItemHeader(MenuItem? item, string char_, string text, bool showKeyHint = true)
    {
        if (item == null) return;

        if (!showKeyHint || !ShortcutsEnabled)
        {
            item.Header = text;
            return;
        }
        // On macOS the hint is the command symbol followed by the key, such as ⌘0; elsewhere it
        // reads like Ctrl 0.
        var prefix = OperatingSystem.IsMacOS() ? "\u2318" + char_ : _keyPrefix + " " + char_;

        // The star column takes the spare width, which pushes the dimmed hint in the Auto column
        // to the right edge with 24 of left margin.
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
        var textBlock = new TextBlock { Text = text, VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center };
        var keyHint = new TextBlock
        {
            Text = prefix,
            Opacity = 0.6,
            Margin = new Avalonia.Thickness(24, 0, 0, 0),
            VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center
        };
        Grid.SetColumn(keyHint, 1);
        grid.Children.Add(textBlock);
        grid.Children.Add(keyHint);
        item.Header = grid;
    }

    /// <summary>
    /// Detaches exactly the handlers SubscribeEvents attached, using the same null checks.
    /// </summary>
    private void UnsubscribeEvents()
    {
        if (fitPageItem != null) fitPageItem.Click -= OnFitPageClick;
        if (fitWidthItem != null) fitWidthItem.Click -= OnFitWidthClick;
        if (zoom50MenuItem != null) zoom50MenuItem.Click -= OnZoomInClick;
        if (zoom75MenuItem != null) zoom75MenuItem.Click -= OnZoomOutClick;
        if (zoom100Item != null) zoom100Item.Click -= OnZoom100Click;
        if (zoom75Item != null) zoom75Item.Click -= OnZoom75Click;
        if (zoom50Item != null) zoom50Item.Click -= OnZoom50Click;
        if (zoom25Item != null) zoom25Item.Click -= OnZoom25Click;

        if (annotationDropDown?.Flyout is MenuFlyout menuFlyout)
        {
            menuFlyout.Opened -= OnZoomFlyoutOpened;
        }
    }

    private void OnFitPageClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e) => FitPage();
    private void OnFitWidthClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e) => FitWidth();
    private void OnZoomInClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e) => ZoomIn();
    private void OnZoomOutClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e) => ZoomOut();
    /// <summary>
    /// Each preset sets Manual before ZoomLevel, so any code run by the ZoomLevel setter already
    /// sees Manual mode; it then calls PostFocus.
    /// </summary>
    private void OnZoom100Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e) { zoomMode = PdfZoomMode.Manual; ZoomLevel = 1.0; PostFocus(); }
    private void OnZoom75Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e) { zoomMode = PdfZoomMode.Manual; ZoomLevel = 0.75; PostFocus(); }
    private void OnZoom50Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e) { zoomMode = PdfZoomMode.Manual; ZoomLevel = 0.50; PostFocus(); }
    private void OnZoom25Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e) { zoomMode = PdfZoomMode.Manual; ZoomLevel = 0.25; PostFocus(); }
}
