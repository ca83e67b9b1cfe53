using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
	/// <summary>
	/// Binds this view as the editor for the native SSH shell type descriptor.
	/// </summary>
	[EditorForTypeDescriptor(typeof(NativeSshShellConnectionTypeDescriptor))]
	public class SshShellConnectionSettingsView : BaseConnectionSettingsView
	{
		[Builder.Object]
		private readonly Stack stack;

		public SshShellConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
		{
			// Pages are added in this order, so Children[0] below is the General page; adding a
			// page ahead of it changes which page gets the refresh and the initial selection.
			stack.AddTitled(new SshShellConnectionSettingsGeneralView(this.Connection, this.Engine), "general", UIResources.lblGeneral);
			stack.AddTitled(new SshShellConnectionSettingsPrivateKeyView(this.Connection, this.Engine), "privateKey", UIResources.lblPrivateKey);
			stack.AddTitled(new SshShellConnectionSettingsProxyView(this.Connection, this.Engine), "proxy", UIResources.lblProxy);
			stack.AddTitled(new SshShellConnectionSettingsGatewayView(this.Connection, this.Engine), "gateway", UIResources.lblGateway);
			stack.AddTitled(new SshShellConnectionSettingsAfterLoginCommandsView(this.Connection, this.Engine), "afterLoginCommands", UIResources.gbPostLoginCommands);
			stack.AddTitled(new SshShellConnectionSettingsTerminalView(this.Connection, this.Engine), "terminal", UIResources.lblTerminal);
			stack.AddTitled(new SshShellConnectionSettingsX11ForwardingView(this.Connection, this.Engine), "x11Forwarding", UIResources.lblX11Forwarding);
			stack.AddTitled(new SshShellConnectionSettingsLogsView(this.Connection, this.Engine), "logs", UIResources.lblLogs);
			stack.AddTitled(new SshShellConnectionSettingsAdvancedView(this.Connection, this.Engine), "advanced", UIResources.lblAdvanced);
			
			//HACK: This is needed to make the first page show all its contents, as GTK by default doesn't for some reason.
			//In particular, this is needed for the password and username fields to show up on the General page at Client open.
			// Setting Visible to false then true basically "refreshes" the Stack of that page.
			stack.Children[0].Visible = false;
			stack.Children[0].Visible = true;
			
			// Opens the editor on the General page.
			stack.VisibleChild = stack.Children[0];
		}

		public override bool SaveInConnection(Connection connectionToSave)
				{
			// The save succeeds only if every child is a BaseSshShellConnectionSettingsView and
			// its own save returns true. All stops at the first failure, so pages after a failing
			// one are not saved.
			return stack.Children.Select((Widget child) => child as BaseSshShellConnectionSettingsView)
				.All((page) => page != null && page.SaveInConnection(connectionToSave));
		}
	}
}
