/*
 * Shows the settings pages of an SSH port-forward connection as titled children of a Gtk Stack,
 * all built on the same connection and engine. Saving asks each page in turn to write into the
 * connection being saved.
 */
#region Using Directives

using System;

using Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;
using Client.Helpers;
#endregion

namespace Client.Views.Connections.ConnectionSettings.PortForward
{
    [EditorForTypeDescriptor(typeof(NativePortForwardConnectionTypeDescriptor))]
    public class SshPortForwardConnectionSettingsView : BaseConnectionSettingsView
    {
	    #region Private Fields
	    
#pragma warning disable 649
	    /// <summary>
	    /// Bound from the UI definition. The constructor adds the pages in display order.
	    /// </summary>
	    [Builder.Object] private readonly Stack stack;
#pragma warning restore 649
	    #endregion
        
        public SshPortForwardConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode, BuilderHelper.GetSourceFile())
		{
			stack.AddTitled(new SshPortForwardConnectionSettingsGeneralView(this.Connection, this.Engine), "general", UIResources.lblGeneral);
			stack.AddTitled(new SshPortForwardConnectionSettingsSshSettingsView(this.Connection, this.Engine), "sshSettings", UIResources.gbSshSettings);
			stack.AddTitled(new SshPortForwardConnectionSettingsPrivateKeyView(this.Connection, this.Engine), "privateKey", UIResources.lblPrivateKey);
			stack.AddTitled(new SshShellConnectionSettingsProxyView(this.Connection, this.Engine), "proxy", UIResources.lblProxy);
			stack.AddTitled(new SshShellConnectionSettingsGatewayView(this.Connection, this.Engine), "gateway", UIResources.lblGateway);
			stack.AddTitled(new SshPortForwardConnectionSettingsLogsView(this.Connection, this.Engine), "Logs", UIResources.lblLogs);
			// Log settings are hidden on the advanced page, since logs get their own page above.
			stack.AddTitled(new SshShellConnectionSettingsAdvancedView(this.Connection, this.Engine) {ShowLogSettings = false}, "advanced", UIResources.lblAdvanced);

			// A Stack switches only to a visible child, so the first page is made visible before
			// it becomes the visible child.
			stack.Children[0].Visible = false;
			stack.Children[0].Visible = true;
			
			stack.VisibleChild = stack.Children[0];

		}

		#region Public Methods
		public override bool SaveInConnection(Connection connectionToSave)
		{
			foreach (var view in this.stack.Children)
			{
				// Any child that is not a BaseSshShellConnectionSettingsView, or whose save fails,
				// stops the loop with false. Pages saved earlier have already written into
				// connectionToSave.
				if (!((view as BaseSshShellConnectionSettingsView)?.SaveInConnection(connectionToSave) ?? false))
				{
					return false;
				}
			}

			return true;
		}
		
		#endregion
	}
}
