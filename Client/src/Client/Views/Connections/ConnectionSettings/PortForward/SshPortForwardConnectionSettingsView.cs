/*
 * Hosts the SSH port-forward connection editor as a Gtk.Stack of seven titled pages, each built
 * with the same connection and engine. Saving asks each page in turn to write into the target
 * connection and stops at the first one that refuses.
 */
using System;
using System.Collections.Generic;
using Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings;
using Daldevel.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using Action = System.Action;

namespace Client.Views.Connections.ConnectionSettings.PortForward
{
    [EditorForTypeDescriptor(typeof(NativePortForwardConnectionTypeDescriptor))]
    public class SshPortForwardConnectionSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly Gtk.Stack stack;

        public SshPortForwardConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            // The order pages are added here is also the order SaveInConnection saves them in.
            stack.AddTitled(new SshPortForwardConnectionSettingsGeneralView(Connection, Engine), "general", UIResources.lblGeneral);
            stack.AddTitled(new SshPortForwardConnectionSettingsSshSettingsView(Connection, Engine), "sshSettings", UIResources.gbSshSettings);
            stack.AddTitled(new SshPortForwardConnectionSettingsPrivateKeyView(Connection, Engine), "privateKey", UIResources.lblPrivateKey);
            stack.AddTitled(new SshShellConnectionSettingsProxyView(Connection, Engine), "proxy", UIResources.lblProxy);
            stack.AddTitled(new SshShellConnectionSettingsGatewayView(Connection, Engine), "gateway", UIResources.lblGateway);
            stack.AddTitled(new SshShellConnectionSettingsLogsView(Connection, Engine) { ShowLogSettings = false }, "logs", UIResources.lblLogs);
            stack.AddTitled(new SshShellConnectionSettingsAdvancedView(Connection, Engine), "advanced", UIResources.lblAdvanced);

            // Force default view
            stack.Children[0].Visible = false;
            stack.Children[0].Visible = true;
            // The first page is made the shown one so the editor opens on the general settings.
            stack.VisibleChild = stack.Children[0];
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            foreach (var child in stack.Children)
            {
                // A page that is not a BaseSshShellConnectionSettingsView gives null, which ??
                // turns into false and aborts the save; a page that refuses, such as the SSH page
                // with an empty host, also aborts it, leaving later pages unsaved while earlier
                // pages' values are already in connectionToSave.
                if (!((child as ConnectionSettings.SshShellConnectionSettings.BaseSshShellConnectionSettingsView)?.SaveInConnection(connectionToSave) ?? false))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
