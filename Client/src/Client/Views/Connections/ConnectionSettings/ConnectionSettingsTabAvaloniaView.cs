/*
 * Hosts a caller-supplied view model in an AvaloniaWidget inside an SSH-shell settings view, with
 * loading and saving handed off to delegates. The constructor makes the view fill its container,
 * runs the load delegate on the view model, and only then wraps it in the widget, adds the widget
 * and shows it. Saving passes the widget's view model and the target connection to the save
 * delegate and returns its result. Disposal releases the widget before the base view.
 */
using Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings;
using Client.Views.Controls;
using Cl = Client;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.ConnectionSettings
{
    public sealed class ConnectionSettingsTabAvaloniaView<TViewModel> : BaseSshShellConnectionSettingsView where TViewModel : class
    {
        private readonly AvaloniaWidget<TViewModel> avaloniaWidget;
        /// <summary>
        /// Its bool result is returned unchanged by SaveInConnection, so it decides whether the
        /// save counts as successful.
        /// </summary>
        private readonly System.Func<TViewModel, Connection, bool> saveAction;

        public ConnectionSettingsTabAvaloniaView(ConnectionEngine engine, Connection connection, TViewModel viewModel, 
            System.Action<TViewModel> loadAction, System.Func<TViewModel, Connection, bool> saveAction)
            : base(engine, connection)
        {
            this.saveAction = saveAction;

            Hexpand = true;
            HexpandSet = true;
            Vexpand = true;
            VexpandSet = true;
            Expand = true;
            Valign = Align.Fill;

            // The constructor's connection is not passed here, so a load delegate that needs it
            // must capture it itself.
            loadAction(viewModel);
            
            avaloniaWidget = new AvaloniaWidget<TViewModel>(engine, viewModel);
            avaloniaWidget.Hexpand = true;
            avaloniaWidget.HexpandSet = true;
            avaloniaWidget.Vexpand = true;
            avaloniaWidget.VexpandSet = true;
            avaloniaWidget.Expand = true;
            avaloniaWidget.Valign = Align.Fill;
            Add(avaloniaWidget);
            ShowAll();
        }

        /// <summary>
        /// Read back from the widget, which was given the constructor's view model.
        /// </summary>
        public TViewModel ViewModel => avaloniaWidget.ViewModel;

        public override bool SaveInConnection(Connection connection)
        {
            return saveAction(this.ViewModel, connection);
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null-conditional call skips disposal if the constructor threw before the
                // widget was assigned.
                this.avaloniaWidget?.Dispose();
            }
            
            base.Dispose(disposing);
        }
    }
}
