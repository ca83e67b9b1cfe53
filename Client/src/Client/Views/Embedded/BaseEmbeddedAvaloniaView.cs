/*
 * Hosts an Avalonia user control and its view model inside a GTK container for an embedded
 * connection. A subclass calls InitializeViewModel first, which sets the model's Engine and
 * resolves the matching view through ViewLocator. Setup then builds a vertical Box and, on X11
 * displays only, wraps the view in an XEmbed socket; on other displays it shows a label instead.
 * OnShown adds the box to this widget, and OnConnect hands the window handle and a close callback
 * to the view model before starting its async connect. Disconnect and CancelConnect both close the
 * view model.
 */
using System;
using Avalonia.Controls;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Views.Controls;

namespace Client.Views.Embedded;

public abstract class BaseEmbeddedAvaloniaView : BaseEmbeddedView
{
    public UserControl avaloniaView { get; set; }

    private Box control;

    public BaseConnectionViewModel avaloniaViewModel { get; set; }

    private AvaloniaXEmbedGtkSocket socket;

    protected BaseEmbeddedAvaloniaView(EmbeddedConnectionResult result) : base(result)
    {
    }

    protected BaseEmbeddedAvaloniaView(ConnectionEngine engine, Connection connection) : base(engine, null)
    {
        Connection = connection;
    }

    protected BaseEmbeddedAvaloniaView(ConnectionEngine engine, EmbeddedConnectionResult result) : base(engine, result)
    {
    }

    /// <summary>
    /// Always reports false, whatever state the view model is in.
    /// </summary>
    public override bool Connected { get => false; }

    protected override bool UseAsyncConnect
    {
        get
        {
            return true;
        }
    }

    public override void Attach()
    {
        // Sizes the box to the current allocation before re-adding it, so it fills the host again
        // after a Detach.
        control.SizeAllocate(new Gdk.Rectangle(0, 0, Allocation.Width, Allocation.Height));
        Add(control);
        IsDetached = false;
    }

    public override bool Connect()
    {
        return true;
    }

    /// <summary>
    /// Removes the box and returns it to the caller; Attach later adds the same box back.
    /// </summary>
    public override Widget Detach()
    {
        Remove(control);
        IsDetachRequested = false;
        IsDetached = true;
        return control;
    }

    public override void Disconnect()
    {
        base.Disconnect();
        // The view model is closed after the base disconnect has run.
        avaloniaViewModel.Close();
    }

    public override void FocusContent()
    {
        control.GrabFocus();
    }

    public override bool Setup(ConnectionEngine engine, Connection connection,
        OpenConnectionMode mode)
    {
        LoadEngine(engine);

        control = new Box(Orientation.Vertical, 5);

        // The view must already exist from InitializeViewModel, because it is dereferenced here.
        avaloniaView.DataContext = avaloniaViewModel;

        // XEmbed needs X11, so the native display type is matched by name, ignoring case; on any
        // other backend the socket stays null and only the label is packed.
        if (Gdk.Display.Default.NativeType.ToString()
            .Contains("X11", StringComparison.InvariantCultureIgnoreCase))
        {
            socket = new AvaloniaXEmbedGtkSocket(control.StyleContext.GetBackgroundColor(StateFlags.Normal))
            {
                Content = avaloniaView
            };

            control.PackEnd(socket, true, true, 0);
            // Requests a 400 by 400 minimum size for the embedded view.
            socket.HeightRequest = 400;
            socket.WidthRequest = 400;
            socket.Show();
        }
        else
        {
            control.PackEnd(new Gtk.Label(UIResources.lblX11RequiredForAvalonia) { UseUnderline = false }, true, true, 0);
        }

        return true;
    }

    protected override void CancelConnect()
    {
        avaloniaViewModel.Close();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            control?.Dispose();
            socket?.Dispose();
        }

        base.Dispose(disposing);
    }

    protected void InitializeViewModel<TViewModel>() where TViewModel : BaseConnectionViewModel, new()
    {
        InitializeViewModel(new TViewModel());
    }

    protected void InitializeViewModel<TViewModel>(TViewModel viewModel) where TViewModel : BaseConnectionViewModel
    {
        if (viewModel is BaseConnectionViewModel connectionViewModel)
        {
            connectionViewModel.Engine = Engine;
        }

        // Both the model and its view must be set before Setup runs.
        avaloniaViewModel = viewModel;
        avaloniaView = ViewLocator.GetViewForViewModel(viewModel);
    }

    protected void InitializeViewModel(BaseConnectionViewModel viewModel)
    {
        if (viewModel is BaseConnectionViewModel connectionViewModel)
        {
            connectionViewModel.Engine = Engine;
        }

        avaloniaViewModel = viewModel;
        avaloniaView = ViewLocator.GetViewForViewModel(viewModel);
    }

    protected override void OnConnect()
    {
        avaloniaViewModel.ViewWindow = Window.Handle;
        // LateClose lets the view model close this embedded view from its side.
        avaloniaViewModel.OnClose = LateClose;
        avaloniaViewModel.ConnectAsync();
    }

    protected override bool OnConnectCompleted()
    {
        FocusContent();
        return true;
    }

    protected override void OnShown()
    {
        base.OnShown();
        // Adds the box built in Setup, so Setup has to run before the view is shown.
        Add(control);
        ShowAll();
    }
}
