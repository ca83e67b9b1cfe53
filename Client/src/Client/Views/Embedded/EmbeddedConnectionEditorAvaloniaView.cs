/*
 * Hosts a connection editor view model in one of two ways: as an Avalonia document control, or
 * through EnsureLegacyGtkContent inside this Gtk box via an AvaloniaWidget. Both paths share the
 * one view model. The constructor prepares it by hiding its footer and calling OnBeforeShow, and
 * subscribes to its close-dialog event. Closing is deferred through BeginInvoke. It then goes to
 * DocumentCloseRequested when that is set, otherwise to the enclosing TabPage.
 */
using Avalonia.Controls;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Enumerations;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Embedded;
using TabPage = Client.Views.Controls.TabPage;

/// <summary>
/// Hosts the Avalonia connection editor as an embedded document, with a
/// Gtk-hosted fallback.
/// </summary>
public sealed class EmbeddedConnectionEditorAvaloniaView : Gtk.Box, IEmbeddedAvaloniaDocumentView
{
    private readonly ConnectionEditorViewModel viewModel;
    private AvaloniaWidget<ConnectionEditorViewModel>? avaloniaWidget;
    private Control? documentContent;

    public EmbeddedConnectionEditorAvaloniaView(ConnectionEngine engine, ConnectionEditorViewModel viewModel)
        : base(Gtk.Orientation.Vertical, 0)
    {
        this.viewModel = viewModel;
        viewModel.IsFooterVisible = false;
        viewModel.OnBeforeShow();
        viewModel.OnCloseDialog += OnViewModelCloseDialog;
    }

    public Action? DocumentCloseRequested { get; set; }

    public Control CreateDocumentContent()
    {
        // The content is created once and cached, so repeated calls return the same control, which
        // Dispose later releases.
        return documentContent ??= EmbeddedAvaloniaDocumentHelper.CreateContent(viewModel);
    }

    public void EnsureLegacyGtkContent()
    {
        if (avaloniaWidget is null)
        {
            avaloniaWidget = new AvaloniaWidget<ConnectionEditorViewModel>(viewModel.Engine, viewModel);
        }
        // Packing only when the widget is not already parented here lets this method run
        // repeatedly without adding the widget twice.
        if (avaloniaWidget.Parent != this)
        {
            PackStart(avaloniaWidget, true, true, 0);
        }
        ShowAll();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            viewModel.OnCloseDialog -= OnViewModelCloseDialog;
            avaloniaWidget?.Dispose();
            // Clearing DataContext detaches the shared view model from the cached view before that
            // view is disposed.
            if (documentContent is BaseAvaloniaView view)
            {
                view.DataContext = null;
            }
            if (documentContent is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    private void OnViewModelCloseDialog(AvaloniaDialogResult dialogResult)
    {
        IServiceExtensions.Instance.BeginInvoke(() =>
        {
            // An assigned callback takes precedence and ends the handling, so the TabPage lookup
            // below runs only when nothing was assigned.
            if (DocumentCloseRequested is not null)
            {
                DocumentCloseRequested();
                return;
            }

            if (this.GetParentOfType<TabPage>() is { } parent)
            {
                EmbeddedViewManager.Close(parent);
            }
        });
    }
}
