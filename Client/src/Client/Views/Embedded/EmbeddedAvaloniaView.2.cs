/*
 * Hosts a connection view model inside a Gtk embedded view by wrapping it in an AvaloniaWidget.
 * Both constructors first bind the view model to the engine and connection, give it a close
 * callback and copy its title, then add the widget. Setup may start recording before handing off
 * to the view model. Connecting runs the view model's async connect synchronously on the connect
 * worker, and a successful completion focuses the widget. Attach and Detach move the same widget
 * in and out of the view.
 */
using Client.Context;
using Client.Helpers;
using Client.Interfaces;
using Client.Managers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using OpenConnectionMode = Daldevel.RemoteDesktopManager.OpenConnectionMode;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Embedded;

public class EmbeddedAvaloniaView<TViewModel> : BaseEmbeddedView, IRecordingView
    where TViewModel : BaseEmbeddedConnectionViewModel
{
    public TViewModel viewModel;
    protected readonly AvaloniaWidget<TViewModel> avaloniaWidget;

    /// <summary>
    /// Set by the first Disconnect so that any later call skips both base.Disconnect and
    /// viewModel.Close.
    /// </summary>
    private bool closeRequestSent;

    public EmbeddedAvaloniaView(ConnectionEngine engine, Connection connection, TViewModel viewModel)
        : base(engine, null)
    {
        // Initialize runs before the widget is built, so the view model already has its engine,
        // connection and close callback when the widget receives it.
        Initialize(engine, connection, viewModel);

        avaloniaWidget = new AvaloniaWidget<TViewModel>(viewModel);
        Add(avaloniaWidget);
        ShowAll();
    }

    public EmbeddedAvaloniaView(
        ConnectionEngine engine,
        EmbeddedConnectionResult result,
        Connection connection,
        TViewModel viewModel)
        : base(engine, result)
    {
        Initialize(engine, connection, viewModel);

        avaloniaWidget = new AvaloniaWidget<TViewModel>(viewModel);
        Add(avaloniaWidget);
        ShowAll();
    }

    /// <summary>
    /// Always reports not connected, whatever the view model's state.
    /// </summary>
    public override bool Connected => false;

    protected override bool UseAsyncConnect => true;

    public override void Attach()
    {
        Hexpand = true;
        HexpandSet = true;
        Vexpand = true;
        VexpandSet = true;
        Expand = true;
        Valign = Gtk.Align.Fill;

        // Re-adds the widget that Detach removed; Detach hands the widget to its caller.
        Add(avaloniaWidget);
        IsDetached = false;
    }

    public override Gtk.Widget Detach()
    {
        Remove(avaloniaWidget);
        IsDetachRequested = false;
        IsDetached = true;
        return avaloniaWidget;
    }

    /// <summary>
    /// Ends the view model's session (the tab closes); later calls do nothing.
    /// </summary>
    public override void Disconnect()
    {
        if (!closeRequestSent)
        {
            base.Disconnect();
            viewModel.Close();
        }

        // Set even when the guard skipped the body; the flag is never cleared again.
        closeRequestSent = true;
    }

    public override void FocusContent()
    {
        avaloniaWidget.GrabFocus();
    }

    public override void OnEngineChanged()
    {
        base.OnEngineChanged();
        viewModel.LoadEngine(Engine);
    }

    public override bool Setup(
        ConnectionEngine engine,
        Connection connection,
        OpenConnectionMode mode)
    {
        base.Setup(engine, connection, mode);

        // When recording is required and cannot start, the view closes and returns false before
        // the connection is assigned or viewModel.Setup is called.
        if (viewModel.RequiresRecording && !RecorderManager.StartRecording(this))
        {
            Close();

            return false;
        }

        // The connection passed to Setup replaces the one given at construction.
        viewModel.Connection = connection;
        return viewModel.Setup(engine, connection, mode);
    }

    protected override void CancelConnect()
    {
        viewModel.DidClose();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            avaloniaWidget?.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Runs on the connect worker: the view model's connection, which the worker waits for.
    /// </summary>
    protected override void OnConnect()
    {
        // Blocks the worker thread until the task finishes; an exception from ConnectAsync is
        // rethrown by GetResult.
        viewModel.ConnectAsync().GetAwaiter().GetResult();
    }

    protected override bool OnConnectCompleted()
    {
        FocusContent();
        return true;
    }

    private void Initialize(ConnectionEngine engine, Connection connection, TViewModel viewModel)
    {
        Connection = connection;

        this.viewModel = viewModel;
        this.viewModel.LoadEngine(engine);
        this.viewModel.Connection = connection;
        // Lets the view model close the view through RequestClose.
        this.viewModel.RequestClose = RequestClose;

        SetTitleFromViewModel();
    }

    /// <summary>
    /// A null or empty title is ignored, so the previous title stays.
    /// </summary>
    public void SetTitle(string title)
    {
        if (string.IsNullOrEmpty(title))
            return;

        Title = title;
    }

    private void SetTitleFromViewModel()
    {
        string title = viewModel.GetTitle();
        if (!string.IsNullOrEmpty(title))
        {
            Title = title;
        }
    }

    private void RequestClose()
    {
        // LateClose is not called directly but passed to ThreadManager.Invoke.
        ThreadManager.Invoke(LateClose, false, false);
    }
}
