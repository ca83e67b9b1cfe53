/*
 * Edits a connection's Apple VPN settings inside a two-tab NSTabView: the first tab holds the
 * basic fields, and the second tab's view is replaced by an AdvancedVPNSettingsViewController's
 * view. AwakeFromNib binds the password and secret fields to this controller and to the connection
 * model. It then registers observers so that loading, credential-workflow and Apple VPN method
 * changes all rerun EnableTabs. EnableTabs recomputes three KVO-exported flags that drive the
 * password field's enabled and hidden bindings. SaveConnectionFromControls copies the model's VPN
 * values onto a target connection, then lets the advanced controller save its part.
 */
using System;

using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("AppleVPNSettingsViewController")]
    [EditorForTypeDescriptor(typeof(AppleVPNTypeDescriptor))]
    public partial class AppleVPNSettingsViewController : VPNSettingsViewController
	{
		/// <summary>
		/// Casting the base view throws InvalidCastException if the nib's root view is not an
		/// AppleVPNSettingsView.
		/// </summary>
		public new AppleVPNSettingsView View
		{
			get
			{
				return (AppleVPNSettingsView)base.View; 
			}
		}

		/// <summary>
		/// Index 0 is the basic settings tab, so the tvVPN outlet must already be connected.
		/// </summary>
		public override NSView SettingsView
		{
			get
			{
				return tvVPN.Items[0].View;
			}
		}

		/// <summary>
		/// After InitAdvancedVPNSettings runs, this returns the advanced controller's view, because
		/// that method replaces tab 1's view.
		/// </summary>
		public override NSView AdvancedView
		{
			get
			{
				return tvVPN.Items[1].View;
			}
		}

		[Outlet]
		Client.Controls.RDMPasswordView pvPassword { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvSecret { get; set; }

		[Outlet]
		NSTabView tvVPN { get; set; }

		private AdvancedVPNSettingsViewController advancedSettings;


		#region Properties

		// ------------------------------ PROPERTIES ------------------------------ //



		bool _canSendKeystrokes = true;
		/// <summary>
		/// The setter wraps the assignment in WillChangeValue/DidChangeValue so bindings on this
		/// key are notified; the key string must match the Export name.
		/// </summary>
		[Export("canSendKeystrokes")]
		public bool CanSendKeystrokes
		{
			get { return _canSendKeystrokes; }
			set { WillChangeValue("canSendKeystrokes");  _canSendKeystrokes = value; DidChangeValue("canSendKeystrokes"); }
		}

		bool _loginEnabled = true;
		[Export("loginEnabled")]
		public bool LoginEnabled
		{
			get { return _loginEnabled; }
			set { WillChangeValue("loginEnabled"); _loginEnabled = value; DidChangeValue("loginEnabled"); }
		}

		bool _useAppleScriptMethod = true;
		[Export("useAppleScriptMethod")]
		public bool UseAppleScriptMethod
		{
			get { return _useAppleScriptMethod; }
			set { WillChangeValue("useAppleScriptMethod"); _useAppleScriptMethod = value; DidChangeValue("useAppleScriptMethod"); }
		}

		// ------------------------------ PROPERTIES ------------------------------ //

		#endregion Properties

		public AppleVPNSettingsViewController (IntPtr handle) : base (handle)
		{
		}
        
		[Export ("initWithCoder:")]
		public AppleVPNSettingsViewController (NSCoder coder) : base (coder)
		{
		}

		public AppleVPNSettingsViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, "settings_connection_applevpn", NSBundle.MainBundle)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;

			pvPassword.TextField.Bind(new NSString("value"), this, "password", null);
			pvPassword.Bind(new NSString("enabled"), this, "loginEnabled", null);
			pvPassword.Bind(new NSString("enabled2"), this, "IsEnabled", null);
			// The field is hidden while CanSendKeystrokes is true, so it only shows when
			// EnableTabs sets that flag to false.
			pvPassword.Bind(new NSString("hidden"), this, "canSendKeystrokes", null);
			pvPassword.Bind(new NSString("editable"), ConnectionModel, "editable", null);


			pvSecret.ShowOptionButton = true;
			pvSecret.ShowToggleButton = true;
			pvSecret.TextField.Bind(new NSString("value"), this, "secret", null);
			pvSecret.Bind(new NSString("enabled"), this, "IsEnabled", null);

			// For a standalone VPN connection the loading flag is on the model itself; for other
			// connections it is on the VPN sub-model.
			if (ConnectionModel.Connection.ConnectionType == ConnectionType.VPN)
			{
				ObservingHandler.StartObserving(ConnectionModel, "IsLoading", NSKeyValueObservingOptions.New, (sender, o, dict) =>
				{
					EnableTabs();
				});
			}
			else
			{
				ObservingHandler.StartObserving(ConnectionModel.VPN, "IsLoading", NSKeyValueObservingOptions.New, (sender, o, dict) =>
				{
					EnableTabs();
				});
			}
            
			// Both the VPN and VPNMac sub-models are watched, so a change on either one recomputes
			// the flags.
			ObservingHandler.StartObserving(ConnectionModel.VPN, "IsAdvancedCredentialsWorkflow", NSKeyValueObservingOptions.New, (sender, o, dict) =>
			{
				EnableTabs();
			});
			ObservingHandler.StartObserving(ConnectionModel.VPNMac, "IsAdvancedCredentialsWorkflow", NSKeyValueObservingOptions.New, (sender, o, dict) =>
			{
				EnableTabs();
			});
			ObservingHandler.StartObserving(ConnectionModel.VPN, "AppleVPNMethod", NSKeyValueObservingOptions.New, (sender, o, dict) =>
			{
				EnableTabs();
			});
			ObservingHandler.StartObserving(ConnectionModel.VPNMac, "AppleVPNMethod", NSKeyValueObservingOptions.New, (sender, o, dict) =>
			{
				EnableTabs();
			});
            
			// Sets the flags once up front, because the observers only fire on later changes.
			EnableTabs();
			InitAdvancedVPNSettings();
		}


		/// <summary>
		/// The advanced controller shares this descriptor, and its IsEnabled/IsDisabled follow this
		/// controller's values through bindings.
		/// </summary>
		void InitAdvancedVPNSettings()
		{
			advancedSettings = new AdvancedVPNSettingsViewController(ConnectionTypeDescriptor);
            
			advancedSettings.Bind(new NSString("IsEnabled"), this, "IsEnabled", ObjectHelper.NSDictionaryEmpty);
			advancedSettings.Bind(new NSString("IsDisabled"), this, "IsDisabled", ObjectHelper.NSDictionaryEmpty);

			tvVPN.Item(1).View = advancedSettings.View;
		}

	    /// <summary>
	    /// Example: a CredentialSourceModeValue of 0 gives LoginEnabled true, and any other value
	    /// disables login. With the AppleScript method and keystroke sending off, CanSendKeystrokes
	    /// becomes false and the password field shows. With any other method, CanSendKeystrokes is
	    /// true and the field is hidden.
	    /// </summary>
	    void EnableTabs()
	    {
            if(ConnectionModel.Connection.ConnectionType == ConnectionType.VPN)
            {
            	LoginEnabled = ConnectionModel.CredentialSourceModeValue.Value == 0;    
            }
            else
            {
                LoginEnabled = ConnectionModel.VPN.CredentialSourceModeValue.Value == 0;    
            }
            

            UseAppleScriptMethod = ConnectionModel.Connection.VPN.AppleVPNMethod == AppleVPNMethod.AppleScript;

            CanSendKeystrokes = ConnectionModel.VPN.SendCredentialsThroughKeystrokes || UseAppleScriptMethod == false;
		}

		/// <summary>
		/// Asks the VPNMac model to reload the list of Apple VPNs available on this machine.
		/// </summary>
		[Action ("butRefreshVPNClick:")]
		void butRefreshVPNClick(NSObject sender)
		{
			ConnectionModel.VPNMac.RefreshAvailableAppleVPNs();
		}
        
		/// <summary>
		/// Copies nine VPN fields from the model's connection to the target, then delegates to the
		/// advanced controller last.
		/// </summary>
		public override void SaveConnectionFromControls(Connection connection)
		{
			// Save VPN parameters on connection
			connection.VPN.AppleVPNMethod = ConnectionModel.Connection.VPN.AppleVPNMethod;
			connection.VPN.AppleVPNName = ConnectionModel.Connection.VPN.AppleVPNName;
			connection.VPN.UserName = ConnectionModel.Connection.VPN.UserName;
			connection.VPN.Password = ConnectionModel.Connection.VPN.Password;
			connection.VPN.Secret = ConnectionModel.Connection.VPN.Secret;
			connection.VPN.ShowConsoleError = ConnectionModel.Connection.VPN.ShowConsoleError;
			connection.VPN.IgnoreErrorCode = ConnectionModel.Connection.VPN.IgnoreErrorCode;
			connection.VPN.AutofillDelay = ConnectionModel.Connection.VPN.AutofillDelay;
			connection.VPN.SendCredentialsThroughKeystrokes = ConnectionModel.Connection.VPN.SendCredentialsThroughKeystrokes;


			// Save VPN parameters from subviewcontrollers
			advancedSettings.SaveConnectionFromControls(connection);
		}

		/// <summary>
		/// Disposes each native outlet and nulls it; the null checks make repeated calls harmless.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (pvSecret != null)
			{
				pvSecret.Dispose();
				pvSecret = null;
			}

			if (tvVPN != null)
			{
				tvVPN.Dispose();
				tvVPN = null;
			}
		}
        
	}


}
