/*
 * A GTK menu button that shows and changes a status for either data-source-wide settings or one
 * connection, which may be a vault-settings entry. Each constructor stores one of the two sources
 * and calls Init. Init resolves the current status ID and sets the label through RefreshStatus. It
 * then either wires a click that shows a pending-approval warning or builds a popup menu whose
 * items apply a status and refresh the label. RefreshStatus is the one place that keeps
 * CurrentStatus, Label and TooltipText in step.
 */
using System;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Controls;

public class StatusMenuButton : MenuButton, IEngine
{
    /// <summary>
    /// Set only by the data-source constructor; connection stays null then, and every member checks
    /// this field before touching connection.
    /// </summary>
    private readonly DataSourceSettings dataSourceSettings;
    /// <summary>
    /// Set only by the connection constructor; when it is used, dataSourceSettings stays null.
    /// </summary>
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
    /// Vault-settings connections read the forced message from their Root rather than from the
    /// entry itself.
    /// </summary>
    public string StatusMessage => dataSourceSettings is not null ? dataSourceSettings.ForceDefaultStatusMessage
                                   : (connection.ConnectionType == ConnectionType.VaultSettings
                                       ? connection.Root.ForceDefaultStatusMessage
                                       : connection.StatusMessage);

    /// <summary>
    /// True for data-source settings and for vault-settings connections, false for ordinary
    /// connections.
    /// </summary>
    private bool IsSystemOrVaultSettings => dataSourceSettings is not null || IsVaultSettings;

    private bool IsVaultSettings => connection?.ConnectionType == ConnectionType.VaultSettings;

    private void RefreshStatus(ConnectionStatusDescriptor connectionStatusDescriptor)
    {
        string statusName = connectionStatusDescriptor?.Name ?? string.Empty;

        // Descriptors with this exact ID are shown as if no status were set, so the label falls
        // back like a null descriptor.
        if (connectionStatusDescriptor?.ID == "{B299F468-BC24-43cb-9417-4FEDFC813E7C}")
        {
            statusName = string.Empty;
        }

        bool statusEmpty = string.IsNullOrEmpty(statusName);
        // Fallback when there is no name: a vault-settings entry shows lblInherited, data-source
        // settings show lblDoNotEnforce, and an ordinary connection shows lblStatus, for example a
        // connection with a null Status.
        Label = statusEmpty ? IsVaultSettings ? UIResources.lblInherited : IsSystemOrVaultSettings ? UIResources.lblDoNotEnforce : UIResources.lblStatus : statusName;

        CurrentStatus = connectionStatusDescriptor;
        TooltipText = StatusMessage;
    }

    private void Init(ConnectionEngine engine, bool isNew = false)
    {
        LoadEngine(engine);
        DataSourceSettings dataSourceSettings = this.dataSourceSettings;
        // Only data-source settings forbid the inherited choice; vault settings and ordinary
        // connections allow it.
        bool forbidInherited = !IsVaultSettings && IsSystemOrVaultSettings;
        string statusId = dataSourceSettings is not null ? dataSourceSettings.ForceDefaultStatus :
                          (connection.ConnectionType == ConnectionType.VaultSettings
                              ? connection.Root.ForceDefaultStatus
                              : connection.Status);

        // A null ID gives a null CurrentStatus, and RefreshStatus then shows the fallback label.
        CurrentStatus = statusId == null ? null : ConnectionStatusManager.FindConnectionStatusDescriptor(statusId);

        RefreshStatus(CurrentStatus);

        Visible = true;

        // An entry pending approval gets no menu; clicking only shows its status message, or a
        // default awaiting-approval text when that message is empty.
        if (ConnectionStatusManager.IsPendingApproval(connection, engine.IsAdminOrVaultOwner))
        {
            this.Clicked += (_, _) =>
            {
                string message = connection.StatusMessage;
                if (string.IsNullOrEmpty(message))
                {
                    message = MsgResources.ThisEntryIsAwaitingApproval;
                }
                UIManager.ShowWarningMessage(message);
            };
            Sensitive = true;
        }
        else
        {
            Menu menuStatus = new () { Visible = true };

            // Each menu item carries its ConnectionStatusDescriptor as a tag, and the handler
            // reads it from the sender.
            EventHandler statusHandler = (object sender, EventArgs _) => ConnectionStatusUIManager.StatusClick(engine, ((Widget)sender).GetTag<ConnectionStatusDescriptor>(), connection);
            if (dataSourceSettings is not null)
            {
                statusHandler = (object sender, EventArgs _) => ConnectionStatusUIManager.StatusClickDataSourceSettings(engine, dataSourceSettings, ((Widget)sender).GetTag<ConnectionStatusDescriptor>());
            }

            // Applies the status first and refreshes the label afterwards, so the label shows the
            // descriptor of the item that was just clicked.
            EventHandler handleStatus = (object sender, EventArgs args) =>
            {
                statusHandler(sender, args);
                MenuItem menuItem = (MenuItem)sender;
                RefreshStatus(menuItem.GetTag<ConnectionStatusDescriptor>());
            };
            ConnectionStatusUIManager.InitializeMenus(engine, menuStatus, handleStatus, forbidInherited, isNew || IsSystemOrVaultSettings, IsVaultSettings);
            Popup = menuStatus;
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
