/*
 * Edits the AWS console settings of a connection entry by tying a password field, a private key
 * view and a credential selector to the connection model. AwakeFromNib binds and loads the
 * controls, then observes the quick connect credential usage so both credential controls follow
 * it. When OK is clicked, the credential mode info and private key are read back from the controls
 * only in Direct usage. In any other usage, empty values are written over whatever was stored
 * before.
 */
using System;
using System.Collections.Generic;

using Foundation;
using AppKit;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

using Daldevel.Mac.UI;
using Daldevel.UI;

using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AwsConnectionSettingsViewController")]
	[EditorForTypeDescriptor (typeof (AwsConsoleConnectionTypeDescriptor))]
	public class AwsConnectionSettingsViewController : BaseSettingsViewController
	{
		public AwsConnectionSettingsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AwsConnectionSettingsViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Loads the "AwsConnectionSettingsView" nib from the main bundle for the given descriptor.
		/// </summary>
		public AwsConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base (descriptor, "AwsConnectionSettingsView", NSBundle.MainBundle)
		{	
		}

		public new AwsConnectionSettingsView View => (AwsConnectionSettingsView)base.View;

		public override void AwakeFromNib()
		{
			pvSecretAccessKeyId.ShowToggleButton = true;
			pvSecretAccessKeyId.ShowOptionButton = true;
			// Cocoa binding keeps the field's value and the model's "secretAccessKey" key in step
			// in both directions.
			pvSecretAccessKeyId.TextField.Bind("value", ConnectionModel.Aws, "secretAccessKey", null);

			pkAwsPrivateKey.Initialize(ConnectionModel.Connection.Aws.ToQuickConnectPrivateKey(), null, null, false);

			InitCredentials();

			// The Initial option runs the handler once at once, so the enabled state matches the
			// saved usage before any change.
			this.ObservingHandler.StartObserving (this, "self.ConnectionModel.Aws.QuickConnectCredentialUsage", NSKeyValueObservingOptions.Initial, OnQuickConnectCredentialUsageChanged);
		}

		public override bool OnBeforeOKClick ()
		{
			// A failed base check cancels the OK and nothing below is saved.
			if (!base.OnBeforeOKClick())
				return false;

			if (ConnectionModel.Connection.Aws.QuickConnectCredentialUsage == AwsQuickConnectCredentialUsage.Direct)
			{
				var info = this.csCredentials.GetCredentialModeInfo();
				ConnectionModel.Connection.Aws.SaveQuickConnectCredentialModeInfo(info);

				var privateKeydata = this.pkAwsPrivateKey.PrivateKey.DataPrivateKey;
				ConnectionModel.Connection.Aws.SetQuickConnectPrivateKey(privateKeydata);
			}
			else
			{
				// Clearing both values means switching away from Direct leaves no old credentials
				// on the entry.
				ConnectionModel.Connection.Aws.SaveQuickConnectCredentialModeInfo(new CredentialModeInfo());
				ConnectionModel.Connection.Aws.SetQuickConnectPrivateKey(new DataPrivateKey());
			}

			return true;
		}

		void InitCredentials()
		{
			// These three modes are never offered for this connection type.
			var excludedSourceModes = new List<CredentialSourceMode>()
			{
				CredentialSourceMode.Manual,
				CredentialSourceMode.Inherit,
				CredentialSourceMode.CredentialProfile,
			};

			// Gateway vault browsing is hidden for a private model or when
			// PrivateConnectionManager.IsSupported(null) returns false.
			if (ConnectionModel.IsPrivate || !PrivateConnectionManager.IsSupported(null))
			{
				excludedSourceModes.Add(CredentialSourceMode.SecureGatewayBrowseVault);
			}

			// The repository mode is dropped if the entry or its parent is private and the data
			// source settings forbid repositories in a private vault.
			if (ConnectionModel.IsPrivate || (ConnectionModel.Connection.Parent != null && ConnectionModel.Connection.Parent.IsPrivate))
			{
				if (!ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
				{
					excludedSourceModes.Add(CredentialSourceMode.CredentialRepository);
				}
			}

			// Personal credentials are offered only for a private connection.
			if (!ConnectionModel.Connection.IsPrivate)
			{
				excludedSourceModes.Add(CredentialSourceMode.MyPersonalCredential);
			}

			// The exclusions are applied first, then the stored mode info is loaded into the
			// selector.
			csCredentials.Credentials.SetExcludedCredentialsSourceModes(excludedSourceModes);

			var info = ConnectionModel.Connection.Aws.GetQuickConnectCredentialModeInfo();
			this.csCredentials.LoadCredentialModeInfo(info);
		}

		void OnQuickConnectCredentialUsageChanged()
		{
			// Both credential controls are enabled only for Direct usage and disabled for every
			// other value.
			var direct = ConnectionModel.Connection.Aws.QuickConnectCredentialUsage == AwsQuickConnectCredentialUsage.Direct;

			pkAwsPrivateKey.Enabled = direct;
			csCredentials.Enabled = direct;
		}

		[Outlet]
		CredentialSelector csCredentials { get; set; }

		[Outlet]
		PrivateKeyView pkAwsPrivateKey { get; set; }

		[Outlet]
		RDMPasswordView pvSecretAccessKeyId { get; set; }

		void ReleaseDesignerOutlets ()
		{
			// Each outlet is disposed and set to null, so a second call skips it.
			if (csCredentials != null) {
				csCredentials.Dispose ();
				csCredentials = null;
			}

			if (pkAwsPrivateKey != null) {
				pkAwsPrivateKey.Dispose ();
				pkAwsPrivateKey = null;
			}

			if (pvSecretAccessKeyId != null) {
				pvSecretAccessKeyId.Dispose ();
				pvSecretAccessKeyId = null;
			}
		}
	}
}
