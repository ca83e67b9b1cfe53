namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.CodeDom.Compiler;
	using System.Linq;
	using AppKit;
	using Business;
	using Client;
	using Client.Controls;
	using Core;
	using Foundation;
	using ObjCRuntime;
	using Managers;
	using Interfaces.Connection;
	using Properties;
	using ConstantsNS = AssemblyConstants;

#pragma warning disable 169, 67

	/// <summary>
	/// Encapsulates the UI of the AzureKeyVaultCredentialSettings
	/// </summary>
	[Register (@"AzureKeyVaultCredentialSettingsViewController"), Client.EditorForTypeDescriptor (typeof (AzureKeyVaultCredentialResolverConnectionTypeDescriptor))]
	public class AzureKeyVaultCredentialSettingsViewController : BaseSettingsViewController
	{
		#region constructors
		public AzureKeyVaultCredentialSettingsViewController (IntPtr handle) : base(handle)
		{
		}

		[Export(@"initWithCoder:")]
		public AzureKeyVaultCredentialSettingsViewController (NSCoder coder) : base(coder)
		{
		}

		public AzureKeyVaultCredentialSettingsViewController (IConnectionTypeDescriptor descriptor) : base((descriptor), (global::Client.AzureKeyVaultCredentialSettingsViewController.Constants.NibName), (NSBundle.MainBundle))
		{
		}
		#endregion

		#region properties
		public new AzureKeyVaultCredentialSettingsView View {
			get { return (AzureKeyVaultCredentialSettingsView)base.View; }
		}
		#endregion

		#region instance methods
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib();

			pvClientSecret.TextField.Bind(@"value", ConnectionModel.Credentials, @"AzureKeyVaultClientSecret", new NSObjectExtensions.BindingOptions() {ContinuouslyUpdatesValue = true});
			pvClientSecret.TextField.Bind(@"enabled", ConnectionModel.Credentials, @"AzureKeyVaultUseMyAccountSettings", new NSObjectExtensions.BindingOptions() {ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName});
			pvClientSecret.ShowToggleButton = true;
			pvClientSecret.ShowOptionButton = false;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (String.IsNullOrEmpty(ConnectionModel.Credentials.AzureKeyVaultURL))
			{
				if (!ConnectionModel.Credentials.AzureKeyVaultUseMyAccountSettings)
				{
					bool res = UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
					return false;
				}
			}

			if (String.IsNullOrEmpty(ConnectionModel.Credentials.AzureKeyVaultClientID))
			{
				if (!ConnectionModel.Credentials.AzureKeyVaultUseMyAccountSettings)
				{
					UIManager.ShowErrorMessage(MsgResources.TheClientIdIsRequired);
					return false;
				}
			}

			if (String.IsNullOrEmpty(ConnectionModel.Credentials.AzureKeyVaultClientSecret))
			{
				if (!ConnectionModel.Credentials.AzureKeyVaultUseMyAccountSettings)
				{
					bool res = UIManager.ShowErrorMessage(MsgResources.TheClientSecretIsRequired);
					return false;
				}
			}

			if (String.IsNullOrWhiteSpace(ConnectionModel.Credentials.AzureKeyVaultSecretName))
			{
				if (!ConnectionModel.Credentials.AzureKeyVaultAlwaysPromptWithList)
				{
					UIManager.ShowErrorMessage(MsgResources.TheSecretIsRequired);
					return false;
				}
			}

			if (ConnectionModel.Credentials.AzureKeyVaultAlwaysPromptWithList)
			{
				ConnectionModel.Credentials.AzureKeyVaultSecretName = String.Empty;				
			}

			if (ConnectionModel.Credentials.AzureKeyVaultUseMyAccountSettings)
			{
				ConnectionModel.Credentials.AzureKeyVaultClientID = String.Empty;
				ConnectionModel.Credentials.AzureKeyVaultClientSecret = String.Empty;
				ConnectionModel.Credentials.AzureKeyVaultURL = String.Empty;
			}

			return true;
		}
		#endregion

		#region outlets
		[Outlet]
		RDMPasswordView pvClientSecret { get; set; }
		#endregion

		[Action(@"butBrowse_Click:")]
		void butBrowse_Click(NSObject sender)
		{
			string vaultUrl = ConnectionModel.Credentials.AzureKeyVaultURL;
			string clientId = String.Empty;
			string clientSecret = String.Empty;

			if (ConnectionModel.Credentials.AzureKeyVaultUseMyAccountSettings)
			{
				//copy credential from the datasource user settings
				//if not set, log in throught the UI
				if (String.IsNullOrEmpty(Kernel.DataSourceService.UserSettings.AzureKeyVaultClientID) || String.IsNullOrEmpty(Kernel.DataSourceService.UserSettings.AzureKeyVaultClientSecret))
				{
					if (!Kernel.UIService.ShowAzureKeyVaultMyAccountSettings())
					{
						//user cancel
						return;
					}
				}

				clientId = Kernel.DataSourceService.UserSettings.AzureKeyVaultClientID;
				clientSecret = Kernel.DataSourceService.UserSettings.AzureKeyVaultClientSecret;
			}
			else
			{
				//simply copy credential from connection
				clientId = ConnectionModel.Credentials.AzureKeyVaultClientID;
				clientSecret = ConnectionModel.Credentials.AzureKeyVaultClientSecret;
			}

			ISelectAzureKeyVaultResult result = Kernel.UIService.ShowSelectAzureKeyVaultEntry(vaultUrl, clientId, clientSecret);
			if (result.Canceled || result.SelectedItem == null)
			{
				return;
			}

			Microsoft.Azure.KeyVault.Models.SecretItem selectedSecret = result.SelectedItem;
			ConnectionModel.Credentials.AzureKeyVaultSecretName = selectedSecret.Id;
		}

		void ReleaseDesignerOutlets()
		{
			if (pvClientSecret != null)
			{
				pvClientSecret.Dispose();
				pvClientSecret = null;
			}
		}
	}
}
