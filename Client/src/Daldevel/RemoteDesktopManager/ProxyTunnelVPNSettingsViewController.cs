/*
 * VPN settings pane for proxy tunnels. It embeds a ProxyTunnelConnectionSettingsViewController in
 * the first tab and an AdvancedVPNSettingsViewController in the second, and binds both to this
 * controller's vpnEnabled and ConnectionModel. The OK check, saving and resetting are forwarded to
 * these child controllers. A credential-mode observer keeps the embedded pane's VPNLoginEnabled
 * flag current.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	using Client;
	using Client.Controls;
	using Client.Scaffolds;
	using Business;
	using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

	[EditorForTypeDescriptor(typeof(ProxyTunnelVPNTypeDescriptor))]
	[Register("ProxyTunnelVPNSettingsViewController")]
	public class ProxyTunnelVPNSettingsViewController : VPNSettingsViewController
	{
		private AdvancedVPNSettingsViewController _advancedSettingsView;
		private ProxyTunnelConnectionSettingsViewController _sshSettingsView;
		private NSTabView _tvVPN;

		[Outlet]
		private NSTabView tvVPN
		{
			get { return _tvVPN; }
			set { _tvVPN = value; }
		}

		public ProxyTunnelVPNSettingsViewController(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ProxyTunnelVPNSettingsViewController(NSCoder coder)
			: base(coder)
		{
		}

		public ProxyTunnelVPNSettingsViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, "ProxyTunnelVPNSettingsView", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// Tab 1 starts as the nib's placeholder view; once LoadAdvancedView has run, it holds the
		/// advanced controller's view.
		/// </summary>
		public override NSView AdvancedView
		{
			get { return tvVPN.Items[1].View; }
		}

		/// <summary>
		/// Tab 0 holds the embedded tunnel pane's view after AwakeFromNib replaces the placeholder.
		/// </summary>
		public override NSView SettingsView
		{
			get { return tvVPN.Items[0].View; }
		}

		public new ProxyTunnelVPNSettingsView View
		{
			get { return (ProxyTunnelVPNSettingsView)base.View; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this._sshSettingsView = new ProxyTunnelConnectionSettingsViewController(new ProxyTunnelConnectionTypeDescriptor());
			// Marks the child as embedded, so its validation can skip the local port when the VPN
			// uses a dynamic port.
			this._sshSettingsView.IsVpn = true;
			
			this._sshSettingsView.Bind("vpnEnabled", this, "vpnEnabled", null);
			this._sshSettingsView.Bind("ConnectionModel", this, "ConnectionModel", null);
			
			// Sizes the child view to the placeholder's frame before the placeholder is replaced.
			this._sshSettingsView.View.Frame = new CoreGraphics.CGRect(0, 0, this.tvVPN.Items[0].View.Frame.Width, this.tvVPN.Items[0].View.Frame.Height);

			this.tvVPN.Items[0].View = (AppKit.NSView)this._sshSettingsView.View;

			// A VPN-type connection keeps its credential mode on the connection model itself; any
			// other type keeps it on the VPN sub-model.
			if (ConnectionModel.Connection.ConnectionType == ConnectionType.VPN)
			{
				ObservingHandler.StartObserving(ConnectionModel, "CredentialMode", NSKeyValueObservingOptions.New, OnCredentialModeChange);
				// A null mode makes the comparison false, so VPN login starts disabled.
				_sshSettingsView.VPNLoginEnabled = (this.ConnectionModel.CredentialSourceModeValue?.Value == 0);
			}
			else
			{
				ObservingHandler.StartObserving(this.ConnectionModel.VPN, "CredentialMode", NSKeyValueObservingOptions.New, OnCredentialModeChange);
				_sshSettingsView.VPNLoginEnabled = (this.ConnectionModel.VPN.CredentialSourceModeValue?.Value == 0);

			}

			LoadAdvancedView();
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			// Runs only after the base check passes; the child runs its own base check and its
			// field validation.
			if (!this._sshSettingsView.OnBeforeOKClick())
				return false;

			return true;
		}

		public override void SaveConnectionFromControls(Connection connection)
		{
			// Tunnel settings are saved first, with the ProxyTunnelVpn type, and advanced settings
			// second; both child controllers exist only after AwakeFromNib.
			this._sshSettingsView.SaveConnectionFromControls(connection, ConnectionType.ProxyTunnelVpn, string.Empty);

			this._advancedSettingsView.SaveConnectionFromControls(connection);

		}

		public override void SetToDefault()
		{
			_sshSettingsView.SetToDefault();
		}

		private void LoadAdvancedView()
		{
			this._advancedSettingsView = new AdvancedVPNSettingsViewController(this.ConnectionTypeDescriptor);
			
			this._advancedSettingsView.Bind("vpnEnabled", this, "vpnEnabled", null);
			this._advancedSettingsView.Bind("ConnectionModel", this, "ConnectionModel", null);

			this.tvVPN.Items[1].View = (AppKit.NSView)this._advancedSettingsView.View;
		}

		/// <summary>
		/// Applies the same rule as the initial setup: login is enabled only when the new mode
		/// value is 0, and a missing value disables it.
		/// </summary>
		private void OnCredentialModeChange(string keyPath, NSObject ofObject, NSDictionary change)
		{
			EnumValueModel newModel = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
			ProxyTunnelConnectionSettingsViewController sshSettingsView = this._sshSettingsView;
			bool flag;
			if (newModel != null)
			{
				flag = ((int)newModel.Value == 0);
			}
			else
			{
				flag = false;
			}
			sshSettingsView.VPNLoginEnabled = flag;
		}

		void ReleaseDesignerOutlets()
		{
			if (tvVPN != null)
			{
				tvVPN.Dispose();
				tvVPN = null;
			}
		}
	}
}
