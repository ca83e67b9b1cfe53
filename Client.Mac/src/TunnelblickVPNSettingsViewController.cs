/*
 * Edits Tunnelblick VPN settings. In the nib's tab view, tab 0 holds the settings and tab 1 is
 * filled in AwakeFromNib with an advanced VPN settings controller's view. The password and
 * passphrase controls bind to ConnectionModel.VPN through this controller. The password is enabled
 * only while the credential source mode is session-specific, and an observer keeps this current.
 * Each time the combo box opens, the configuration list is fetched fresh from Tunnelblick by
 * AppleScript. On OK, credentials are cleared when autofill is off. Saving copies the fields to
 * the target connection and then lets the advanced controller save its own part.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Client.Controls;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TunnelblickVPNSettingsViewController")]
	[EditorForTypeDescriptor(typeof(TunnelblickVPNTypeDescriptor))]
	public class TunnelblickVPNSettingsViewController : VPNSettingsViewController, INSComboBoxDelegate
	{
		/// <summary>
		/// Created in LoadAdvancedView; SaveConnectionFromControls dereferences it, so AwakeFromNib
		/// must have run before a save.
		/// </summary>
		private AdvancedVPNSettingsViewController advancedSettingsViewController;

		#region outlets

		[Outlet]
		NSComboBox cbConfigurations { get; set; }

		[Outlet]
		RDMPasswordView pvPassword { get; set; }

		[Outlet]
		NSTabView tvVPN { get; set; }

		[Outlet]
		RDMPasswordView pvPassphrase { get; set; }

        /// <summary>
        /// Tab 1, whose view LoadAdvancedView replaces with the advanced controller's view.
        /// </summary>
        public override NSView AdvancedView
        {
            get { return this.tvVPN.Items[1].View; }
        }
        public override NSView SettingsView
        {
            get { return this.tvVPN.Items[0].View; }
        }

		/// <summary>
		/// Hides the base View with a typed cast to this controller's view class.
		/// </summary>
		public new TunnelblickVPNSettingsView View
		{
			get
			{
				return (TunnelblickVPNSettingsView)base.View;
			}
		}

		void ReleaseDesignerOutlets()
		{
			if (cbConfigurations != null)
			{
				cbConfigurations.Dispose();
				cbConfigurations = null;
			}

			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (tvVPN != null)
			{
				tvVPN.Dispose();
				tvVPN = null;
			}

			if (pvPassphrase != null)
			{
				pvPassphrase.Dispose();
				pvPassphrase = null;
			}
		}
		#endregion

		#region valuesProperties

		/// <summary>
		/// The setter wraps the assignment in WillChangeValue/DidChangeValue so key-value observers
		/// of "availableTunnelblickConfigurations" see each new list.
		/// </summary>
		private string[] availableTunnelblickConfigurations;
		[Export("availableTunnelblickConfigurations")]
		private string[] AvailableTunnelblickConfigurations
		{
			get { return this.availableTunnelblickConfigurations; }
			set
			{
				this.WillChangeValue("availableTunnelblickConfigurations");
				this.availableTunnelblickConfigurations = value;
				this.DidChangeValue("availableTunnelblickConfigurations");
			}
		}

		/// <summary>
		/// Starts true until UpdateLoginEnabled sets it; the password control's Enabled binding
		/// follows it.
		/// </summary>
		private bool loginEnabled = true;
		[Export("loginEnabled")]
		private bool LoginEnabled
		{
			get { return this.loginEnabled; }
			set
			{
				this.WillChangeValue("loginEnabled");
				this.loginEnabled = value;
				this.DidChangeValue("loginEnabled");
			}
		}
		#endregion valuesProperties

		#region Constructors / Destructors

		public TunnelblickVPNSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public TunnelblickVPNSettingsViewController(NSCoder coder) : base(coder)
		{
		}

        public TunnelblickVPNSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "TunnelblickVPNSettingsView", NSBundle.MainBundle)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            // Setting the delegate is what makes comboBoxWillPopUp reach WillPopUp.
            this.cbConfigurations.Delegate = this;

			this.pvPassword.ShowOptionButton = true;
			this.pvPassword.ShowToggleButton = true;
			// Bound through a key path on this controller, so the control follows whichever
			// ConnectionModel is current.
			this.pvPassword.TextField.Bind("Value", this, "ConnectionModel.VPN.Password", null);
			this.pvPassword.Bind("UseSecured", this, "ConnectionModel.VPN.Password", null);
			this.pvPassword.Bind("HidePassword", this, "ConnectionModel.VPN.HidePassword", null);
			this.pvPassword.Bind("Enabled", this, "loginEnabled", null);
			this.pvPassword.Bind("Visibility", this.ConnectionModel, "Visibility", null);

			this.pvPassphrase.ShowOptionButton = true;
			this.pvPassphrase.ShowToggleButton = true;
            this.pvPassphrase.TextField.Bind("Value", this, "ConnectionModel.VPN.Passphrase", null);
			this.pvPassphrase.Bind("UseSecured", this, "ConnectionModel.VPN.Passphrase", null);
			this.pvPassphrase.Bind("HidePassword", this, "ConnectionModel.VPN.HidePassword", null);
			this.pvPassphrase.Bind("Visibility", this.ConnectionModel, "Visibility", null);

			// For a connection that is itself a VPN, the mode lives on the model; otherwise it
			// lives on its VPN part. UpdateLoginEnabled makes the same choice, so keep the two in
			// step.
			if (this.ConnectionModel.Connection.ConnectionType == ConnectionType.VPN)
			{
				this.ObservingHandler.StartObserving(this.ConnectionModel, "CredentialSourceMode", NSKeyValueObservingOptions.New, this.ObserveChangeOptionChanged);
			}
			else
			{
                this.ObservingHandler.StartObserving(this.ConnectionModel.VPN, "CredentialSourceMode", NSKeyValueObservingOptions.New, this.ObserveChangeOptionChanged);
			}

			// The observer asks only for New values and fires on change, so the initial enabled
			// state is set here.
			UpdateLoginEnabled();

			this.LoadAdvancedView();
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// Both the VPN and VPNMac settings are cleared by their own autofill flags, so
			// credentials are kept only where autofill is on.
			if ((!this.ConnectionModel.VPN.AutofillCredentials))
			{
				this.ConnectionModel.VPN.UserName = string.Empty;
				this.ConnectionModel.VPN.Password = string.Empty;
			}

            if ((!this.ConnectionModel.VPN.AutofillPassphrase))
            {
                this.ConnectionModel.VPN.Passphrase = string.Empty;
            }

            if ((!this.ConnectionModel.VPNMac.AutofillCredentials))
            {
                this.ConnectionModel.VPNMac.UserName = string.Empty;
                this.ConnectionModel.VPNMac.Password = string.Empty;
            }

            if ((!this.ConnectionModel.VPNMac.AutofillPassphrase))
            {
                this.ConnectionModel.VPNMac.Passphrase = string.Empty;
            }


			return true;
		}

		/// <summary>
		/// Copies from ConnectionModel.Connection.VPN only; VPNMac values are not copied here.
		/// </summary>
		public override void SaveConnectionFromControls(Daldevel.RemoteDesktopManager.Business.Connection connection)
		{
            connection.VPN.TunnelblickConfiguration = this.ConnectionModel.Connection.VPN.TunnelblickConfiguration;
            connection.VPN.AutofillCredentials = this.ConnectionModel.Connection.VPN.AutofillCredentials;
            connection.VPN.UserName = this.ConnectionModel.Connection.VPN.UserName;
            connection.VPN.Password = this.ConnectionModel.Connection.VPN.Password;

            connection.VPN.AutofillPassphrase = this.ConnectionModel.Connection.VPN.AutofillPassphrase;
            connection.VPN.Passphrase = this.ConnectionModel.Connection.VPN.Passphrase;

            this.advancedSettingsViewController.SaveConnectionFromControls(connection);
		}

        /// <summary>
        /// Resets only the VPN settings; VPNMac is left as it is.
        /// </summary>
        public override void SetToDefault()
        {
            this.ConnectionModel.VPN.TunnelblickConfiguration = string.Empty;
            this.ConnectionModel.VPN.AutofillCredentials = false;
            this.ConnectionModel.VPN.UserName = string.Empty;
            this.ConnectionModel.VPN.Password = string.Empty;
            this.ConnectionModel.VPN.AutofillPassphrase = false;
            this.ConnectionModel.VPN.Passphrase = String.Empty;
        }
		#endregion Constructors / Destructors

		#region Methods

		[Export("comboBoxWillPopUp:")]
		public void WillPopUp(Foundation.NSNotification notification)
		{
			// The out parameter replaces this dictionary; a non-null result means the script
			// failed.
			var returnError = new NSDictionary();
			var eventResult = new NSAppleScript("tell application \"Tunnelblick\" to  get configurations").ExecuteAndReturnError(out returnError);

			if (returnError != null)
			{
				var error = new AppleScriptError(returnError);
                LogManager.LogSilentError(Properties.Resources.TunnelblickVPNSettingsViewController_Error + error.Message, true);
				// On failure the list is emptied and the error is logged silently instead of being
				// shown.
				this.AvailableTunnelblickConfigurations = new string[0];
				return;
			}

			List<string> v = new List<string>();
			if (eventResult.NumberOfItems > 0)
			{
				// Apple event descriptor lists are 1-based: with three configurations, items 1, 2
				// and 3 are read.
				for (int j = 1; j <= eventResult.NumberOfItems; j++)
				{
					NSAppleEventDescriptor id = eventResult.DescriptorAtIndex(j);
					v.Add(id.StringValue);

				}
			}

			this.AvailableTunnelblickConfigurations = v.ToArray();

			return;
		}

		private void LoadAdvancedView()
		{
			// The advanced controller shares this type descriptor and is bound to this
			// controller's ConnectionModel and VPNConnectionType, so it follows their changes.
			this.advancedSettingsViewController = new AdvancedVPNSettingsViewController(base.ConnectionTypeDescriptor);
			this.advancedSettingsViewController.Bind(new NSString("ConnectionModel"), this, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);
			this.advancedSettingsViewController.Bind(new NSString("VPNConnectionType"), this, "VPNConnectionType", ObjectHelper.NSDictionaryEmpty);

			this.tvVPN.Item(1).View = this.advancedSettingsViewController.View;
		}

		private void ObserveChangeOptionChanged(string keyPath, NSObject ofObject, NSDictionary change)
		{
			this.UpdateLoginEnabled();
		}

		private void UpdateLoginEnabled()
		{
			if (this.ConnectionModel.Connection.ConnectionType == ConnectionType.VPN)
			{
				// True only when the mode equals SessionSpecific; any other mode disables the
				// password control through the loginEnabled binding.
				this.LoginEnabled = this.ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.SessionSpecific;
			}
			else
			{
				this.LoginEnabled = this.ConnectionModel.VPN.CredentialSourceModeValue.Value == (int)CredentialSourceMode.SessionSpecific;
			}
		}

		#endregion
	}
}
