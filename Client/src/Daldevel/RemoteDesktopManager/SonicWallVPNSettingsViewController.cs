/*
 * Edits the Sonic* fields of a connection's VPN settings in a two-tab view. Tab 0 holds the
 * settings, and tab 1 receives the view of an AdvancedVPNSettingsViewController created in
 * AwakeFromNib. AwakeFromNib binds the password view to this controller, chooses which model to
 * watch for credential-source changes, and derives LoginEnabled from that model.
 * SaveConnectionFromControls copies six Sonic fields from ConnectionModel.VPN onto the target
 * connection and then lets the advanced controller save its part. SetToDefault clears the same six
 * fields and nothing else.
 */
using System;
using A = Dragon.fb13f0b0d7b55b9d17e04002318d0547;
using Dragon;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Foundation;
using AppKit;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SonicWallVPNSettingsViewController")]
	[EditorForTypeDescriptor(typeof(SonicWallVPNTypeDescriptor))]
	public class SonicWallVPNSettingsViewController : VPNSettingsViewController
	{
		/// <summary>
		/// Created only in InitializeAdvancedVPN, so it stays null until AwakeFromNib has run;
		/// SaveConnectionFromControls dereferences it.
		/// </summary>
		AdvancedVPNSettingsViewController advVPNsettingsViewController;
		
		public SonicWallVPNSettingsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public SonicWallVPNSettingsViewController(NSCoder coder)
		    : base(coder)
		{
		}

		public SonicWallVPNSettingsViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, A.cdb4e4dafdd283303a7a2ae4ad7df810c(95996), NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// Index 1 is the tab whose view InitializeAdvancedVPN replaces with the advanced
		/// controller's view.
		/// </summary>
		public override NSView AdvancedView { get { return tvVPN.Items[1].View; } }
		
		/// <summary>
		/// Starts true and is recomputed from the credential source mode in AwakeFromNib and on
		/// each observed change.
		/// </summary>
		bool loginEnabled = true;
		[Export("loginEnabled")]
		public bool LoginEnabled
		{
			get { return loginEnabled; }
			set {
				WillChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(8198));
				loginEnabled = value;
				DidChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(8198));
			}
		}

		public override NSView SettingsView { get { return this.tvVPN.Items [0].View; } }
		
		public new SonicWallVPNSettingsView View { get { return (SonicWallVPNSettingsView)base.View; } }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
            this.pvPassword.ShowOptionButton = true;
            this.pvPassword.ShowToggleButton = true;

            pvPassword.TextField.Bind(new NSString(A.cdb4e4dafdd283303a7a2ae4ad7df810c(1416)), this, A.cdb4e4dafdd283303a7a2ae4ad7df810c(95935), ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString(A.cdb4e4dafdd283303a7a2ae4ad7df810c(886)), this, A.cdb4e4dafdd283303a7a2ae4ad7df810c(7901), NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

			// Binds to the key LoginEnabled announces, so this password binding follows
			// LoginEnabled and updates continuously.
			pvPassword.Bind(new NSString(A.cdb4e4dafdd283303a7a2ae4ad7df810c(4198)), this, A.cdb4e4dafdd283303a7a2ae4ad7df810c(8198), NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

			// When the connection itself is a VPN, its credential mode lives on ConnectionModel;
			// otherwise it lives on ConnectionModel.VPN. The observed object and the initial read
			// must therefore come from the same place.
			if (ConnectionModel.Connection.ConnectionType == ConnectionType.VPN)
			{
				ObservingHandler.StartObserving(ConnectionModel, A.cdb4e4dafdd283303a7a2ae4ad7df810c(7961), NSKeyValueObservingOptions.New, OnCredentialSourceModeValueChange);

				// Mode value 0 is the only one that enables login; any other value disables it.
				LoginEnabled = ConnectionModel.CredentialSourceModeValue.Value == 0;
			}
			else
			{
				ObservingHandler.StartObserving(ConnectionModel.VPN, A.cdb4e4dafdd283303a7a2ae4ad7df810c(7961), NSKeyValueObservingOptions.New, OnCredentialSourceModeValueChange);

				LoginEnabled = ConnectionModel.VPN.CredentialSourceModeValue.Value == 0;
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

			// Runs after the Sonic fields are copied, so the advanced settings are written to the
			// same connection object.
			advVPNsettingsViewController.SaveConnectionFromControls(connection);
		}

		public override void SetToDefault()
		{
			ConnectionModel.VPN.SonicProfile = string.Empty;
			ConnectionModel.VPN.SonicServer = string.Empty;
			ConnectionModel.VPN.SonicUserName = string.Empty;
			ConnectionModel.VPN.SonicPassword = string.Empty;
			ConnectionModel.VPN.SonicRealm = string.Empty;
			ConnectionModel.VPN.SonicDomain = string.Empty;
		}

		void InitializeAdvancedVPN()
		{
			advVPNsettingsViewController = new AdvancedVPNSettingsViewController(ConnectionTypeDescriptor);

			// Both bindings tie a key on the advanced controller to the same key on this
			// controller, so the two share these values.
			advVPNsettingsViewController.Bind(new NSString(A.cdb4e4dafdd283303a7a2ae4ad7df810c(7901)), this, A.cdb4e4dafdd283303a7a2ae4ad7df810c(7901), ObjectHelper.NSDictionaryEmpty);
			advVPNsettingsViewController.Bind(new NSString(A.cdb4e4dafdd283303a7a2ae4ad7df810c(1385)), this, A.cdb4e4dafdd283303a7a2ae4ad7df810c(1385), ObjectHelper.NSDictionaryEmpty);

			tvVPN.Item ((nint)1).View = advVPNsettingsViewController.View;
		}

		void OnCredentialSourceModeValueChange(string keypath, NSObject ofObject, NSDictionary change)
		{
			// A missing new value, or one that is not an EnumValueModel, yields null, and null ==
			// 0 is false, so login is disabled; a model whose Value is 0 enables it.
			LoginEnabled = (change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel)?.Value == 0;
		}

		[Outlet]
		RDMPasswordView pvPassword { get; set; }

		[Outlet]
		NSTabView tvVPN { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (tvVPN != null) {
				tvVPN.Dispose ();
				tvVPN = null;
			}

			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}
		}
	}
}
