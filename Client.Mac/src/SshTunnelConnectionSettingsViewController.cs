/*
 * Tab host for SSH tunnel settings with general and private key tabs. On OK, a connection whose
 * type is not Putty has session, proxy, Telnet, tunnel and key settings reset to fixed values and
 * is accepted without further checks. A Putty connection goes through base validation. The reset
 * list differs from the shell host's: it sets tunnel endpoint defaults and leaves the disconnect,
 * keep-alive, proxy bypass and gateway fields alone.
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
	public class SshTunnelConnectionSettingsViewController : BaseSettingsTabHostController
	{
		public SshTunnelConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SshTunnelConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public SshTunnelConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor)
		{
		}
		
		/// <summary>
		/// Read on each use, so OK sees the connection type as it is then.
		/// </summary>
		private ConnectionType mConnectionType => ConnectionModel.Connection.ConnectionType;

		public override bool OnBeforeOKClick()
		{
			// Remove Old Session Module Information
			if (mConnectionType != ConnectionType.Putty)
			{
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
				
				// Remove KEY module
				ConnectionModel.Connection.Putty.Host = string.Empty;
				ConnectionModel.Connection.Putty.Port = 0;
				ConnectionModel.Connection.Putty.SafeProxyPassword = string.Empty;
				ConnectionModel.Connection.Putty.ProxyUserName = string.Empty;
				ConnectionModel.Connection.Putty.ProxyDomain = string.Empty;
				ConnectionModel.Connection.Putty.ProxyUrl = string.Empty;
				// The proxy port gets a fixed default rather than zero.
				ConnectionModel.Connection.Putty.ProxyPort = 3128;
				ConnectionModel.Connection.Putty.ProxyType = TelnetProxyType.None;
				// Remove Telnet module
				ConnectionModel.Connection.Putty.TelnetEncoding = string.Empty;
				ConnectionModel.Connection.Putty.AutoWrap = TelnetAutoWrapMode.Off;
				ConnectionModel.Connection.Putty.BackspaceWrap = TelnetAutoWrapMode.Off;
				ConnectionModel.Connection.Putty.TerminalName = "vt100";
				ConnectionModel.Connection.Putty.NewLineSequence = TelnetNewLineSequence.ASCII;
				ConnectionModel.Connection.Putty.CursorKeyMode = TelnetCursorKeyMode.Off;
				ConnectionModel.Connection.Putty.BackspaceSequence =
					TelnetBackspaceSequence.BackspaceControlCharacter;
				ConnectionModel.Connection.Putty.HomeEndKeysMode = TelnetHomeEndKeysMode.RXVT;
				ConnectionModel.Connection.Putty.FunctionKeysMode = TelnetFunctionKeysMode.Standard;
				// Remove SSH Tunnel module
				ConnectionModel.Connection.Putty.SshLocalIp = "127.0.0.1";
				ConnectionModel.Connection.Putty.SshLocalPort = 3390;
				ConnectionModel.Connection.Putty.SshRemotePort = 3389;
				ConnectionModel.Connection.Putty.SshRemoteHost = string.Empty;
				//Remove SSH Shell module
				ConnectionModel.Connection.Putty.PrivateKeyFileName = string.Empty;
				ConnectionModel.Connection.Putty.PrivateKeyPassPhrase = string.Empty;
				ConnectionModel.Connection.Putty.PrivateKeyType = PrivateKeyType.NoPrivateKey;

				// Returning here skips base.OnBeforeOKClick, so tab validation does not run for
				// types other than Putty.
				return true;
			}
			return base.OnBeforeOKClick();
		}

		/// <summary>
		/// The private key tab is the same controller type the SSH shell host uses.
		/// </summary>
		protected override void LoadTabs()
		{
			AddTab(UIResources.gbGeneral, new SshTunnelGeneralTabViewController(ConnectionTypeDescriptor));
			AddTab(UIResources.gbPrivateKey, new SshTunnelPrivateKeyTabViewController(ConnectionTypeDescriptor));
		}
	}
}
