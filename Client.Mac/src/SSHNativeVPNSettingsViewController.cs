/*
 * Edits a native SSH VPN by embedding two child editors into a two-tab view: the first tab is
 * replaced with an SSH tunnel editor and the second with the advanced VPN editor. Both children
 * are bound to this controller's vpnTerminalConfiguration and connectionModel.
 * vpnTerminalConfiguration switches between the unified and Mac terminal settings as UseUnifiedVPN
 * changes. AwakeFromNib creates the children and starts the observers, so it must run before
 * validation, save or reset, which all delegate to the children.
 */
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SSHNativeVPNSettingsViewController")]
	[EditorForTypeDescriptor(typeof(NativeSshVPNTypeDescriptor))]
	public partial class SSHNativeVPNSettingsViewController : VPNSettingsViewController
	{
		public SSHNativeVPNSettingsViewController (IntPtr handle) : base (handle)
		{	
		}

 
        [Export("initWithCoder:")]
        public SSHNativeVPNSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public SSHNativeVPNSettingsViewController(IConnectionTypeDescriptor descriptor) :
        base(descriptor, nameof(SSHNativeVPNSettingsViewController), NSBundle.MainBundle)
        {


        }



		public new SSHNativeVPNSettingsView View => (SSHNativeVPNSettingsView)base.View;

		[Outlet]
		private NSTabView tvVPN { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (tvVPN != null)
			{
				tvVPN.Dispose();
				tvVPN = null;
			}
		}


		/// <summary>
		/// Index 1 is the advanced tab; after AwakeFromNib it holds the advanced editor's view.
		/// </summary>
		public override NSView AdvancedView
		{
			get
			{
				return tvVPN.Items[1].View;
			}

		}
		/// <summary>
		/// Index 0 is the settings tab; after AwakeFromNib it holds the tunnel editor's view.
		/// </summary>
		public override NSView SettingsView
		{
			get
			{
				return tvVPN.Items[0].View;
			}
		}

		[Export("vpnTerminalConfiguration")]
		public NSObject VpnTerminalConfiguration
        {
			get
			{
				// Chosen lazily on first read from the connection's UseUnifiedVPN flag; after
				// that, only the setter changes it.
				if (_vpnTerminalConfiguration == null)
				{
					if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
						_vpnTerminalConfiguration = ConnectionModel.Terminal;
					else
						_vpnTerminalConfiguration = ConnectionModel.TerminalMac;
				}

				return _vpnTerminalConfiguration;
			}
			set
			{
				// Notifies key-value observers so both bound child editors receive the new
				// configuration object.
				WillChangeValue("vpnTerminalConfiguration");
				_vpnTerminalConfiguration = value;
				DidChangeValue("vpnTerminalConfiguration");
			}
        }

		private NSObject _vpnTerminalConfiguration;

		/// <summary>
		/// Created in AddAdvancedTab and used when saving.
		/// </summary>
		AdvancedVPNSettingsViewController _advancedVPNSettingsViewController;
		SshTerminalTunnelConnectionSettingsViewController _vpnTerminalAccount;
		

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The embedded tunnel editor is bound to this controller's terminal configuration and
			// model, so both editors share one model.
			_vpnTerminalAccount =
				new SshTerminalTunnelConnectionSettingsViewController(new NativeSshTunnelConnectionTypeDescriptor());

            _vpnTerminalAccount.Bind(new NSString("vpnTerminalConfiguration"), this, "vpnTerminalConfiguration", ObjectHelper.NSDictionaryEmpty);
            _vpnTerminalAccount.Bind(new NSString("connectionModel"), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);

            _vpnTerminalAccount.IsVpn = true;
            // Sized to the placeholder view's frame before taking its place in the first tab.
            _vpnTerminalAccount.View.Frame = new CoreGraphics.CGRect(0, 0, tvVPN.Items[0].View.Frame.Width,
                                                                 tvVPN.Items[0].View.Frame.Height);
			tvVPN.Items[0].View = _vpnTerminalAccount.View;

            // For an SSH tunnel, the login state follows the connection's credential source. For
            // every other type it follows the VPN's own credential source.
            if (ConnectionModel.Connection.ConnectionType == ConnectionType.SSHTunnel)
			{
				// Both branches feed the same handler, which reads only the new value from the
				// change.
				ObservingHandler.StartObserving(ConnectionModel, nameof(ConnectionModel.CredentialSourceModeValue),
				                                NSKeyValueObservingOptions.New, OnCredentialSourceChanged);

                // As in the handler, an unset mode leaves the login off.
                _vpnTerminalAccount.VPNLoginEnabled = ConnectionModel.CredentialSourceModeValue?.Value ==
				                                        (long) CredentialSourceMode.CredentialSourceModeConnection;
			}
			else
			{
				ObservingHandler.StartObserving(ConnectionModel.VPN, nameof(ConnectionModel.VPN.CredentialSourceModeValue),
				                                NSKeyValueObservingOptions.New, OnCredentialSourceChanged);

                _vpnTerminalAccount.VPNLoginEnabled = ConnectionModel.VPN.CredentialSourceModeValue?.Value ==
				                                        (long) CredentialSourceMode.CredentialSourceModeConnection;
			}

			// Keeps the shared terminal configuration in step with the unified flag for both child
			// editors.
			ObservingHandler.StartObserving(ConnectionModel.VPN, nameof(ConnectionModel.VPN.UseUnifiedVPN),
			                                NSKeyValueObservingOptions.New, OnUseUnifiedVpnChanged);

			AddAdvancedTab();
		}

		public override bool OnBeforeOKClick()
		{
			// Base checks run first; the tunnel editor's own checks run only if they pass.
			if (!base.OnBeforeOKClick())
				return false;

			return _vpnTerminalAccount.OnBeforeOKClick();
		}

        /// <summary>
        /// The tunnel editor saves as SSHTunnel with an empty string argument. The advanced
        /// settings are saved afterwards into the same connection.
        /// </summary>
        public override void SaveConnectionFromControls(Connection connection)
        {
			bool result = _vpnTerminalAccount.SaveConnectionFromControls(connection, ConnectionType.SSHTunnel, string.Empty);
			
			_advancedVPNSettingsViewController.SaveConnectionFromControls(connection);
        }


		public override void SetToDefault()
		{
            // Only the tunnel editor is reset; the advanced editor keeps its values.
            _vpnTerminalAccount.SetToDefault();	
		}

		void AddAdvancedTab()
		{
			_advancedVPNSettingsViewController = new AdvancedVPNSettingsViewController(ConnectionTypeDescriptor);
            _advancedVPNSettingsViewController.Bind(new NSString("vpnTerminalConfiguration"), this, "vpnTerminalConfiguration", ObjectHelper.NSDictionaryEmpty);
            _advancedVPNSettingsViewController.Bind(new NSString("connectionModel"), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);

            // Replaces the second tab's placeholder, which AdvancedView then returns.
            tvVPN.Items[1].View = _advancedVPNSettingsViewController.View;
		}

		void OnCredentialSourceChanged(string keyPath, NSObject ofObject, NSDictionary change)
		{
			// A missing value, or any mode other than the connection's own, turns the VPN login
			// off.
			var newValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
            _vpnTerminalAccount.VPNLoginEnabled = (newValue != null && newValue.Value == (long)CredentialSourceMode.CredentialSourceModeConnection);
		}

		void OnUseUnifiedVpnChanged(string keyPath, NSObject ofObject, NSDictionary change)
		{
			// Reads the flag from the connection rather than from the change dictionary, then
			// assigns the configuration through the notifying setter.
			if(ConnectionModel.Connection.VPN.UseUnifiedVPN)
				VpnTerminalConfiguration = ConnectionModel.Terminal;
			else
			    VpnTerminalConfiguration = ConnectionModel.TerminalMac;
		}
	}
}
