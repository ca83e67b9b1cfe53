/*
 * Settings editor for a native SSH VPN that embeds two child controllers in its tab view: SSH
 * tunnel settings in the first tab and advanced VPN settings in the second. Both children are
 * bound to this controller's ConnectionModel and VpnTerminalConfiguration, so replacing the
 * terminal configuration here reaches them. AwakeFromNib must run before OK, save or reset,
 * because it creates the children those calls are passed to. Key-value observers keep the tunnel's
 * VPN login state and the terminal configuration in step with the model.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Client;
using Client.Scaffolds;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(NativeSshVPNTypeDescriptor))]
	[Foundation.Register("SSHNativeVPNSettingsViewController")]
	public partial class SSHNativeVPNSettingsViewController : VPNSettingsViewController
	{
		private AdvancedVPNSettingsViewController aVc;
		private SshTerminalTunnelConnectionSettingsViewController sshVc;
		private NSObject _VpnTerminalConfiguration;

		// Called when created from unmanaged code
		public SSHNativeVPNSettingsViewController(IntPtr handle) : base(handle) { }
		
		[Export("initWithCoder:")]
		public SSHNativeVPNSettingsViewController(NSCoder coder) : base(coder) { }

		public SSHNativeVPNSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "SSHNativeVPNSettingsViewController", NSBundle.MainBundle)
		{ }
		
		/// <summary>
		/// Tab indexes are fixed: 0 is settings and 1 is advanced. Both tab views are replaced by
		/// child views in AwakeFromNib.
		/// </summary>
		public override NSView AdvancedView => tvVPN.Items[1].View;
		public override NSView SettingsView => tvVPN.Items[0].View;
		public new SSHNativeVPNSettingsView View => (SSHNativeVPNSettingsView)base.View;

		[Export("vpnTerminalConfiguration")]
		public NSObject VpnTerminalConfiguration
		{
			// Chosen lazily on first read: the unified terminal settings when UseUnifiedVPN is
			// set, otherwise the Mac-specific ones. Later changes arrive through the setter.
			get => _VpnTerminalConfiguration ?? (_VpnTerminalConfiguration =
				ConnectionModel.Connection.VPN.UseUnifiedVPN ? ConnectionModel.Terminal : ConnectionModel.TerminalMac);
			set
			{
				// The notifications let the bindings in both child controllers pick up the new
				// object.
				WillChangeValue(nameof(VpnTerminalConfiguration));
				_VpnTerminalConfiguration = value;
				DidChangeValue(nameof(VpnTerminalConfiguration));
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			sshVc = new SshTerminalTunnelConnectionSettingsViewController(new NativeSshTunnelConnectionTypeDescriptor());
			sshVc.Bind(nameof(SshTerminalTunnelConnectionSettingsViewController.ConnectionModel), this, nameof(ConnectionModel), ObjectHelper.NSDictionaryEmpty);
			sshVc.Bind(nameof(SshTerminalTunnelConnectionSettingsViewController.VpnTerminalConfiguration), this, nameof(VpnTerminalConfiguration), ObjectHelper.NSDictionaryEmpty);
			sshVc.IsVpn = true;

			// The child view takes the placeholder tab view's size before replacing it.
			sshVc.View.Frame = new CoreGraphics.CGRect(0, 0, tvVPN.Items[0].View.Frame.Width, tvVPN.Items[0].View.Frame.Height);
			tvVPN.Items[0].View = sshVc.View;

			// For an SSH tunnel entry the credential source lives on the connection model,
			// otherwise on its VPN model. VPN login is enabled only when the value is 0, checked
			// now and again on each change.
			if (ConnectionModel.Connection.ConnectionType == ConnectionType.SshTunnel)
			{
				ObservingHandler.StartObserving(ConnectionModel, nameof(ConnectionModel.CredentialSourceModeValue), NSKeyValueObservingOptions.New, OnCredentialSourceModeValueChanged);
				sshVc.VPNLoginEnabled = ConnectionModel.CredentialSourceModeValue.Value == 0;
			}
			else
			{
				ObservingHandler.StartObserving(ConnectionModel.VPN, nameof(ConnectionModel.VPN.CredentialSourceModeValue), NSKeyValueObservingOptions.New, OnCredentialSourceModeValueChanged);
				sshVc.VPNLoginEnabled = ConnectionModel.VPN.CredentialSourceModeValue.Value == 0;
			}

			ObservingHandler.StartObserving(ConnectionModel.VPN, nameof(ConnectionModel.VPN.UseUnifiedVPN), NSKeyValueObservingOptions.New, UseUnifiedVPNChanged);

			InitAdvancedView();
		}

		private void InitAdvancedView()
		{
			aVc = new AdvancedVPNSettingsViewController(ConnectionTypeDescriptor);
			aVc.Bind(nameof(aVc.ConnectionModel), this, nameof(ConnectionModel), ObjectHelper.NSDictionaryEmpty);
			aVc.Bind(nameof(aVc.VpnTerminalConfiguration), this, nameof(VpnTerminalConfiguration), ObjectHelper.NSDictionaryEmpty);

			tvVPN.Items[1].View = aVc.View;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// This controller's own validation runs first. The SSH child's validation decides the
			// result only if it passes.
			return sshVc.OnBeforeOKClick();
		}

		public override void SaveConnectionFromControls(Business.Connection connection)
		{
			// Saves the tunnel settings under the SSHNative connection type, then the advanced
			// settings, onto the same connection.
			var b = sshVc.SaveConnectionFromControls(connection, ConnectionType.SSHNative, string.Empty);
			aVc.SaveConnectionFromControls(connection);
		}

		/// <summary>
		/// Only the SSH child is reset, so advanced settings keep their values.
		/// </summary>
		public override void SetToDefault()
		{
			sshVc.SetToDefault();
		}
		private void OnCredentialSourceModeValueChanged(string keyPath, NSObject ofObject, NSDictionary change)
		{
			// A missing new value, or one that is not an EnumValueModel, disables VPN login.
			var enumValueModel = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
			sshVc.VPNLoginEnabled = enumValueModel == null ? false : enumValueModel.Value == 0;
		}

		private void UseUnifiedVPNChanged(string keyPath, NSObject ofObject, NSDictionary change)
		{
			// Swaps the configuration both children are bound to, following the same choice as the
			// getter.
			if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
			{
				VpnTerminalConfiguration = ConnectionModel.Terminal;
			}
			else
			{
				VpnTerminalConfiguration = ConnectionModel.TerminalMac;
			}
		}
	}
}
