using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using global::Client.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK status pickers' side of ConnectionStatusUIManager: the status menu they pop up, and
    /// the default status a data source's settings force on new entries. The core cannot name
    /// GTK's types, so these are static extension members.
    /// </summary>
    internal static class ConnectionStatusUIManagerGtk
    {
        extension(ConnectionStatusUIManager)
        {
            /// <summary>
            /// The chosen status becomes the one the settings force on new entries, with that
            /// status's default message; the default status forces none. The settings are saved by
            /// their view.
            /// </summary>
            public static void StatusClickDataSourceSettings(ConnectionEngine engine, DataSourceSettings dataSourceSettings, ConnectionStatusDescriptor connectionStatusDescriptor)
            {
                if (dataSourceSettings == null || connectionStatusDescriptor == null)
                {
                    return;
                }

                dataSourceSettings.ForceDefaultStatus = connectionStatusDescriptor.ID;
                dataSourceSettings.ForceDefaultStatusMessage = ConnectionStatusManager.IsDefault(connectionStatusDescriptor.ID)
                    ? string.Empty
                    : ConnectionStatusManager.GetConnectionStatusDefaultMessage(connectionStatusDescriptor.ID);
            }

            /// <summary>
            /// One item per status, in the order ConnectionStatusManager lists them, each tagged with
            /// its descriptor and running the handler when chosen. The default status reads as the
            /// picker shows no status: "do not enforce" for a data source's settings, "inherited"
            /// for a vault's, the status label for a new entry, and "remove status" for an existing
            /// one.
            /// </summary>
            public static void InitializeMenus(ConnectionEngine engine, Menu menu, EventHandler handler, bool doNotEnforce, bool isNewOrSettings, bool isVaultSettings)
            {
                foreach (var descriptor in ConnectionStatusManager.ConnectionStatusDecriptors)
                {
                    string label = descriptor.Name;
                    if (ConnectionStatusManager.IsDefault(descriptor.ID))
                    {
                        label = isVaultSettings ? UIResources.lblInherited
                            : doNotEnforce ? UIResources.lblDoNotEnforce
                            : isNewOrSettings ? UIResources.lblStatus
                            : UIResources.lblRemoveStatus;
                    }

                    var item = new MenuItem(label) { Visible = true };
                    item.SetTag(descriptor);
                    item.Activated += handler;
                    menu.Append(item);
                }
            }
        }
    }
}
