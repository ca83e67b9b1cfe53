/*
 * Shows a read-only view of a connection's custom fields under a header with its expanded name,
 * main folder and large icon. The engine is resolved for the connection first because the settings
 * view is built with it. SetViewOnly is applied before the view is added to the content box.
 */
using System;
using Client.Helpers;
using Client.Views.Connections;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Windows
{
    public class ViewCustomFieldsWindow : BaseModalDialog
    {
        #pragma warning disable CS0649, IDE0044

        [Builder.Object]
        private readonly Image imgConnection = default;
        [Builder.Object]
        private readonly Label lblConnection = default;
        [Builder.Object]
        private readonly Label lblFolder = default;
        [Builder.Object]
        private readonly Box boxContent = default;

        #pragma warning restore CS0649, IDE0044

        public ViewCustomFieldsWindow(Connection connection) : base()
        {
            Engine = EngineCurrencyManager.EngineOrDefault(connection);

            this.lblConnection.Text = connection.GetNameExpanded();
            this.lblFolder.Text = connection.GroupMain;
            this.imgConnection.Pixbuf = ImageManager.GetLargeImage(connection).ToPixbuf();

            var connectionSettingsView = new ConnectionCustomFieldsSettingsView(Engine, connection, ConnectionEditMode.ViewConnectionInformation);
            connectionSettingsView.SetViewOnly();
            boxContent.Add(connectionSettingsView);
        }
    }

}
