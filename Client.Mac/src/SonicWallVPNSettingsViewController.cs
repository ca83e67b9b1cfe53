/*
 * Edits the SonicWall VPN fields of a connection across two tabs. The first tab holds the
 * SonicWall settings, and the second is filled in AwakeFromNib with the view of an
 * AdvancedVPNSettingsViewController bound to this controller's ConnectionModel and PasswordList.
 * LoginEnabled follows whether the credential source mode is Prompt, observed on whichever object
 * holds that mode for the connection type, and it shows or hides the password view's list.
 * SaveConnectionFromControls copies six SonicWall fields and then hands off to the advanced
 * controller, so AwakeFromNib must have created that controller first.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.PresentationModels;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(SonicWallVPNTypeDescriptor))]
	[Register("SonicWallVPNSettingsViewController")]
	public class SonicWallVPNSettingsViewController : VPNSettingsViewController
	{
		public SonicWallVPNSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
        public SonicWallVPNSettingsViewController(NSCoder coder) : base(coder)
        {
        }

		public SonicWallVPNSettingsViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, nameof(SonicWallVPNSettingsViewController), NSBundle.MainBundle)
		{
		}  

		/// <summary>
		/// The advanced settings live in the second tab, the same item InitializeAdvancedVPN
		/// replaces.
		/// </summary>
		public override NSView AdvancedView => tvVPN.Items[1].View;

		[Outlet]
		private RDMPasswordView pvPassword { get; set; }

		[Export("loginEnabled")]
		public bool LoginEnabled
		{
			get => isLoginEnabled;
			set
			{
				WillChangeValue(nameof(LoginEnabled));
				isLoginEnabled = value;
				DidChangeValue(nameof(LoginEnabled));
			}
		}

		[Outlet] 
		private NSTabView tvVPN { get; set; }


		/// <summary>
		/// The first tab's view holds the SonicWall fields.
		/// </summary>
		public override NSView SettingsView => tvVPN.Items[0].View;

		public new SonicWallVPNSettingsView View => (SonicWallVPNSettingsView)base.View;

		/// <summary>
		/// Starts true, so the password list shows until AwakeFromNib reads the actual mode.
		/// </summary>
		private bool isLoginEnabled = true;

		private AdvancedVPNSettingsViewController advancedVPNSettingsViewController;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;

			// Both nameof arguments give just "SonicPassword", so the text field binds to that key
			// on this controller itself.
			pvPassword.TextField.Bind(nameof(ConnectionModel.VPN.SonicPassword), this, nameof(ConnectionModel.VPN.SonicPassword), ObjectHelper.NSDictionaryEmpty);
			// Continuous updating pushes each change through the binding without waiting for
			// editing to end.
			pvPassword.Bind(nameof(Client.Controls.RDMPasswordView.CredentialProfile), this, nameof(Client.Controls.RDMPasswordView.CredentialProfile), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			pvPassword.Bind(nameof(Client.Controls.RDMPasswordView.ShowPasswordList), this, nameof(LoginEnabled), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			// A VPN entry (a SonicWall entry here) keeps its credential source mode on the connection
			// model itself; any other connection type keeps it under its VPN settings, so the
			// observed object depends on the type.
			if (ConnectionModel.Connection.ConnectionType == ConnectionType.VPN)
			{
				ObservingHandler.StartObserving(ConnectionModel, nameof(ConnectionModel.CredentialSourceMode), NSKeyValueObservingOptions.New, CredentialSourceModeObserver);
				LoginEnabled = ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.Prompt;
			}
			else
			{
				ObservingHandler.StartObserving(ConnectionModel.VPN, nameof(ConnectionModel.VPN.CredentialSourceMode), NSKeyValueObservingOptions.New, CredentialSourceModeObserver);
				LoginEnabled = ConnectionModel.VPN.CredentialSourceModeValue.Value == (int)CredentialSourceMode.Prompt;
			}

			InitializeAdvancedVPN();
		}

		public override void SaveConnectionFromControls(Connection connection)
		{
			connection.VPN.SonicProfile = ConnectionModel.VPN.SonicProfile;
			connection.VPN.SonicServer = ConnectionModel.VPN.SonicServer;
			connection.VPN.SonicUserName = ConnectionModel.VPN.SonicUserName;
			connection.VPN.SonicPassword = ConnectionModel.VPN.SonicPassword;
			connection.VPN.SonicRealm = ConnectionModel.VPN.SonicRealm;
			connection.VPN.SonicDomain = ConnectionModel.VPN.SonicDomain;
			// The advanced controller writes its own fields onto the same connection.
			advancedVPNSettingsViewController.SaveConnectionFromControls(connection);
		}
        
        public override void SetToDefault()
        {
			// Resets the six SonicWall fields to empty strings; the advanced settings are left as
			// they are.
			ConnectionModel.VPN.SonicProfile = string.Empty;
			ConnectionModel.VPN.SonicServer = string.Empty;
			ConnectionModel.VPN.SonicUserName = string.Empty;
			ConnectionModel.VPN.SonicPassword = string.Empty;
			ConnectionModel.VPN.SonicRealm = string.Empty;
			ConnectionModel.VPN.SonicDomain = string.Empty;
        }

		private void InitializeAdvancedVPN()
		{
			// The advanced controller gets the same type descriptor as this one.
			advancedVPNSettingsViewController = new AdvancedVPNSettingsViewController(
				ConnectionTypeDescriptor
			);

			advancedVPNSettingsViewController.Bind(nameof(ConnectionModel), this, nameof(ConnectionModel), ObjectHelper.NSDictionaryEmpty);
			advancedVPNSettingsViewController.Bind(nameof(PasswordList), this, nameof(PasswordList), ObjectHelper.NSDictionaryEmpty);

			// Replaces the second tab's view, which AdvancedView then returns.
			tvVPN.Item(1).View = advancedVPNSettingsViewController.View;
		}

		private void CredentialSourceModeObserver(string keyPath, NSObject ofObj, NSDictionary change)
		{
			// The change dictionary is not used; the mode is read again from the model chosen the
			// same way as in AwakeFromNib.
			var credentialSourceModeModel = ConnectionModel.Connection.ConnectionType == ConnectionType.VPN
				? ConnectionModel.CredentialSourceModeValue
				: ConnectionModel.VPN.CredentialSourceModeValue;
			// A missing mode value disables login, the same as any mode other than
			// Prompt.
			LoginEnabled = credentialSourceModeModel != null && credentialSourceModeModel.Value == (int)CredentialSourceMode.Prompt;
		}

		/// <summary>
		/// Disposes and nulls each outlet, and a repeated call does nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (tvVPN != null)
			{
				tvVPN.Dispose();
				tvVPN = null;
			}

			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}
		}
	}
}
