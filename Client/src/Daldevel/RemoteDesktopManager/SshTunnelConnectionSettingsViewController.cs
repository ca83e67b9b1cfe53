/*
 * Edits SSH tunnel connection settings in a tabbed dialog with a General tab and a Private Key
 * tab. Both tabs share the same connection type descriptor. When OK is clicked, any connection
 * whose type is not RemoteDesktop has its Putty settings overwritten with fixed values, and the
 * dialog accepts without the base class's OK handling. RemoteDesktop connections go through the
 * base handling.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager
{
	public class SshTunnelConnectionSettingsViewController : BaseSettingsTabHostController    
	{
		#region Constructors
		public SshTunnelConnectionSettingsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SshTunnelConnectionSettingsViewController (NSCoder coder) : base (coder)
		{
		}

        public SshTunnelConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor)
        {
        }

#endregion
        
        /// <summary>
        /// This is evaluated on every access, so it reflects the model's current connection type.
        /// </summary>
        private ConnectionType connectionType => this.ConnectionModel.Connection.ConnectionType;

        public override bool OnBeforeOKClick()
        {
            // Returning true from this branch skips base.OnBeforeOKClick entirely.
            if (this.connectionType != ConnectionType.RemoteDesktop)
            {
                this.ConnectionModel.Connection.Putty.UseSession = true;
                // A new empty list replaces any existing port-forwarding entries instead of
                // clearing the old list.
                this.ConnectionModel.Connection.Putty.PortFowardingList = new List<string>();
                this.ConnectionModel.Connection.Putty.SessionLoginName = string.Empty;
                this.ConnectionModel.Connection.Putty.SessionHost = string.Empty;
                this.ConnectionModel.Connection.Putty.SessionPort = 0;
                this.ConnectionModel.Connection.Putty.SafePassword = string.Empty;
                this.ConnectionModel.Connection.Putty.SafeSessionPassword = string.Empty;
                this.ConnectionModel.Connection.Putty.PortFowarding = string.Empty;
                this.ConnectionModel.Connection.Putty.Other = string.Empty;
                this.ConnectionModel.Connection.Putty.LoginName = string.Empty;
                this.ConnectionModel.Connection.Putty.Host = string.Empty;
                // The scripting delay is reset to 500, not to zero like the ports.
                this.ConnectionModel.Connection.Putty.ScriptingDelay = 500;
                this.ConnectionModel.Connection.Putty.Host = String.Empty;
                this.ConnectionModel.Connection.Putty.Port = 0;
                this.ConnectionModel.Connection.Putty.SafeProxyPassword = string.Empty;
                this.ConnectionModel.Connection.Putty.ProxyUserName = string.Empty;
                this.ConnectionModel.Connection.Putty.ProxyDomain = String.Empty;
                this.ConnectionModel.Connection.Putty.ProxyUrl = string.Empty;
                this.ConnectionModel.Connection.Putty.ProxyPort = 3128;
                this.ConnectionModel.Connection.Putty.ProxyType = TelnetProxyType.ProxyHttp;
                this.ConnectionModel.Connection.Putty.TelnetEncoding = string.Empty;
                this.ConnectionModel.Connection.Putty.AutoWrap = TelnetAutoWrapMode.Off;
                this.ConnectionModel.Connection.Putty.BackspaceWrap = TelnetAutoWrapMode.Off;
                this.ConnectionModel.Connection.Putty.TerminalName = "xterm-256color";
                this.ConnectionModel.Connection.Putty.NewLineSequence = TelnetNewLineSequence.CR; 
                this.ConnectionModel.Connection.Putty.CursorKeyMode = TelnetCursorKeyMode.TerminalDecides;
                this.ConnectionModel.Connection.Putty.BackspaceSequence = TelnetBackspaceSequence.Bs;
                this.ConnectionModel.Connection.Putty.HomeEndKeysMode = TelnetHomeEndKeysMode.TerminalDecides;
                this.ConnectionModel.Connection.Putty.FunctionKeysMode = TelnetFunctionKeysMode.VtXterm;
                // The tunnel's local address, local port and remote port are set to fixed values,
                // and the remote host is cleared below.
                this.ConnectionModel.Connection.Putty.SshLocalIp = "127.0.0.1";
                this.ConnectionModel.Connection.Putty.SshLocalPort = 3390;
                this.ConnectionModel.Connection.Putty.SshRemotePort = 3389;
                this.ConnectionModel.Connection.Putty.SshRemoteHost = string.Empty;
                this.ConnectionModel.Connection.Putty.PrivateKeyFileName = string.Empty;
                this.ConnectionModel.Connection.Putty.PrivateKeyPassPhrase = string.Empty;
                // The private key file name, passphrase and type are reset together, so no stale
                // key settings are left behind.
                this.ConnectionModel.Connection.Putty.PrivateKeyType = 0;

                // Accepting here means none of the tabs' values are checked through the base path.
                return true;
            }
            // Only RemoteDesktop connections reach the base implementation.
            return base.OnBeforeOKClick();
        }
        
        protected override void LoadTabs()
    	{
            // Tabs appear in the order they are added: General first, then Private Key.
            this.AddTab(UIResources.gbGeneral, new SshTunnelGeneralTabViewController(this.ConnectionTypeDescriptor));
            this.AddTab(UIResources.gbPrivateKey, new SshTunnelPrivateKeyTabViewController(this.ConnectionTypeDescriptor));
		}
	}
}
