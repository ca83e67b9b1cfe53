/*
 * Hosts an Avalonia view, wrapped in an AvaloniaWidget, inside a GTK modal dialog. The constructor
 * wires the view model's close request and the widget's content-measure event. ShowDialog then
 * sizes, centres and runs the dialog and disposes it afterwards. The result comes from the view
 * model's close request when one was made, otherwise from the GTK response. Each window size
 * change opens a short debounce window during which content-driven resizing is skipped, so the
 * user's own resizing is not overridden.
 */
using System;
using System.Windows.Forms;
using Avalonia.Controls;
using Client.Views.Controls;
using Daldevel.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.Extensions;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Window = Gtk.Window;
using WindowPosition = Gtk.WindowPosition;

namespace Client.Windows;

public class AvaloniaDialog<TViewModel> : BaseModalDialog where TViewModel : BaseDialogViewModel
{
    private readonly AvaloniaWidget<TViewModel> avaloniaWidget;
    /// <summary>
    /// Set only by CloseDialog; when it stays null the result is derived from the GTK response
    /// instead.
    /// </summary>
    private DialogResult? dialogResult = null;
    
    /// <summary>
    /// isUserResize stays true from each real size change until 50 ms pass without another.
    /// resizeDebounceTimer holds the pending GLib source id, with 0 meaning none.
    /// </summary>
    private bool isUserResize = false;
    private int lastWindowWidth = 0;
    private int lastWindowHeight = 0;
    private uint resizeDebounceTimer = 0;

    public AvaloniaDialog(TViewModel dialogViewModel, Window parent = null) : base(dialogViewModel.Engine, ApplicationManager.ApplicationName, parent ?? UIManager.GetCurrentModalWindow())
    {
        TransientFor = parent ?? UIManager.GetCurrentModalWindow();
        
        avaloniaWidget = new AvaloniaWidget<TViewModel>(dialogViewModel);

        // When the view does not implement IDialogView the constructor returns early with no
        // handlers, title or content. On development machines an error message is shown first.
        if (avaloniaWidget.View is not IDialogView dialogView)
        {
            if (SystemManager.IsDevelopmentComputer)
            {
                UIManager.ShowErrorMessage(
                    $"Make sure {avaloniaWidget.View?.GetType().Name ?? "<null>"} derives from BaseDialogView<{avaloniaWidget.ViewModel.GetType().Name}>.");
            }

            return;
        }
        
        dialogViewModel.OnCloseDialog += CloseDialog;
        avaloniaWidget.SizeToContentResizeRequested += AvaloniaWidget_OnSizeToContentResizeRequested;

        Title = dialogView.Title;
        Resizable = dialogView.CanResize;
        Deletable = false;
        ContentArea.Add(avaloniaWidget);

        SizeAllocated += OnSizeAllocated;
    }

    public DialogResult ShowDialog()
    {
        avaloniaWidget.Realize();
        DefaultSize = new Size(avaloniaWidget.InitialWidth, avaloniaWidget.InitialHeight);
        
        SetPosition(WindowPosition.Center);
        ShowAll();

        // Run blocks until Respond is called or the dialog is closed. A result set through
        // CloseDialog takes precedence over the response code.
        ResponseType response = (ResponseType)Run();
        DialogResult dr = dialogResult ?? response.ToDialogResult();
        
        Dispose();
        return dr;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            SizeAllocated -= OnSizeAllocated;
            
            if (avaloniaWidget.ViewModel != null)
            {
                avaloniaWidget.ViewModel.OnCloseDialog -= CloseDialog;
            }
            
            avaloniaWidget.SizeToContentResizeRequested -= AvaloniaWidget_OnSizeToContentResizeRequested;
            avaloniaWidget?.Dispose();
        }

        base.Dispose(disposing);
    }

    private void CloseDialog(AvaloniaDialogResult res)
    {
        // A None result is ignored and the dialog stays open.
        if (res.IsNone()) return;
        
        dialogResult = res.ToWinFormsDialogResult();
        // Respond ends the Run loop in ShowDialog with the matching response type.
        Respond(dialogResult.Value.ToResponseType());

        Dispose();
    }

    private void OnSizeAllocated(object sender, SizeAllocatedArgs e)
    {
        // SizeAllocated also fires on layout passes that keep the same size; only an actual change
        // in width or height restarts the debounce.
        GetSize(out int width, out int height);
        
        if (width != lastWindowWidth || height != lastWindowHeight)
        {
            lastWindowWidth = width;
            lastWindowHeight = height;
            
            // Removing the pending timer makes the 50 ms window restart from the latest change
            // rather than from the first one.
            if (resizeDebounceTimer > 0)
            {
                GLib.Source.Remove(resizeDebounceTimer);
            }
            
            isUserResize = true;
            resizeDebounceTimer = GLib.Timeout.Add(50, () =>
            {
                isUserResize = false;
                resizeDebounceTimer = 0;
                // Returning false makes the timeout fire only once.
                return false;
            });
        }
    }

    private void AvaloniaWidget_OnSizeToContentResizeRequested(object sender, Daldevel.CynoNor.ContentMeasuredEventArgs e)
    {
        // Content-driven resizes are dropped while the user-resize window is open.
        if (avaloniaWidget?.View == null || isUserResize)
        {
            return;
        }

        SizeToContent sizeToContent = avaloniaWidget.View.SizeToContent;

        if (sizeToContent is SizeToContent.Manual)
        {
            return;
        }

        try
        {
            var measuredSize = e.MeasuredSize;
            
            // A NaN minimum is treated as 0, so Math.Max below always yields a number.
            double minHeight = double.IsNaN(avaloniaWidget.View.MinHeight) ? 0 : avaloniaWidget.View.MinHeight;
            double minWidth = double.IsNaN(avaloniaWidget.View.MinWidth) ? 0 : avaloniaWidget.View.MinWidth;
            
            // For example, a measured height of 380 with a MinHeight of 400 gives a target of 400.
            double targetHeight = Math.Max(measuredSize.Height, minHeight);
            double targetWidth = Math.Max(measuredSize.Width, minWidth);

            GetSize(out int currentWidth, out int currentHeight);
            int newWidth = currentWidth;
            int newHeight = currentHeight;

            // Only the axes named by SizeToContent change; the other axis keeps the window's
            // current size.
            switch (sizeToContent)
            {
                case SizeToContent.Width:
                    newWidth = (int)targetWidth;
                    break;
                case SizeToContent.Height:
                    newHeight = (int)targetHeight;
                    break;
                case SizeToContent.WidthAndHeight:
                    newWidth = (int)targetWidth;
                    newHeight = (int)targetHeight;
                    break;
            }

            // Differences of one pixel or less are ignored. For example, a current width of 600
            // with a target of 600.8 truncates to 600 and causes no resize.
            if (Math.Abs(newWidth - currentWidth) > 1 || Math.Abs(newHeight - currentHeight) > 1)
            {
                Geometry geometry = new Geometry();
                geometry.MinWidth = (int)minWidth;
                geometry.MinHeight = (int)minHeight;
                
                // The minimum-size hint is set from the view's minimums before resizing, so the
                // window cannot be shrunk below them.
                SetGeometryHints(this, geometry, WindowHints.MinSize);
                Resize(newWidth, newHeight);
            }
        }
        catch (Exception ex)
        {
            // Any failure is logged at debug level, and the window keeps its current size.
            LogManager.LogDebug(ex);
        }
    }
}
