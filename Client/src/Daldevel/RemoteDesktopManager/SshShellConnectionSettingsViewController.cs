/*
 * Settings controller for SSH shell connections, built from General, Private Key and Advanced tabs
 * hosted by BaseSettingsTabHostController. On OK it looks at the connection type. For any type
 * other than SshTunnel, it wipes the Putty settings back to fixed defaults and accepts at once.
 * Otherwise it runs the usual host and per-tab validation. The tab order set in LoadTabs is also
 * the order in which those tabs are validated and released.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Putty;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Utils;

namespace Daldevel.RemoteDesktopManager
{
	public class SshShellConnectionSettingsViewController : BaseSettingsTabHostController
	{
		public SshShellConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

		[Export("initWithCoder:")]
		public SshShellConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public SshShellConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor)
		{
		}

		/// <summary>
		/// Read through ConnectionModel each time, so it follows any change to the connection type
		/// made while the dialog is open.
		/// </summary>
		private ConnectionType CurrentConnectionType => ConnectionModel.Connection.ConnectionType;

		public override bool OnBeforeOKClick()
		{
			// Anything other than SshTunnel takes the reset path. There OnBeforeOKClick returns
			// true without calling the base, so no tab's validation runs.
			if(CurrentConnectionType != ConnectionType.SshTunnel)
			{
				// Session, credential and port-forwarding values are cleared. UseSession is forced
				// to true.
				ConnectionModel.Connection.Putty.UseSession = true;
				ConnectionModel.Connection.Putty.PortFowardingList = new List<string>();
				ConnectionModel.Connection.Putty.SessionLoginName = string.Empty;
				ConnectionModel.Connection.Putty.SessionHost = string.Empty;
				ConnectionModel.Connection.Putty.SessionPort = 0;
				ConnectionModel.Connection.Putty.SafePassword = string.Empty;
				ConnectionModel.Connection.Putty.SafeSessionPassword = string.Empty; 
				ConnectionModel.Connection.Putty.PortFowarding = string.Empty;

				ConnectionModel.Connection.Putty.Other = string.Empty;

				// ssh general config cleanup
				ConnectionModel.Connection.Putty.LoginName = string.Empty;
				ConnectionModel.Connection.Putty.Host = string.Empty;
				// The terminal, keepalive and proxy fields below are set to fixed values rather
				// than cleared, so a saved connection has a known terminal and proxy setup.
				ConnectionModel.Connection.Putty.ScriptingDelay = 500;
				ConnectionModel.Connection.Putty.CloseWindowOnDisconnect = true;
				ConnectionModel.Connection.Putty.ExitCommandOnDisconnect = true;

				ConnectionModel.Connection.Putty.Host = string.Empty;
				ConnectionModel.Connection.Putty.Port = 0;

				ConnectionModel.Connection.Putty.KeepAliveInterval = 0;
				ConnectionModel.Connection.Putty.SafeProxyPassword = string.Empty;
				ConnectionModel.Connection.Putty.ProxyUserName = string.Empty;
				ConnectionModel.Connection.Putty.ProxyDomain =  string.Empty;
				ConnectionModel.Connection.Putty.ProxyUrl = string.Empty;
				ConnectionModel.Connection.Putty.ProxyPort = 3128;
				ConnectionModel.Connection.Putty.ProxyType = TelnetProxyType.Http;
				ConnectionModel.Connection.Putty.ProxyBypassOnLocal = false;
				ConnectionModel.Connection.Putty.TelnetEncoding = string.Empty;
				ConnectionModel.Connection.Putty.AutoWrap = TelnetAutoWrapMode.Auto;
				ConnectionModel.Connection.Putty.BackspaceWrap = TelnetAutoWrapMode.Auto;
				ConnectionModel.Connection.Putty.TerminalName = "xterm";
				ConnectionModel.Connection.Putty.NewLineSequence = TelnetNewLineSequence.Auto;
				ConnectionModel.Connection.Putty.CursorKeyMode = TelnetCursorKeyMode.Normal;
				ConnectionModel.Connection.Putty.BackspaceSequence = TelnetBackspaceSequence.ASCII;
				ConnectionModel.Connection.Putty.HomeEndKeysMode = TelnetHomeEndKeysMode.Normal;
				ConnectionModel.Connection.Putty.FunctionKeysMode = TelnetFunctionKeysMode.Xterm_r6;

				// private key cleanup
				ConnectionModel.Connection.Putty.PrivateKeyFileName = string.Empty;
				ConnectionModel.Connection.Putty.PrivateKeyType = PrivateKeyType.AutoPPKIfPresent;
				ConnectionModel.Connection.Putty.PrivateKeyPassPhrase = string.Empty;

				// Gateway settings are cleared and UseSSHGateway is turned off, so no stale
				// gateway host or password stays in the connection.
				ConnectionModel.Connection.Putty.UseSSHGateway = false;
				ConnectionModel.Connection.Putty.SSHGatewayHost = string.Empty;
				ConnectionModel.Connection.Putty.SSHGatewayPort = 0;
				ConnectionModel.Connection.Putty.SSHGatewayUsername = string.Empty;
				ConnectionModel.Connection.Putty.SSHGatewayPassword = string.Empty;
				ConnectionModel.Connection.Putty.ShowRibbonRecordingButton = true;

				return true;
			}
			else
			{
				// In the SshTunnel case the host's check runs, then every tab's OnBeforeOKClick.
				return base.OnBeforeOKClick();
			}

		}

		protected override void LoadTabs()
		{
			// The tabs appear and are validated in this order: General, Private Key, Advanced.
			AddTab(UIResources.gbGeneral, new SshShellGeneralTabViewController(ConnectionTypeDescriptor));
			AddTab(UIResources.gbPrivateKey, new SshTunnelPrivateKeyTabViewController(ConnectionTypeDescriptor));
			AddTab(UIResources.gbAdvanced, new SshAdvancedTabViewController(ConnectionTypeDescriptor));
		}
	}
}
