/*
 * Shows a status drop-down for either data source settings or a single connection entry, depending
 * on which constructor ran. Init stores the engine, reads the starting status (the settings'
 * forced default, the vault root's forced default, or the entry's own status) and renders the
 * label and tooltip through RefreshStatus. An entry pending approval gets a click handler that
 * only shows a warning. Otherwise ConnectionStatusUIManager fills a popup menu whose items apply a
 * status and then refresh the label from the same item's tag.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Utils;
using System;

namespace Client.Views.Controls
{
    // Client.Views.DataSourceSettings (the settings views' namespace) would hide the settings class.
    using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

    public class StatusMenuButton : Gtk.MenuButton, IEngine
    {
        /// <summary>
        /// Each constructor sets only one of these two fields and the other stays null, so the null
        /// checks throughout choose between the settings branch and the connection branch.
        /// </summary>
        private readonly DataSourceSettings dataSourceSettings;
        private readonly Connection connection;

        public StatusMenuButton(ConnectionEngine engine, DataSourceSettings dataSourceSettings)
        {
            this.dataSourceSettings = dataSourceSettings;
            Init(engine);
        }

        public StatusMenuButton(ConnectionEngine engine, Connection connection, bool isNew = false)
        {
            this.connection = connection;
            Init(engine, isNew);
        }

        public ConnectionStatusDescriptor CurrentStatus { get; private set; }

        public ConnectionEngine Engine { get; private set; }

        /// <summary>
        /// The settings' forced message is used whenever settings are present. Otherwise a vault entry uses its
        /// root's forced message and any other entry uses its own.
        /// </summary>
        public string StatusMessage =>
            dataSourceSettings != null ? dataSourceSettings.ForceDefaultStatusMessage :
            (connection.ConnectionType != ConnectionType.Vault ?
                connection.StatusMessage :
                connection.Root.ForceDefaultStatusMessage);

        /// <summary>
        /// False only for a connection that is not a vault.
        /// </summary>
        private bool IsSystemOrVaultSettings => dataSourceSettings != null || IsVaultSettings;

        private bool IsVaultSettings => connection?.ConnectionType == ConnectionType.Vault;

        /// <summary>
        /// A null descriptor and the default status both give an empty label, which falls back by
        /// kind: a vault shows lblInherited, data source settings show lblDoNotEnforce and an
        /// ordinary entry shows lblStatus.
        /// </summary>
        private void RefreshStatus(ConnectionStatusDescriptor connectionStatusDescriptor)
        {
            string buttonLabel = connectionStatusDescriptor?.Name ?? string.Empty;

            if (connectionStatusDescriptor?.ID == ConnectionStatusManager.ConnectionStatusDefaultID)
            {
                buttonLabel = string.Empty;
            }

            bool isLabelEmpty = string.IsNullOrEmpty(buttonLabel);
            Label = isLabelEmpty ? (IsVaultSettings ? UIResources.lblInherited :
                (IsSystemOrVaultSettings ? UIResources.lblDoNotEnforce : UIResources.lblStatus)) : buttonLabel;
            CurrentStatus = connectionStatusDescriptor;
            TooltipText = StatusMessage;
        }


        private void Init(ConnectionEngine engine, bool isNew = false)
        {
            LoadEngine(engine);

            // True only for data source settings, since a vault makes the first term false and an
            // ordinary entry makes the second term false.
            bool doNotEnforce = !IsVaultSettings && IsSystemOrVaultSettings;
            string status = dataSourceSettings != null ? dataSourceSettings.ForceDefaultStatus :
                (connection.ConnectionType == ConnectionType.Vault ? connection.Root.ForceDefaultStatus : connection.Status);
            // With no stored status CurrentStatus stays null, and RefreshStatus renders that with
            // the fallback label.
            CurrentStatus = status == null ? null : ConnectionStatusManager.FindConnectionStatusDescriptor(status);
            RefreshStatus(CurrentStatus);

            Visible = true;
            if (ConnectionStatusManager.IsPendingApproval(connection, engine.IsAdminOrVaultOwner))
            {
                Clicked += delegate
                {
                    // The entry's own message is shown, or the generic awaiting-approval text when
                    // that message is null or empty.
                    string status = connection.StatusMessage;
                    if (string.IsNullOrEmpty(status))
                    {
                        status = MsgResources.ThisEntryIsAwaitingApproval;
                    }

                    UIManager.ShowWarningMessage(status);
                };
                Sensitive = true;
            }
            else
            {
                var popup = new Gtk.Menu
                {
                    Visible = true
                };
                // This handler is chosen once. With settings it applies the status to the data
                // source settings, and otherwise to the connection; each menu item carries its
                // ConnectionStatusDescriptor as a tag.
                EventHandler statusHandler = dataSourceSettings == null ?
                    delegate (object sender, EventArgs _)
                    {
                        ConnectionStatusUIManager.StatusClick(engine, ((Gtk.Widget)sender).GetTag<ConnectionStatusDescriptor>(), connection);
                    }
                    :
                    delegate (object sender, EventArgs _)
                    {
                        ConnectionStatusUIManager.StatusClickDataSourceSettings(engine, dataSourceSettings, ((Gtk.Widget)sender).GetTag<ConnectionStatusDescriptor>());
                    };

                // Applies the chosen status, then redraws the label from the same item's tag, so
                // the button shows the selection without being rebuilt.
                EventHandler refreshHandler = delegate (object sender, EventArgs args)
                {
                    statusHandler(sender, args);
                    var item = (Gtk.MenuItem)sender;
                    RefreshStatus(item.GetTag<ConnectionStatusDescriptor>());
                };

                ConnectionStatusUIManager.InitializeMenus(engine, popup, refreshHandler, doNotEnforce, isNew || IsSystemOrVaultSettings, IsVaultSettings);
                Popup = popup;
            }
        }

        public void ClearEngine(bool doOnEngineChanged = true)
        {
            Engine = null;
        }

        public void LoadEngine(ConnectionEngine engine)
        {
            Engine = engine;
        }
    }
}
