/*
 * Edits the Tunnelblick VPN settings of a connection model through a two-tab view, exposing tab 0
 * as SettingsView and tab 1 as AdvancedView. When the nib loads, the password and passphrase views
 * are bound to ConnectionModel.VPN and to local exported keys. An observer on CredentialSourceMode
 * keeps loginEnabled current, and tab 1 is filled with an AdvancedVPNSettingsViewController's
 * view. Each time the combo box pops up, an AppleScript rebuilds the list of configuration names.
 * On OK, credentials whose autofill flag is off are blanked, and saving copies the VPN fields
 * before handing the connection to the advanced controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TunnelblickVPNSettingsViewController")]
	[EditorForTypeDescriptor(typeof(TunnelblickVPNTypeDescriptor))]
	public partial class TunnelblickVPNSettingsViewController : VPNSettingsViewController, INSComboBoxDelegate
	{

		#region Constructors

		public TunnelblickVPNSettingsViewController (nint handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public TunnelblickVPNSettingsViewController (NSCoder coder) : base (coder)
		{
		}

		public TunnelblickVPNSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "TunnelblickVPNSettingsView", NSBundle.MainBundle)
		{
		}

		#endregion
		#region Properties

		/// <summary>
		/// Created only in InitializeAdvancedView, called from AwakeFromNib;
		/// SaveConnectionFromControls dereferences it, so saving before the nib has loaded would
		/// throw.
		/// </summary>
		AdvancedVPNSettingsViewController advancedController;

		public override NSView AdvancedView
		{
			get
			{
				// Tab 1's view is replaced by the advanced controller's view in
				// InitializeAdvancedView, so this returns that view once the nib has loaded.
				return this.tvVPN.Items[1].View;
			}
		}
		public override NSView SettingsView
		{
			get
			{
				return this.tvVPN.Items[0].View;
			}
		}

		public new TunnelblickVPNSettingsView View
		{
			get
			{
				return (TunnelblickVPNSettingsView)base.View;
			}
		}

		[Export("availableTunnelblickConfigurations")]
		string[] AvailableTunnelblickConfigurations
		{
			get
			{
				return this.availableTunnelblickConfigurations;
			}
			set
			{
				// The WillChangeValue/DidChangeValue pair makes key-value observers of this
				// exported key see the new array; assigning the field alone would leave bound
				// controls stale.
				this.WillChangeValue("availableTunnelblickConfigurations");
				this.availableTunnelblickConfigurations = value;
				this.DidChangeValue("availableTunnelblickConfigurations");
			}
		}

		string[] availableTunnelblickConfigurations;

		[Export("loginEnabled")]
		bool LoginEnabled
		{
			get
			{
				return this.loginEnabled;
			}
			set
			{
				this.WillChangeValue("loginEnabled");
				this.loginEnabled = value;
				this.DidChangeValue("loginEnabled");
			}
		}

		/// <summary>
		/// Starts true, so the password toggle button is enabled until UpdateLoginEnabled computes
		/// the real value.
		/// </summary>
		bool loginEnabled = true;

		#endregion
		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			cbConfigurations.Delegate = this;

			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;

			pvPassword.TextField.Bind(new NSString("value"), this, "ConnectionModel.VPN.Password", null);
			pvPassword.Bind(new NSString("hidden"), this, "autofillCredentialsHidden", null);
			pvPassword.Bind(new NSString("optionButtonEnabled"), this, "ConnectionModel.VPN.AutofillCredentials", null);
			pvPassword.Bind(new NSString("toggleButtonEnabled"), this, "loginEnabled", null);
			// updateOnCancel is bound to the model itself rather than through this controller's
			// ConnectionModel key path.
			pvPassword.Bind(new NSString("updateOnCancel"), this.ConnectionModel, "updateOnCancel", null);

			pvPassphrase.ShowOptionButton = true;
			pvPassphrase.ShowToggleButton = true;

			pvPassphrase.TextField.Bind(new NSString("value"), this, "ConnectionModel.VPN.Passphrase", null);
			pvPassphrase.Bind(new NSString("hidden"), this, "autofillCredentialsHidden", null);
			pvPassphrase.Bind(new NSString("optionButtonEnabled"), this, "ConnectionModel.VPN.AutofillPassphrase", null);
			pvPassphrase.Bind(new NSString("updateOnCancel"), this.ConnectionModel, "updateOnCancel", null);

			// VPNMac connections keep the credential source mode on the model itself and other
			// types keep it on the VPN sub-object; UpdateLoginEnabled reads from the same place,
			// so the two branches must stay in step.
			if (this.ConnectionModel.Connection.ConnectionType == ConnectionType.VPNMac)
			{
				this.ObservingHandler.StartObserving(this.ConnectionModel, "CredentialSourceMode", NSKeyValueObservingOptions.New, this.OnObservedChange);
			}
			else
			{
				this.ObservingHandler.StartObserving(this.ConnectionModel.VPN, "CredentialSourceMode", NSKeyValueObservingOptions.New, this.OnObservedChange);
			}

			// Sets loginEnabled from the current mode; the observer registered above then updates
			// it on later changes.
			this.UpdateLoginEnabled();

			this.InitializeAdvancedView();
		}

		/// <summary>
		/// Clears both the VPN and the VPNMac credentials whatever the connection type. For
		/// example, with AutofillPassphrase false and a stored passphrase, Passphrase becomes empty
		/// before the connection is saved.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (!this.ConnectionModel.VPN.AutofillCredentials)
			{
				this.ConnectionModel.VPN.UserName = string.Empty;
				this.ConnectionModel.VPN.Password = string.Empty;
			}

			if (!this.ConnectionModel.VPN.AutofillPassphrase)
			{
				this.ConnectionModel.VPN.Passphrase = string.Empty;
			}

			if (!this.ConnectionModel.VPNMac.AutofillCredentials)
			{
				this.ConnectionModel.VPNMac.UserName = string.Empty;
				this.ConnectionModel.VPNMac.Password = string.Empty;
			}

			if (!this.ConnectionModel.VPNMac.AutofillPassphrase)
			{
				this.ConnectionModel.VPNMac.Passphrase = string.Empty;
			}

			return true;
		}
		/// <summary>
		/// Reads from ConnectionModel.Connection.VPN, not the ConnectionModel.VPN path the fields
		/// are bound to, and copies the values into the target connection.
		/// </summary>
		public override void SaveConnectionFromControls(Connection connection)
		{
			connection.VPN.TunnelblickConfiguration = this.ConnectionModel.Connection.VPN.TunnelblickConfiguration;
			connection.VPN.AutofillCredentials = this.ConnectionModel.Connection.VPN.AutofillCredentials;
			connection.VPN.UserName = this.ConnectionModel.Connection.VPN.UserName;
			connection.VPN.Password = this.ConnectionModel.Connection.VPN.Password;
			connection.VPN.AutofillPassphrase = this.ConnectionModel.Connection.VPN.AutofillPassphrase;
			connection.VPN.Passphrase = this.ConnectionModel.Connection.VPN.Passphrase;
			this.advancedController.SaveConnectionFromControls(connection);
		}
		/// <summary>
		/// Resets only the VPN fields shown on tab 0; VPNMac and the advanced settings keep their
		/// values.
		/// </summary>
		public override void SetToDefault()
		{
			this.ConnectionModel.VPN.TunnelblickConfiguration = string.Empty;
			this.ConnectionModel.VPN.AutofillCredentials = false;
			this.ConnectionModel.VPN.UserName = string.Empty;
			this.ConnectionModel.VPN.Password = string.Empty;
			this.ConnectionModel.VPN.AutofillPassphrase = false;
			this.ConnectionModel.VPN.Passphrase = string.Empty;
		}

		void InitializeAdvancedView()
		{
			this.advancedController = new AdvancedVPNSettingsViewController(this.ConnectionTypeDescriptor);
			// Binding instead of assigning keeps the advanced controller on the same model and
			// hidden state if this controller's values change later.
			this.advancedController.Bind(new NSString("autofillCredentialsHidden"), this, "autofillCredentialsHidden", ObjectHelper.NSDictionaryEmpty);
			this.advancedController.Bind(new NSString("ConnectionModel"), this, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);
			this.tvVPN.Item(1).View = this.advancedController.View;
		}

		void OnObservedChange(string keyPath, NSObject ofObject, NSDictionary change)
		{
			this.UpdateLoginEnabled();
		}

		void UpdateLoginEnabled()
		{
			if (this.ConnectionModel.Connection.ConnectionType == ConnectionType.VPNMac)
			{
				// Mode value 0 enables login; any other value, for example 1, sets loginEnabled
				// false, which disables the password toggle button through its binding.
				this.LoginEnabled = this.ConnectionModel.CredentialSourceModeValue.Value == 0;
			}
			else
			{
				this.LoginEnabled = this.ConnectionModel.VPN.CredentialSourceModeValue.Value == 0;
			}
		}

		#endregion
		#region Actions

		[Export("comboBoxWillPopUp:")]
		public void WillPopUp(NSNotification notification)
		{
			NSDictionary error;
			// Lists the names of the folders inside the Tunnelblick configurations folder of the
			// applications folder.
			var script = new NSAppleScript("tell application \"System Events\" to get the name of every folder of (path to application folder as text)& \"Tunnelblick:Configurations\"");

			var output = script.ExecuteAndReturnError(out error);
			// On failure the error is logged silently and the list is emptied, so the combo box
			// never shows entries from an earlier pop-up.
			if (error != null)
			{
				var appError = new AppleScriptError(error);
				LogManager.LogSilentError(Business.Resources.Localization.Language.ErrorFailedAppleScript + appError.Message, true);
				this.AvailableTunnelblickConfigurations = new string[0];
				return;
			}

			var configurations = new List<string>();
			// Apple event descriptor lists are 1-based, so the loop runs from 1 to NumberOfItems
			// inclusive; a result with no items yields an empty array.
			for (int i = 1; i <= output.NumberOfItems; i++)
			{
				var item = output.DescriptorAtIndex(i);
				configurations.Add(item.StringValue);
			}

			this.AvailableTunnelblickConfigurations = configurations.ToArray();
		}

		#endregion
	}
}
