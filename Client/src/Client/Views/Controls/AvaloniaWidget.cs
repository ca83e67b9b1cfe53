/*
 * Hosts an Avalonia view inside a GTK EventBox. ViewLocator resolves the view from the given view
 * model, and the view model becomes the view's DataContext. On an X11 display the view is placed
 * in an AvaloniaXEmbedGtkSocket; otherwise an error label is shown. Engine changes are stored here
 * and passed on to the view model when it implements IEngine. The built Box is added to this
 * widget in OnShown, not during setup.
 */
using System;
using Avalonia.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;

namespace Client.Views.Controls;

public class AvaloniaWidget<TViewModel> : EventBox,IEngine
{
    private UserControl avaloniaView;
    private TViewModel avaloniaViewModel;
    private Box control;
    public ConnectionEngine Engine { get; private set; }

    public AvaloniaWidget(TViewModel embeddableViewModel)
    {
        SetupComponent(embeddableViewModel);
    }

    /// <summary>
    /// Resets to ConnectionEngine.Dummy through LoadEngine, which also updates the view model.
    /// </summary>
    public void ClearEngine(bool doOnEngineChanged = true)
    {
        LoadEngine(ConnectionEngine.Dummy);
    }

    public void LoadEngine(ConnectionEngine engine)
    {
        Engine = engine;

        if (avaloniaViewModel is IEngine engineProperty)
        {
            engineProperty.LoadEngine(engine);
        }
    }

    public bool SetupComponent(TViewModel embeddableViewModel)
    {
        // Must run first: LoadEngine below forwards the engine through the avaloniaViewModel
        // field, which is only set here.
        InitializeViewModel(embeddableViewModel);
    
        // A view model that already carries an engine has that engine copied into Engine and
        // pushed back to itself through LoadEngine.
        if (embeddableViewModel is IEngine engineProperty)
        {
            LoadEngine(engineProperty.Engine);
        }

        control = new Box(Orientation.Vertical, 5)
        {
            Hexpand = true,
            HexpandSet = true,
            Vexpand = true,
            VexpandSet = true
        };
    
        Hexpand = true;
        HexpandSet = true;
        Vexpand = true;
        VexpandSet = true;
        avaloniaView.DataContext = avaloniaViewModel;
    
        // XEmbed needs X11, so the backend is detected from the name of the native display type.
        if (Display.Default.NativeType.ToString().Contains("X11", StringComparison.InvariantCultureIgnoreCase))
        {
            AvaloniaXEmbedGtkSocket mySocket = new AvaloniaXEmbedGtkSocket(control.StyleContext.GetBackgroundColor(StateFlags.Normal))
            {
                Content = avaloniaView
            };
            control.PackStart(mySocket, true, true, 0);
            mySocket.HeightRequest = 400;
            mySocket.WidthRequest = 400;
            mySocket.Show();

            if (Avalonia.Application.Current?.FindResource("OpenSans") is Avalonia.Media.FontFamily font)
            {
                avaloniaView.FontFamily = font;
            }
        }
        else
        {
            Gtk.Label error = new Gtk.Label(UIResources.lblX11RequiredForAvalonia) { UseUnderline = false };
            control.PackEnd(error, true, true, 0);
        }
    
        control.SizeAllocate(new Rectangle(0, 0, Allocation.Width, Allocation.Height));
        return true;
    }

    protected override bool OnDrawn(Cairo.Context cr)
    {
        return base.OnDrawn(cr);
    }

    protected void InitializeViewModel(TViewModel viewModel)
    {
        this.avaloniaViewModel = viewModel;
        this.avaloniaView = ViewLocator.GetViewForViewModel(viewModel);
    }

    /// <summary>
    /// The box is attached only here, so the embedded view appears once the widget is shown.
    /// </summary>
    protected override void OnShown()
    {
        base.OnShown();
        Add(control);
        control.ShowAll();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            control?.Dispose();
        }

        base.Dispose(disposing);
    }
}
