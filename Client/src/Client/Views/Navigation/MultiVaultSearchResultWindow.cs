using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Navigation;

/// <summary>
/// A reusable, non-activating result window for multi-vault entry-list filter search, placed
/// beside the filter box and reused across searches.
/// </summary>
internal sealed class MultiVaultSearchResultWindow : BaseAvaloniaWindow
{
    // Gap between the filter box and the result window, in device-independent pixels.
    private const int AnchorGapDip = 4;
    /// <summary>
    /// With the 200 ms timer, focus must stay away for three ticks, about 600 ms, before the window
    /// hides.
    /// </summary>
    private const int FocusLostTicksBeforeHide = 3;
    /// <summary>
    /// Applied on each show, so a smaller saved height is raised to 400.
    /// </summary>
    private const int MinResultHeightDip = 400;
    private readonly MultiVaultSearchResultController controller;
    private readonly DispatcherTimer focusCheckTimer = new()
    {
        Interval = TimeSpan.FromMilliseconds(200)
    };

    private PixelRect anchorBounds;

    private Func<bool> anchorContainsFocus;

    private int focusLostTicks;

    private bool placeBelowAnchor;

    public MultiVaultSearchResultWindow(ConnectionEngine engine) : base(isFloating: true)
    {
        controller = new MultiVaultSearchResultController(engine);

        CanResize = true;
        MinHeight = 32;
        MinWidth = 340;
        Padding = new Thickness(2);
        // Showing without activation keeps keyboard focus in the filter box while the user types.
        ShowActivated = false;
        ShowInTaskbar = false;
        Title = UIResources.lblSearchResults;
        WindowDecorations = WindowDecorations.BorderOnly;
        WindowStartupLocation = WindowStartupLocation.Manual;
        Content = controller.View;
        DataContext = controller.ViewModel;
        // Tunnel routing with handledEventsToo activates the window even when the grid handles the
        // press itself.
        AddHandler(PointerPressedEvent, OnWindowPointerPressed, RoutingStrategies.Tunnel, handledEventsToo: true);
        focusCheckTimer.Tick += OnFocusCheckTick;
        Deactivated += OnDeactivated;
        KeyDown += OnWindowKeyDown;
    }

    /// <summary>Removes the dropdown without disposing the reusable controller or search rows.</summary>
    public void Hide()
    {
        if (!IsVisible)
        {
            return;
        }

        focusCheckTimer.Stop();
        // The size is saved before the window hides, while Bounds still holds the shown size.
        SaveSize();
        base.Hide();
    }

    /// <summary>
    /// Reloads the reusable results for the filter term already stored by the last show request.
    /// </summary>
    public void LoadData()
    {
        // Resetting the counter and restarting the timer keeps a reload from counting toward
        // auto-hide.
        focusCheckTimer.Stop();
        focusLostTicks = 0;
        controller.LoadData();
        focusCheckTimer.Start();
    }

    public void LoadEngine(ConnectionEngine engine)
    {
        controller.LoadEngine(engine);
    }

    /// <summary>
    /// Shows the reusable dropdown beside the filter search box without activating it, then
    /// reloads it with the given filter term. When already visible, only the results are reloaded.
    /// </summary>
    public void ShowInactive(PixelRect filterBounds, string searchTerm, Func<bool> filterAnchorContainsFocus, bool placeBelow, Window owner)
    {
        anchorBounds = filterBounds;
        anchorContainsFocus = filterAnchorContainsFocus;
        placeBelowAnchor = placeBelow;
        controller.SearchTerm = searchTerm;

        // When already visible, the new anchor is stored but the window is not moved or resized.
        if (IsVisible)
        {
            LoadData();
            return;
        }

        ApplySizeAndPosition();

        if (owner != null)
        {
            Show(owner);
        }
        else
        {
            Show();
        }

        Topmost = true;
        LoadData();
    }

