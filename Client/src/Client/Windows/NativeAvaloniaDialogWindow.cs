/*
 * A ChromeWindow that hosts a dialog view model and view, sizes itself from the view, and saves
 * its size, position and maximized state under the view model's type name. The constructor copies
 * the view's sizes into the window and subscribes to OnCloseDialog. PrepareWindow, run once before
 * showing, restores the saved size and maximized state. OnOpened later restores the saved position
 * if it is still visible on a screen. A close from the view model posts Close with its result,
 * while a user close first asks OnBeforeClose. Closing saves the placement, and OnClosed
 * unsubscribes.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Platform;
using Avalonia.Threading;
using Daldevel.CynoNor;
using Daldevel.CynoNor.Controls;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.Interfaces;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Windows;

internal sealed class NativeAvaloniaDialogWindow<TViewModel> : ChromeWindow, IAvaloniaDialogWindow<TViewModel>
    where TViewModel : BaseDialogViewModel
{
    /// <summary>
    /// A saved rectangle counts as visible only if it overlaps some screen's working area by at
    /// least this many pixels in each direction.
    /// </summary>
    private const int MinimumVisibleHeight = 30;
    private const int MinimumVisibleWidth = 60;
    /// <summary>
    /// ShowCmd values kept in the window settings; SavePlacement writes only these two.
    /// </summary>
    private const int ShowCmdMaximized = 3;
    private const int ShowCmdNormal = 1;

    /// <summary>
    /// Key for saved settings: the view model's runtime type name, so every dialog with the same
    /// view model type shares one placement.
    /// </summary>
    private readonly string placementId;

    /// <summary>
    /// Set only when the view model closes with a result; a user close leaves it false, which makes
    /// ClosedByUser true.
    /// </summary>
    private bool closingWithResult;

    /// <summary>
    /// Stays Cancel unless OnViewModelCloseDialog receives a result that is not None.
    /// </summary>
    private AvaloniaDialogResult dialogResult = AvaloniaDialogResult.Cancel;

    private bool prepared;

    public NativeAvaloniaDialogWindow(TViewModel viewModel, BaseAvaloniaView<TViewModel> view, IDialogView dialogView)
    {
        AvaloniaHelper.ApplySurfaceStyles(this, view.WithOsStyles);

        placementId = viewModel.GetType().Name;
        DataContext = viewModel;
        Content = view;
        // Bound as a dynamic resource so the background follows changes to MainControlBackground.
        this.Bind(
            TemplatedControl.BackgroundProperty,
            new DynamicResourceExtension("MainControlBackground"));
        Padding = new Thickness();
        Variant = ChromeWindowVariant.Secondary;
        Title = string.IsNullOrEmpty(dialogView.Title) ? viewModel.Title : dialogView.Title;
        CanResize = dialogView.CanResize;
        // Maximizing needs both resizing and a visible maximize button.
        CanMaximize = dialogView.CanResize && dialogView.MaximizeButtonVisible;
        CanMinimize = dialogView.MinimizeButtonVisible;
        HorizontalContentAlignment = HorizontalAlignment.Stretch;
        VerticalContentAlignment = VerticalAlignment.Stretch;
        Topmost = viewModel.IsTopmost;
        ApplyViewSize(view);

        viewModel.OnCloseDialog += OnViewModelCloseDialog;
    }

    public AvaloniaDialogResult AvaloniaDialogResult => dialogResult;

    public bool ClosedByUser => !closingWithResult;

    public bool DisableSavePlacement { get; set; }

    private TViewModel ViewModel => (TViewModel)DataContext!;

    /// <summary>
    /// Runs once. CenterOwner is set first, and LoadPlacement may then switch to manual sizing and
    /// maximize before the view model hooks run.
    /// </summary>
    public void PrepareWindow()
    {
        if (prepared)
        {
            return;
        }

        prepared = true;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        LoadPlacement();
        ViewModel.RaiseInitialEngineChanged();
        ViewModel.OnBeforeShow();
    }

    public void ShowDialogNative(nint parentWindowHandle)
    {
        Show();
    }

    /// <summary>
    /// Adds content sizing for each axis whose size is NaN to the view's requested flags. Example:
    /// width 400 and height NaN gives Height; with a requested Width flag the result is
    /// WidthAndHeight.
    /// </summary>
    internal static SizeToContent GetInitialSizeToContent(
        SizeToContent requestedSizeToContent,
        double width,
        double height)
    {
        var sizeToContent = double.IsNaN(width)
            ? double.IsNaN(height)
                ? SizeToContent.WidthAndHeight
                : SizeToContent.Width
            : double.IsNaN(height)
                ? SizeToContent.Height
                : SizeToContent.Manual;

        return requestedSizeToContent | sizeToContent;
    }

    protected override void OnClosed(EventArgs e)
    {
        ViewModel.OnCloseDialog -= OnViewModelCloseDialog;

        base.OnClosed(e);
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        // A user close lets the view model veto by returning false from OnBeforeClose(Cancel). A
        // close with a result skips that check.
        if (!closingWithResult && !ViewModel.OnBeforeClose(AvaloniaDialogResult.Cancel))
        {
            e.Cancel = true;
            return;
        }

        // Placement is saved only once the close is no longer cancelled.
        SavePlacement();

        base.OnClosing(e);
    }

    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);

        // If the view's SizeToContent differs from the window's current mode, the view's mode is
        // applied later at Loaded priority. Fixed-size windows, and windows already in manual
        // sizing (as a restored placement leaves them), skip this.
        if (CanResize &&
            SizeToContent != SizeToContent.Manual &&
            Content is BaseAvaloniaView { SizeToContent: var postLoadSizeToContent } &&
            SizeToContent != postLoadSizeToContent)
        {
            var sizeToContent = postLoadSizeToContent;

            Dispatcher.UIThread.Post(
                () => SizeToContent = sizeToContent,
                DispatcherPriority.Loaded);
        }

        RestorePlacementPosition();
    }

    /// <summary>
    /// Example: a 200x20 overlap fails because its height is under 30.
    /// </summary>
    private static bool HasUsableVisiblePortion(PixelRect workingArea, PixelRect windowRect)
    {
        var visibleRect = workingArea.Intersect(windowRect);
        return visibleRect.Width >= MinimumVisibleWidth && visibleRect.Height >= MinimumVisibleHeight;
    }

    /// <summary>
    /// NaN minimums become 0 and NaN maximums become infinity. After its size has moved to the
    /// window, the view's own Width and Height are set to NaN so it no longer holds a fixed size
    /// inside the window.
    /// </summary>
    private void ApplyViewSize(BaseAvaloniaView view)
    {
        SizeToContent = GetInitialSizeToContent(view.SizeToContent, view.Width, view.Height);
        MinWidth = double.IsNaN(view.MinWidth) ? 0 : view.MinWidth;
        MinHeight = double.IsNaN(view.MinHeight) ? 0 : view.MinHeight;
        MaxWidth = double.IsNaN(view.MaxWidth) ? double.PositiveInfinity : view.MaxWidth;
        MaxHeight = double.IsNaN(view.MaxHeight) ? double.PositiveInfinity : view.MaxHeight;

        if (!double.IsNaN(view.Width))
        {
            Width = view.Width;
        }

        if (!double.IsNaN(view.Height))
        {
            Height = view.Height;
        }

        view.Width = double.NaN;
        view.Height = double.NaN;
    }

    /// <summary>
    /// Uses the scaling of the screen containing the saved top-left corner. If there is none, it
    /// uses SavedDpi divided by 96 (144 gives 1.5), or the current render scaling with a floor of 1
    /// when no DPI was saved.
    /// </summary>
    private double GetPlacementScaling(WindowSettings settings)
    {
        var savedCenter = new PixelPoint(settings.Left, settings.Top);
        var screen = Screens.ScreenFromPoint(savedCenter);

        if (screen?.Scaling is > 0)
        {
            return screen.Scaling;
        }

        return settings.SavedDpi <= 0
            ? Math.Max(RenderScaling, 1)
            : settings.SavedDpi / 96.0;
    }

    /// <summary>
    /// Only resizable windows with placement saving enabled and a stored position have a placement
    /// to restore.
    /// </summary>
    private WindowSettings? GetRestorablePlacement()
    {
        if (DisableSavePlacement || !CanResize)
        {
            return null;
        }

        var settings = OptionManager.OptionExtension.GetWindowSettings(placementId);

        return settings?.HasPosition == true ? settings : null;
    }

    private void LoadPlacement()
    {
        var settings = GetRestorablePlacement();

        if (settings is null)
        {
            return;
        }

        var scaling = GetPlacementScaling(settings);
        // Saved bounds are physical pixels, so they are divided by scaling. Example: Left 100 and
        // Right 1300 at scaling 1.5 give width 800, which is then clamped between MinWidth and
        // MaxWidth.
        var savedWidth = (settings.Right - settings.Left) / scaling;
        var savedHeight = (settings.Bottom - settings.Top) / scaling;

        // Manual sizing keeps the restored size from being replaced by content sizing.
        SizeToContent = SizeToContent.Manual;
        Width = Math.Max(MinWidth, Math.Min(savedWidth, MaxWidth));
        Height = Math.Max(MinHeight, Math.Min(savedHeight, MaxHeight));

        if (settings.ShowCmd == ShowCmdMaximized && CanMaximize)
        {
            WindowState = WindowState.Maximized;
        }
    }

    /// <summary>
    /// A None result is ignored. Otherwise the result is stored and Close is posted to the UI
    /// thread rather than called directly.
    /// </summary>
    private void OnViewModelCloseDialog(AvaloniaDialogResult result)
    {
        if (result.IsNone())
        {
            return;
        }

        dialogResult = result;
        closingWithResult = true;
        Dispatcher.UIThread.Post(Close);
    }

    private void RestorePlacementPosition()
    {
        // With CenterWindowsOnParent on, the owner-centered startup position is kept.
        if (OptionManager.Options.CenterWindowsOnParent)
        {
            return;
        }

        var settings = GetRestorablePlacement();

        if (settings is null)
        {
            return;
        }

        var saved = new PixelRect(
            settings.Left,
            settings.Top,
            settings.Right - settings.Left,
            settings.Bottom - settings.Top);

        // The saved position is applied only if the saved rectangle is usefully visible on at
        // least one screen; otherwise the window stays where it opened.
        var coversSavedRect = Screens.All.Any(screen => HasUsableVisiblePortion(screen.WorkingArea, saved));

        if (coversSavedRect)
        {
            Position = new PixelPoint(settings.Left, settings.Top);
        }
    }

    private void SavePlacement()
    {
        // Minimized windows, fixed-size windows and windows with saving disabled store nothing.
        if (DisableSavePlacement || !CanResize || WindowState == WindowState.Minimized)
        {
            return;
        }

        var settings = OptionManager.OptionExtension.GetOrCreateWindowSettings(placementId);

        // Bounds are written only in the normal state, so a maximized window keeps its last normal
        // rectangle and only ShowCmd changes. Example: position (100,50) and 800x600 at scaling
        // 1.5 store Right 1300, Bottom 950 and SavedDpi 144.
        if (WindowState == WindowState.Normal)
        {
            var position = Position;
            var size = PixelSize.FromSize(Bounds.Size, RenderScaling);

            settings.Left = position.X;
            settings.Top = position.Y;
            settings.Right = position.X + size.Width;
            settings.Bottom = position.Y + size.Height;
            settings.SavedDpi = (int)Math.Round(RenderScaling * 96);
        }

        settings.ShowCmd = WindowState == WindowState.Maximized ? ShowCmdMaximized : ShowCmdNormal;
        // Stores the settings entry, then persists the whole option extension.
        OptionManager.OptionExtension.SaveWindowSettings(settings);
        OptionManager.SaveOptionExtension();
    }
}
