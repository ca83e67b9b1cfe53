/*
 * Hosts an Avalonia SQL Server settings view inside the Gtk form. The constructor loads the
 * engine, creates the view model, and gets the matching view from ViewLocator. It embeds the view
 * through an XEmbed socket only on an X11 display; anywhere else it shows a warning label. The
 * connection is loaded into the view model in either case, and SaveInConnection passes the
 * connection type and subtype to the view model, whose result becomes the save result.
 */
using System;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Avalonia;

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(MsSQLServerConsoleConnectionTypeDescriptor))]
    public class MsSQLServerConsoleConnectionSettingsView : BaseConnectionSettingsView
    {
        #region Contols

        [UI]
        private readonly Gtk.Box boxAvaloniaView = default;

        private AvaloniaXEmbedGtkSocket socket = default;

        #endregion

        SQLServerConnectionSettingsViewModel? avaloniaViewModel;
        Avalonia.Controls.UserControl? avaloniaView;

        public MsSQLServerConsoleConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            this.LoadEngine(engine);

            avaloniaViewModel = new SQLServerConnectionSettingsViewModel();
            avaloniaView = ViewLocator.GetViewForViewModel(avaloniaViewModel);
            avaloniaView.DataContext = avaloniaViewModel;

            // Detects X11 by checking, case-insensitively, whether the native display type name
            // contains "X11".
            if (Gdk.Display.Default.NativeType.ToString().Contains("X11", StringComparison.InvariantCultureIgnoreCase))
            {
                // The socket takes the box's normal background colour and asks for a 400 by 400
                // size.
                socket = new AvaloniaXEmbedGtkSocket(this.boxAvaloniaView.StyleContext.GetBackgroundColor(Gtk.StateFlags.Normal));
                socket.Content = avaloniaView;
                this.boxAvaloniaView.PackEnd(socket, true, true, 0);
                socket.WidthRequest = 400;
                socket.HeightRequest = 400;
                socket.Show();
            }
            else
            {
                var warningLabel = new Gtk.Label(UIResources.lblX11RequiredForAvalonia) { UseUnderline = false };
                this.boxAvaloniaView.PackEnd(warningLabel, true, true, 0);
            }

            avaloniaViewModel.LoadConnectionInControls(engine, connection);
            ShowAll();

        }

        #region Methods

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The view model writes the controls into the connection, and its return value decides
            // whether the save succeeds.
            return avaloniaViewModel.SaveConnectionFromControls(connectionToSave, connectionToSave.ConnectionType, connectionToSave.ConnectionSubType);
        }

        #endregion
    }
}
