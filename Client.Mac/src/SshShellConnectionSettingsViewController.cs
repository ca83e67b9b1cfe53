/*
 * Tab host for SSH shell settings with general, private key and advanced tabs. On OK, a connection
 * whose type is not Putty has a long list of Putty settings overwritten with fixed values and is
 * accepted at once. A Putty connection goes through the base validation instead.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.Utils.Mac;
using Foundation;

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
		/// Read from the model on each use, so the check in OnBeforeOKClick sees the type at OK
		/// time.
		/// </summary>
		private ConnectionType mConnectionType => ConnectionModel.Connection.ConnectionType;

		public override bool OnBeforeOKClick()
		{
			// Remove Old Session Module Information
			if (mConnectionType != ConnectionType.Putty)
			{
				// Session use turns on while the session login, host, port and passwords are
				// emptied.
				ConnectionModel.Connection.Putty.UseSession = true;
				ConnectionModel.Connection.Putty.PortFowardingList = new List<string>();
				ConnectionModel.Connection.Putty.SessionLoginName = string.Empty;
				ConnectionModel.Connection.Putty.SessionHost = string.Empty;
				ConnectionModel.Connection.Putty.SessionPort = 0;
				ConnectionModel.Connection.Putty.SafePassword = string.Empty;
				ConnectionModel.Connection.Putty.SafeSessionPassword = string.Empty;
				ConnectionModel.Connection.Putty.PortFowarding = string.Empty;
				ConnectionModel.Connection.Putty.Other = string.Empty;
				ConnectionModel.Connection.Putty.LoginName = string.Empty;
				ConnectionModel.Connection.Putty.Host = string.Empty;
				ConnectionModel.Connection.Putty.ScriptingDelay = 500;
				ConnectionModel.Connection.Putty.CloseWindowOnDisconnect = true;
				ConnectionModel.Connection.Putty.ExitCommandOnDisconnect = true;

				// Remove KEY module
				ConnectionModel.Connection.Putty.Host = string.Empty;
				ConnectionModel.Connection.Putty.Port = 0;
				ConnectionModel.Connection.Putty.KeepAliveInterval = 0;
				ConnectionModel.Connection.Putty.SafeProxyPassword = string.Empty;
				ConnectionModel.Connection.Putty.ProxyUserName = string.Empty;
				ConnectionModel.Connection.Putty.ProxyDomain = string.Empty;
				ConnectionModel.Connection.Putty.ProxyUrl = string.Empty;
				// The proxy port returns to a fixed default rather than zero, and the proxy type
				// returns to none.
				ConnectionModel.Connection.Putty.ProxyPort = 3128;
				ConnectionModel.Connection.Putty.ProxyType = TelnetProxyType.None;
				ConnectionModel.Connection.Putty.ProxyBypassOnLocal = false;
				// Remove Telnet module
				ConnectionModel.Connection.Putty.TelnetEncoding = string.Empty;
				ConnectionModel.Connection.Putty.AutoWrap = TelnetAutoWrapMode.Off;
				ConnectionModel.Connection.Putty.BackspaceWrap = TelnetAutoWrapMode.Off;
				// Terminal and keyboard options go back to fixed defaults, the terminal name being
				// "vt100".
				ConnectionModel.Connection.Putty.TerminalName = "vt100";
				ConnectionModel.Connection.Putty.NewLineSequence = TelnetNewLineSequence.ASCII;
				ConnectionModel.Connection.Putty.CursorKeyMode = TelnetCursorKeyMode.Off;
				ConnectionModel.Connection.Putty.BackspaceSequence =
					TelnetBackspaceSequence.BackspaceControlCharacter;
				ConnectionModel.Connection.Putty.HomeEndKeysMode = TelnetHomeEndKeysMode.RXVT;
				ConnectionModel.Connection.Putty.FunctionKeysMode = TelnetFunctionKeysMode.Standard;
				//Remove SSH Shell module
				ConnectionModel.Connection.Putty.PrivateKeyFileName = string.Empty;
				ConnectionModel.Connection.Putty.PrivateKeyType = PrivateKeyType.NoPrivateKey;
				ConnectionModel.Connection.Putty.PrivateKeyPassPhrase = string.Empty;
				ConnectionModel.Connection.Putty.UseSSHGateway = false;
				ConnectionModel.Connection.Putty.SSHGatewayHost = string.Empty;
				ConnectionModel.Connection.Putty.SSHGatewayPort = 0;
				ConnectionModel.Connection.Putty.SSHGatewayUsername = string.Empty;
				ConnectionModel.Connection.Putty.SSHGatewayPassword = string.Empty;
				ConnectionModel.Connection.Putty.ShowRibbonRecordingButton = true;
				// Returning here skips base.OnBeforeOKClick, so no tab validation runs for types
				// other than Putty.
				return true;
			}
			// For Putty the base class alone decides whether OK is accepted.
			return base.OnBeforeOKClick();
		}

		/// <summary>
		/// The private key tab is the tunnel's key tab controller, which the tunnel settings host
		/// uses too.
		/// </summary>
		protected override void LoadTabs()
		{
			AddTab(UIResources.gbGeneral, new SshShellGeneralTabViewController(ConnectionTypeDescriptor));
			AddTab(UIResources.gbPrivateKey, new SshTunnelPrivateKeyTabViewController(ConnectionTypeDescriptor));
			AddTab(UIResources.gbAdvanced, new SshAdvancedTabViewController(ConnectionTypeDescriptor));
		}

	}
}
