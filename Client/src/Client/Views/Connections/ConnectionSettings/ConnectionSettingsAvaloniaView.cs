/*
 * Hosts an Avalonia settings editor inside a GTK container so it can act as a connection settings
 * view. The public constructor creates a fresh TViewModel, and the private one wraps it in an
 * AvaloniaWidget, adds the widget and loads the connection into the view model; saving goes back
 * through the same view model. After construction the view registers with OptionChangeManager so
 * that credential and host repository option changes reach the view model. Dispose unregisters it
 * before disposing the hosted widget.
 */
using Client.Interfaces;
using Client.Manager;
using Client.Utils;
using Client.ViewControllers;
using Client.Views.Connections.ConnectionSettings;
using Client.Windows;
using Daldevel.Extensions.Linux;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using GLib;
using Gtk;
using Client.Views.Controls;

namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// Generic GTK wrapper that can host any Avalonia settings view
    /// </summary>
    /// <typeparam name="TViewModel">The Avalonia ViewModel type</typeparam>
    [EditorForTypeDescriptor(typeof(PlayListConnectionTypeDescriptor), typeof(PlayListEntryConnectionSettingsViewModel))]
    [EditorForTypeDescriptor(typeof(MsSQLServerConsoleConnectionTypeDescriptor), typeof(SQLServerConnectionSettingsViewModel))]
    [EditorForTypeDescriptor(typeof(AIAssistantConnectionTypeDescriptor), typeof(AIAssistantConnectionSettingsViewModel))]
    [EditorForTypeDescriptor(typeof(SMBConnectionTypeDescriptor), typeof(SMBConnectionSettingsViewModel))]
    [EditorForAddOn(typeof(RustDeskAddOnDescriptor), typeof(RustDeskEditorViewModel))]
    [EditorForAddOn(typeof(WinboxAddOnDescriptor), typeof(WinboxEditorViewModel))]
    [EditorForAddOn(typeof(AnyDeskAddOnDescriptor), typeof(AnyDeskEditorViewModel))]
    public sealed class ConnectionSettingsAvaloniaView<TViewModel> : BaseConnectionSettingsView, IOptionChangeDispatcher
        where TViewModel : BaseConnectionSettingsViewModel, IConnectionSettings, new()
    {
        [UI] readonly AvaloniaWidget<TViewModel> avaloniaWidget;

        /// <summary>
        /// The chained constructor runs first, so the connection is already loaded into the view
        /// model before this view is registered for option signals.
        /// </summary>
        public ConnectionSettingsAvaloniaView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode = 0) : 
            this(engine, connection, connectionEditMode, new TViewModel())
        {
            OptionChangeManager.RegisterDispatcher(this);
        }

        private ConnectionSettingsAvaloniaView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode, TViewModel viewModel) : base(engine, connection, connectionEditMode)
        {
            // Both this container and the hosted widget are set to expand and fill, so the
            // Avalonia content takes all the space the settings dialog gives it.
            Hexpand = true;
            HexpandSet = true;
            Vexpand = true;
            VexpandSet = true;
            Expand = true;
            Valign = Align.Fill;

            avaloniaWidget = new AvaloniaWidget<TViewModel>(engine, viewModel);
            avaloniaWidget.Hexpand = true;
            avaloniaWidget.HexpandSet = true;
            avaloniaWidget.Vexpand = true;
            avaloniaWidget.VexpandSet = true;
            avaloniaWidget.Expand = true;
            avaloniaWidget.Valign = Align.Fill;
            Add(avaloniaWidget);
            ShowAll();

            // This must come after avaloniaWidget is assigned, because ViewModel reads through it.
            ViewModel.LoadConnection(engine, connection);
        }

        public TViewModel ViewModel => avaloniaWidget.ViewModel;

        /// <summary>
        /// Enabling or disabling is forwarded to the hosted Avalonia widget rather than applied to
        /// this container.
        /// </summary>
        public bool Sensitive
        {
            get => avaloniaWidget.Sensitive;
            set => avaloniaWidget.Sensitive = value;
        }

        /// <summary>
        /// The connection's own type and subtype are passed along, and the view model's result is
        /// returned unchanged.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Use the Avalonia view model's SaveConnection method
            return ViewModel.SaveConnection(connectionToSave, connectionToSave.ConnectionType, connectionToSave.ConnectionSubType);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unregistering first stops option signals from reaching a view model whose widget
                // is about to be disposed.
                OptionChangeManager.UnregisterDispatcher(this);
                avaloniaWidget?.Dispose();
            }
            base.Dispose(disposing);
        }

        public bool IsReady { get; set; }

        /// <summary>
        /// Unknown option names are ignored. For CredentialConnectionID the option is cast to
        /// CredentialSourceMode and any non-zero mode reports true, so a mode of 0 sends false.
        /// UseHostRepository passes its boolean straight through. An option of the wrong type makes
        /// the cast throw.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            switch (optionName)
            {
                case "CredentialConnectionID":
                    CredentialSourceMode mode = (CredentialSourceMode)option;
                    ViewModel.NotifyCredentialRepositoryModeChanged(mode != 0);
                    break;
                case "UseHostRepository":
                    bool useHost = (bool)option;
                    ViewModel.NotifyHostRepositoryModeChanged(useHost);
                    break;
                default:
                    return;
            }
        }
    }
}
