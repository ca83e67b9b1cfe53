/*
 * Builds the SSH shell connection editor as a Gtk Stack of eight titled pages. Each page is a
 * settings view that shares the same Connection and Engine. The order set in the constructor is
 * both the tab order and the order in which SaveInConnection asks each page to write its settings,
 * stopping at the first page that fails.
 */
using System.Collections.Generic;
using Client.Managers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.BuilderBehavior;
using Daldevel.RemoteDesktopManager.Commands;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    /// <summary>
    /// The attribute links this view to the NativeSshShellConnectionTypeDescriptor type.
    /// </summary>
    [EditorForTypeDescriptor(typeof(NativeSshShellConnectionTypeDescriptor))]
    public class SshShellConnectionSettingsView : BaseConnectionSettingsView
    {
        [UI] private readonly Stack stack = null;
        
        public SshShellConnectionSettingsView(Connection connection, ConnectionEditMode connectionEditMode)
            : base(connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/ConnectionSettings/SshShellConnectionSettings/SshShellConnectionSettingsView.cs")
        {
            stack.AddTitled(new SshShellConnectionSettingsGeneralView(this.Connection, this.Engine), "general", UIResources.lblGeneral);
            stack.AddTitled(new SshShellConnectionSettingsPrivateKeyView(this.Connection, this.Engine), "privateKey", UIResources.lblPrivateKey);
            stack.AddTitled(new SshShellConnectionSettingsProxyView(this.Connection, this.Engine), "proxy", UIResources.lblProxy);
            stack.AddTitled(new SshShellConnectionSettingsGatewayView(this.Connection, this.Engine), "gateway", UIResources.lblGateway);
            stack.AddTitled(new SshShellConnectionSettingsAfterLoginCommandsView(this.Connection, this.Engine), "afterLoginCommands", UIResources.gbPostLoginCommands);
            stack.AddTitled(new SshShellConnectionSettingsTerminalView(this.Connection, this.Engine), "terminal", UIResources.lblTerminal);
            stack.AddTitled(new SshShellConnectionSettingsX11ForwardingView(this.Connection, this.Engine), "x11Forwarding", UIResources.lblX11Forwarding);
            stack.AddTitled(new SshShellConnectionSettingsAdvancedView(this.Connection, this.Engine), "advanced", UIResources.lblAdvanced);
            
            // Toggling the first page's visibility and then setting VisibleChild makes the general
            // page the one shown when the editor opens.
            stack.Children[0].Visible = false;
            stack.Children[0].Visible = true;
            stack.VisibleChild = stack.Children[0];
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // A child that is not a BaseSshShellConnectionSettingsView, or whose save returns
            // false, ends the loop with false, and the pages before it have already written into
            // connectionToSave. Example: if the X11 page has no protocol selected, the general
            // through terminal pages have already saved when false is returned.
            foreach (var item in this.stack.Children)
                if (!(item is BaseSshShellConnectionSettingsView view && view.SaveInConnection(connectionToSave)))
                    return false;

            return true;
        }
    }
}
