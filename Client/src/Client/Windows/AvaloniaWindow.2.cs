/*
 * Hosts a dialog view model's Avalonia view inside a GTK window through an AvaloniaWidget, and
 * joins the close paths of both sides. A close requested by the view model and a close by the user
 * both end in OnDelete, and the closed flag tells it whether the close was already approved. Each
 * size allocation opens a 50 ms period of user resizing, during which the widget's size-to-content
 * requests are ignored. Dispose detaches the handlers the constructor attached.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Client.Views.Controls;
using Daldevel.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Action = System.Action;

namespace Client.Windows;

public class AvaloniaWindow<TViewModel> : Gtk.Window where TViewModel : BaseDialogViewModel
{
    private readonly AvaloniaWidget<TViewModel> avaloniaWidget;
    /// <summary>
    /// True once a close has been approved, so OnDelete skips the OnBeforeClose check; OnShown
    /// resets it.
    /// </summary>
    private          bool                       closed;

    // Track user resizing vs programmatic sizing
    private          bool isUserResize;
    /// <summary>
    /// Last size seen by OnSizeAllocated; both start at 0, so the first allocation always counts as
    /// a change.
    /// </summary>
    private          int lastWindowHeight;
    private          int lastWindowWidth;
    /// <summary>
    /// GLib source id of the pending debounce timeout, or 0 when none is pending.
    /// </summary>
    private          uint resizeDebounceTimer;

    public AvaloniaWindow(TViewModel dialogViewModel) : base(ApplicationManager.ApplicationName)
    {
        avaloniaWidget = new AvaloniaWidget<TViewModel>(dialogViewModel);

        // A view that isn't an IDialogView leaves the window empty with no handlers attached; only
        // development computers get the error message.
        if (avaloniaWidget.View is not IDialogView view)
        {
            if (SystemManager.IsDevelopmentComputer)
            {
                UIManager.ShowErrorMessage($"Make sure {avaloniaWidget.View?.GetType().Name ?? "<null>"} derives from BaseDialogView<{avaloniaWidget.ViewModel.GetType().Name}>.");
            }

            return;
        }

        dialogViewModel.OnCloseDialog += Close;

        avaloniaWidget.SizeToContentResizeRequested += AvaloniaWidget_OnSizeToContentResizeRequested;

        this.Add(avaloniaWidget);

        Title    = view.Title;
        Resizable = view.CanResize;

        // The widget is realized before its InitialWidth and InitialHeight are read for the
        // default size.
        avaloniaWidget.Realize();

        DefaultSize = new Size(avaloniaWidget.InitialWidth, avaloniaWidget.InitialHeight);

        SetPosition(WindowPosition.Center);

        DeleteEvent  += OnDelete;
        Shown        += OnShown;
        SizeAllocated += OnSizeAllocated;
    }

    public event Action OnClose;

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            DeleteEvent   -= OnDelete;
            Shown         -= OnShown;
            SizeAllocated -= OnSizeAllocated;

            if (avaloniaWidget.ViewModel != null)
            {
                avaloniaWidget.ViewModel.OnCloseDialog -= Close;
            }

            avaloniaWidget.SizeToContentResizeRequested -= AvaloniaWidget_OnSizeToContentResizeRequested;

            avaloniaWidget?.Dispose();
        }

        base.Dispose(disposing);
    }

    private void Close(AvaloniaDialogResult dialogResult)
    {
        // A None result is ignored and the window stays open.
        if (dialogResult.IsNone())
        {
            return;
        }

        // Set before Close so that the delete event Close raises skips the OnBeforeClose check in
        // OnDelete.
        closed = true;

        Close();
    }

    private void OnDelete(object o, DeleteEventArgs args)
    {
        // A user close (closed still false) asks the view model with NoIsHit; a false answer sets
        // RetVal, which cancels the GTK close.
        if (!closed && !avaloniaWidget.ViewModel.OnBeforeClose(AvaloniaDialogResult.NoIsHit))
        {
            args.RetVal = true;

            return;
        }

        closed = true;

        // DeleteEvent and Shown are detached here, so OnClose is raised at most once for this
        // window.
        DeleteEvent -= OnDelete;

        Shown -= OnShown;

        OnClose?.Invoke();
    }

    private void OnShown(object sender, EventArgs e)
    {
        // A window shown again must pass OnBeforeClose again before it can close.
        closed = false;
    }

    private void OnSizeAllocated(object sender, SizeAllocatedArgs e)
    {
        // Any size change counts, including the one caused by Resize in the size-to-content
        // handler.
        GetSize(out int currentWidth, out int currentHeight);

        // Only process if size actually changed
        if (currentWidth != lastWindowWidth || currentHeight != lastWindowHeight)
        {
            lastWindowWidth = currentWidth;
            lastWindowHeight = currentHeight;

            // Debounce: cancel any pending debounce timer
            if (resizeDebounceTimer > 0)
            {
                GLib.Source.Remove(resizeDebounceTimer);
            }

            // Mark as user resize - let user sizing process complete first
            isUserResize = true;

            // Set a new debounce timer (50ms for responsive updates)
            resizeDebounceTimer = GLib.Timeout.Add(50, () =>
            {
                isUserResize = false;
                resizeDebounceTimer = 0;

                // Returning false removes the source, so the timeout runs once.
                return false;
            });
        }
    }

    private void AvaloniaWidget_OnSizeToContentResizeRequested(object sender, ContentMeasuredEventArgs e)
    {
        // Skip if there is no view or the user is resizing
        if (avaloniaWidget?.View == null || isUserResize)
        {
            return;
        }

        SizeToContent sizeToContent = avaloniaWidget.View.SizeToContent;

        // Manual mode leaves the window size untouched.
        if (sizeToContent == SizeToContent.Manual)
        {
            return;
        }

        try
        {
            // Get the measured size from Avalonia
            Avalonia.Size measuredSize = e.MeasuredSize;

            // Get minimum size from the view
            double minHeight = double.IsNaN(avaloniaWidget.View.MinHeight) ? 0 : avaloniaWidget.View.MinHeight;
            double minWidth = double.IsNaN(avaloniaWidget.View.MinWidth) ? 0 : avaloniaWidget.View.MinWidth;

            // Use the larger of measured size or minimum size
            double contentHeight = Math.Max(measuredSize.Height, minHeight);
            double contentWidth = Math.Max(measuredSize.Width, minWidth);

            GetSize(out int currentWidth, out int currentHeight);

            // Dimensions the mode doesn't cover keep their current value.
            int newWidth = currentWidth;
            int newHeight = currentHeight;

            // Adjust based on SizeToContent mode
            switch (sizeToContent)
            {
                case SizeToContent.Width:
                    // The casts truncate: with WidthAndHeight, a measured 300.7 x 180 and
                    // MinHeight 200, the target is 300 x 200.
                    newWidth = (int)contentWidth;
                    break;

                case SizeToContent.Height:
                    newHeight = (int)contentHeight;
                    break;

                case SizeToContent.WidthAndHeight:
                    newWidth = (int)contentWidth;
                    newHeight = (int)contentHeight;
                    break;
            }

            // Only resize if difference is significant (>1px) to avoid unnecessary updates
            if (Math.Abs(newWidth - currentWidth) > 1 || Math.Abs(newHeight - currentHeight) > 1)
            {
                // Set minimum size constraints to prevent shrinking
                Geometry geometry = new()
                {
                    MinWidth = (int)minWidth,
                    MinHeight = (int)minHeight
                };

                // The minimum-size hint comes from the view's minimums, truncated, not from the
                // content size.
                SetGeometryHints(this, geometry, WindowHints.MinSize);

                Resize(newWidth, newHeight);
            }
        }
        catch (Exception exception)
        {
            // Failures are only logged at debug level, and the window keeps its size.
            LogManager.LogDebug(exception);
        }
    }
}
