/*
 * Wraps a dialog view model so it can be shown modally, through a short-lived AvaloniaDialog, or
 * as a single modeless AvaloniaWindow. Show creates the window on its first call and only presents
 * it afterwards. When that window closes, OnWindowClose disposes it and forgets it, so the next
 * Show builds a new one.
 */
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.CynoNor.Interfaces;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Gtk;

namespace Client.Windows;

public class AvaloniaWindowHandler<TViewModel> : IAvaloniaWindow<TViewModel> where TViewModel : BaseDialogViewModel
{
    private AvaloniaWindow<TViewModel> avaloniaWindow;
    private bool                       isDisposed;

    private TViewModel viewModel;

    public AvaloniaWindowHandler(TViewModel viewModel)
    {
        this.viewModel = viewModel;
    }

    public TViewModel ViewModel => viewModel;
    /// <summary>
    /// Null until Show runs, and null again after the window closes.
    /// </summary>
    public Window     Window    => avaloniaWindow;

    public void Close()
    {
        avaloniaWindow?.Close();
    }

    public DialogResult ShowDialog()
    {
        // OnBeforeShow runs before each modal display; in Show it runs only when a new window is
        // created.
        ViewModel.OnBeforeShow();

        using AvaloniaDialog<TViewModel> dialog = new(ViewModel);

        return dialog.ShowDialog();
    }

    public void Show()
    {
        if (avaloniaWindow == null)
        {
            avaloniaWindow = new AvaloniaWindow<TViewModel>(ViewModel);

            avaloniaWindow.OnClose += OnWindowClose;

            ViewModel.OnBeforeShow();

            avaloniaWindow.ShowAll();
        }
        else
        {
            avaloniaWindow.Present();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Repeated calls do nothing after the first.
        if (isDisposed)
        {
            return;
        }

        if (disposing)
        {
            avaloniaWindow?.Dispose();
        }

        isDisposed = true;
    }

    private void OnWindowClose()
    {
        if (avaloniaWindow != null)
        {
            avaloniaWindow.OnClose -= OnWindowClose;
            avaloniaWindow.Dispose();
            avaloniaWindow = null;
        }
    }
}
