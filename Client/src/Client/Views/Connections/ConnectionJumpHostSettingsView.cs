/*
 * Edits a connection's jump host settings. The constructor groups the force-new-session check, the
 * wait-dialog check and the timeout spin under chkIsJumpHost as the main toggle, then loads the
 * stored values. When jump host is on, saving copies the three dependent values; otherwise it
 * writes fixed defaults.
 */
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections
{
	public class ConnectionJumpHostSettingsView: BaseConnectionSettingsView
	{
		#region Fields
		
		[UI] readonly CheckButton chkIsJumpHost = null;
		[UI] readonly CheckButton chkForceNewSession = null;
		[UI] readonly CheckButton chkShowWaitRDMAgent = null;
		[UI] readonly SpinButton spinTimeout = null;
		#endregion

		#region Constructors

		public ConnectionJumpHostSettingsView(ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.Connection connection)
			: base(engine, connection, ConnectionEditMode.Add)
		{
			var group = new WidgetGroup(chkForceNewSession, chkShowWaitRDMAgent, spinTimeout) { MainToggleWidget = chkIsJumpHost };
			
			LoadConnection();
		}

		private void LoadConnection()
		{
			chkIsJumpHost.Active = Connection.MetaInformation.IsJumpHost;
			
			// The dependent widgets are loaded only for jump hosts; otherwise they keep the values
			// set in the builder file.
			if (chkIsJumpHost.Active == true)
			{
				spinTimeout.Value = (double)Connection.MetaInformation.AgentConnectionTimeOut;
				chkShowWaitRDMAgent.Active = Connection.MetaInformation.JumpShowWaitDialog;
				chkForceNewSession.Active = Connection.MetaInformation.JumpForceNewSession;
			}
			
		}
		#endregion
		

		public override bool SaveInConnection(Daldevel.RemoteDesktopManager.Business.Connection connectionToSave)
		{
			connectionToSave.MetaInformation.IsJumpHost = chkIsJumpHost.Active;

			if (connectionToSave.MetaInformation.IsJumpHost)
			{
				connectionToSave.MetaInformation.JumpShowWaitDialog = chkShowWaitRDMAgent.Active;
				connectionToSave.MetaInformation.JumpForceNewSession = chkForceNewSession.Active;
				connectionToSave.MetaInformation.AgentConnectionTimeOut = spinTimeout.ValueAsInt;
			}
			else
			{
				// When jump host is off, the fixed values are: wait dialog shown, no forced new
				// session, and a timeout of -1. The widgets' current values are discarded.
				connectionToSave.MetaInformation.JumpShowWaitDialog = true;
				connectionToSave.MetaInformation.JumpForceNewSession = false;
				connectionToSave.MetaInformation.AgentConnectionTimeOut = -1;
			}
			
			return true;
			
		}
	}
}