    /// <summary>
    /// Up/Down from the filter field: activate the result window and focus its grid. Returns
    /// false when the window is hidden or the direction is not -1 or 1.
    /// </summary>
    public bool TryNavigate(int direction)
    {
        if (!IsVisible || direction != -1 && direction != 1)
        {
            return false;
        }

        Activate();
        // Posted at Input priority so the grid is focused after the activation has been processed.
        Dispatcher.UIThread.Post(() => controller.FocusGrid(direction), DispatcherPriority.Input);
        return true;
    }

    /// <summary>
    /// Only closing disposes the controller; Hide keeps it for reuse.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
        focusCheckTimer.Stop();
        focusCheckTimer.Tick -= OnFocusCheckTick;
        controller.Dispose();
        base.OnClosed(e);
    }

    private void ApplySizeAndPosition()
    {
        // The anchor rect is in physical pixels while Width/Height are device-independent.
        // Convert between them and clamp the window inside the screen's working area.
        var screen = Screens.ScreenFromPoint(anchorBounds.TopLeft) ?? Screens.Primary;
        var scaling = screen?.Scaling ?? 1d;
        var anchorWidth = anchorBounds.Width / scaling;

        // Example: at 1.5 scaling a 450 px anchor is 300 DIP wide, so the width is at least 304.
        Width = Math.Max(OptionManager.Options.FilterSearchResultWidth, anchorWidth + AnchorGapDip);
        Height = Math.Max(OptionManager.Options.FilterSearchResultHeight, MinResultHeightDip);

        // Rounded up to whole device pixels. Example: a 4 DIP gap at 1.25 scaling is 5 px.
        var gapDevicePixels = (int)Math.Ceiling(AnchorGapDip * scaling);
        var dropdownWidth = (int)Math.Ceiling(Width * scaling);
        var dropdownHeight = (int)Math.Ceiling(Height * scaling);
        var x = anchorBounds.X - gapDevicePixels;
        var y = placeBelowAnchor
            ? anchorBounds.Y + anchorBounds.Height + gapDevicePixels
            : anchorBounds.Y - dropdownHeight - gapDevicePixels;

        if (screen != null)
        {
            var workingArea = screen.WorkingArea;
            // Math.Max(0, …) keeps the upper bound at or above the lower one, so a window larger
            // than the working area is pinned to its left or top edge.
            x = Math.Clamp(x, workingArea.X, workingArea.X + Math.Max(0, workingArea.Width - dropdownWidth));
            y = Math.Clamp(y, workingArea.Y, workingArea.Y + Math.Max(0, workingArea.Height - dropdownHeight));
        }

        Position = new PixelPoint(x, y);
    }

    private void OnDeactivated(object sender, EventArgs e)
    {
        if (!IsVisible)
        {
            return;
        }

        // Restart the focus check so the window hides only after focus stays away.
        focusCheckTimer.Stop();
        focusCheckTimer.Start();
    }

    private void OnFocusCheckTick(object sender, EventArgs e)
    {
        if (!IsVisible)
        {
            focusCheckTimer.Stop();
            return;
        }

        // Focus in this window, its grid or the filter anchor resets the count. Without an anchor
        // callback the timer never hides the window.
        if (anchorContainsFocus == null || IsActive || IsKeyboardFocusWithin || controller.ContainsFocus || anchorContainsFocus())
        {
            focusLostTicks = 0;
            return;
        }

        focusLostTicks++;

        if (focusLostTicks >= FocusLostTicksBeforeHide)
        {
            Hide();
        }
    }

    private void OnWindowKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            Hide();
            e.Handled = true;
        }
    }

    private void OnWindowPointerPressed(object sender, PointerPressedEventArgs e)
    {
        if (!IsActive)
        {
            Activate();
        }
    }

    private void SaveSize()
    {
        var size = Bounds.Size;

        // FrameSize is used when Bounds is empty. The size is not saved if both are empty.
        if (size is { Width: <= 0 } or { Height: <= 0 })
        {
            size = FrameSize ?? size;
        }

        if (size is { Width: <= 0 } or { Height: <= 0 })
        {
            return;
        }

        OptionManager.Options.FilterSearchResultWidth = (int)Math.Round(size.Width);
        OptionManager.Options.FilterSearchResultHeight = (int)Math.Round(size.Height);
    }
}
