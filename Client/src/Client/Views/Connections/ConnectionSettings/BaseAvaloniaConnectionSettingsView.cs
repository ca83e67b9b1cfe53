/*
 * Hosts an Avalonia-based settings form inside a GTK container for editing a connection. The
 * constructor creates or accepts a view model, wraps it in an AvaloniaWidget, shows it and loads
 * the connection into it. SaveInConnection later writes the form back into a connection.
 * Option-change signals reach the view model through DispatchSignal, but only views built through
 * the protected constructor register for them; disposal unregisters the view.
 */
using Client.Views.Controls;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Interfaces;
using Client.Utils;

namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// TViewModel needs a public parameterless constructor because the protected constructor
    /// creates it with new().
    /// </summary>
    public abstract class BaseAvaloniaConnectionSettingsView<TViewModel> : BaseConnectionSettingsView, IOptionChangeDispatcher where TViewModel : class, IConnectionSettings, new ()
    {
        [UI] private readonly AvaloniaWidget<TViewModel> avaloniaWidget = null;
    
        /// <summary>
        /// Registration runs after the chained constructor has built the widget and loaded the
        /// connection, so ViewModel already exists when the first signal is dispatched.
        /// </summary>
        protected BaseAvaloniaConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : this(engine, connection, connectionEditMode, new TViewModel())
        {
            OptionChangeManager.RegisterDispatcher(this);
        }

        public BaseAvaloniaConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode, TViewModel viewModel) : base(engine, connection, connectionEditMode)
        {
            // Both this container and the embedded widget expand in both directions but align to
            // the top, so the form fills the width and is not centred vertically.
            Hexpand = true;
            HexpandSet = true;
            Vexpand = true;
            VexpandSet = true;
            Expand = true;
            Valign = Align.Start;

            avaloniaWidget = new AvaloniaWidget<TViewModel>(engine, viewModel);
            avaloniaWidget.Hexpand = true;
            avaloniaWidget.HexpandSet = true;
            avaloniaWidget.Vexpand = true;
            avaloniaWidget.VexpandSet = true;
            avaloniaWidget.Expand = true;
            avaloniaWidget.Valign = Align.Start;
            Add(avaloniaWidget);

            ShowAll();
            ViewModel.LoadConnectionInControls(engine, connection);
        }

        public TViewModel ViewModel => avaloniaWidget.ViewModel;
        
        /// <summary>
        /// Forwards sensitivity to the embedded widget, so disabling the view disables the Avalonia
        /// form itself.
        /// </summary>
        public bool Sensitive
        {
            get => avaloniaWidget.Sensitive;
            set => avaloniaWidget.Sensitive = value;
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The result comes straight from the view model, and a false value means the save did
            // not succeed. The connection's own type and subtype are passed along with it.
            return ViewModel.SaveConnectionFromControls(connectionToSave, connectionToSave.ConnectionType, connectionToSave.ConnectionSubType);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unregistering before the widget is disposed stops DispatchSignal from reaching a
                // view model that is being torn down.
                OptionChangeManager.UnregisterDispatcher(this);
                avaloniaWidget?.Dispose();
            }

            base.Dispose(disposing);
        }

        public bool IsReady { get; set; }
        
        public void DispatchSignal(object sender, string optionName, object option)
        {
            // Only the credential option is handled, and any other option name is ignored. The
            // option must be a CredentialSourceMode or the cast throws InvalidCastException. Every
            // mode except NoCredential tells the view model that a credential repository is in
            // use.
            switch (optionName)
            {
                case "CredentialConnectionID":
                    var mode = (CredentialSourceMode)option;
                    ViewModel.NotifyCredentialRepositoryModeChanged(mode != CredentialSourceMode.NoCredential);
                    break;
            }
        }
    }
}
