/*
 * Edits a connection's CyberArk credential entry, bound to ConnectionModel.Credentials.
 * AwakeFromNib wires the password box and starts observing the domain search method and domain
 * field. This keeps the two flags that decide which domain inputs are editable up to date.
 * OnBeforeOKClick runs the required-field checks before accepting. The browse action logs in to
 * the vault with either the entry's own credentials or the user's stored ones, lists the safes,
 * lets the user pick an account, writes its name and ID back, and always logs off afterward.
 */
using System.CodeDom.Compiler;
using System.Timers;
using System.Diagnostics;
using System.Security.Cryptography;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.Xml.Linq;
using System.Xml.Serialization;
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using CoreAnimation;
using CoreImage;
using CoreMedia;
using MediaPlayer;
using CoreFoundation;
using Security;
using AudioUnit;
using ObjCRuntime;
using AudioToolbox;
using AVFoundation;
using SceneKit;
using SpriteKit;
using SearchKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.ViewModels;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Helpers;
using Client.Controls;
using Client.Helpers;
using Client.ViewModels;
using Client.ViewModels.Wizard;
using Client.Managers;
using Core.Collections;
using Core.Extensions;
using Core.Graphics;
using Core.Helpers;
using Core.Localization;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Associates this controller with the CyberArk credential resolver descriptor. The descriptor
	/// constructor loads the CyberArkCredentialSettingsView nib.
	/// </summary>
	[Client.EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.CyberArkCredentialResolverConnectionTypeDescriptor))]
	[Register ("CyberArkCredentialSettingsViewController")]
	public class CyberArkCredentialSettingsViewController : BaseSettingsViewController
	{
		public CyberArkCredentialSettingsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public CyberArkCredentialSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public CyberArkCredentialSettingsViewController (Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor descriptor) : base(descriptor, "CyberArkCredentialSettingsView", NSBundle.MainBundle)
		{
		}

		public new CyberArkCredentialSettingsView View
		{
			get
			{
				return (CyberArkCredentialSettingsView) base.View;
			}
		}

		#region Observations

		/// <summary>
		/// The view binds to this to enable the custom domain field input. SetCanEditMethodFlags is
		/// the only code here that writes it.
		/// </summary>
		[Export("canEditDomainCustomField")]
		private bool canEditDomainCustomField
		{
			get
			{
                return _canEditDomainCustomField;
			} 
			set
			{
				WillChangeValue("canEditDomainCustomField");
				_canEditDomainCustomField = value;
				DidChangeValue("canEditDomainCustomField");
			}
		}

		private bool _canEditDomainCustomField;


		/// <summary>
		/// True only when the domain search method is CustomFields. Set by SetCanEditMethodFlags.
		/// </summary>
		[Export("canEditDomainField")]
		private bool canEditDomainField
		{
			get
			{
                return _canEditDomainField;
			} 
			set
			{
				WillChangeValue("canEditDomainField");
				_canEditDomainField = value;
				DidChangeValue("canEditDomainField");
			}
		}

		private bool _canEditDomainField;
		#endregion

		[Outlet]
		private RDMPasswordView passwordView { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			passwordView.ShowOptionButton = true;
			passwordView.ShowToggleButton = true;

			// When "use my account settings" is on, the password box is hidden, because the
			// per-user vault login is used instead. The Hidden binding uses the same key
			// directly, without negation.
			passwordView.TextField.Bind("Value", this, "ConnectionModel.Credentials.CyberArkPassword", null);
			passwordView.Bind("Visible", this, "ConnectionModel.Credentials.CyberArkUseMyAccountSettings",null);
			passwordView.Bind("Hidden", this, "ConnectionModel.Credentials.CyberArkUseMyAccountSettings", null);

			// Only new values are requested, so these observers fire on later changes and not at
			// registration. Both route to ObserveValue.
			this.ObservingHandler.StartObserving(this, "ConnectionModel.Credentials.CredentialsConnection.CyberArkDomainSearchMethod", NSKeyValueObservingOptions.New, ObserveValue);
			this.ObservingHandler.StartObserving(this, "ConnectionModel.Credentials.CredentialsConnection.CyberArkDomainField", NSKeyValueObservingOptions.New, ObserveValue);
			
			// Computes the flags once for the loaded model, because the observers above do not
			// report the starting values.
			SetCanEditMethodFlags();
		}

		public override bool OnBeforeOKClick()
		{
			if (!CheckRequiredValue())
			{
				return false;
			}

            // When the account is always chosen from a list, the stored safe name is cleared
            // before the entry is accepted.
            if (ConnectionModel.Credentials.CyberArkAlwaysPromptWithList)
            {
                ConnectionModel.Credentials.CyberArkSafeName = string.Empty;
            }

			return true;
		}

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure, which shows its own
        /// message and returns false. The license check comes first, so an unlicensed user sees
        /// that message whatever the fields contain.
        /// </summary>
        private bool CheckRequiredValue()
        {
            if (!RegistrationManager.IsSiteOrBetter(RegistrationManager.Serial))
            {
                MessageBox.QuickShow(MsgResources.TheCyberArkIntegrationRequiresAtLeastASiteLicense);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkUrl))
            {
                MessageBox.ShowErrorMessage(MsgResources.CyberArkAimTheWebServicesUrlIsRequired);
                return false;
            }

            // Username and password are required only when the entry uses its own credentials
            // rather than the user's account settings.
            if (!ConnectionModel.Credentials.CyberArkUseMyAccountSettings)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkUsername))
                {
                    MessageBox.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                    return false;
                }
            }

            if (!ConnectionModel.Credentials.CyberArkUseMyAccountSettings)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkPassword))
                {
                    MessageBox.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                    return false;
                }
            }

            // Keywords, which browse fills with the account name, may be empty only when the user
            // is always prompted with a list.
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkKeywords))
            {
                if (!ConnectionModel.Credentials.CyberArkAlwaysPromptWithList)
                {
                    MessageBox.ShowErrorMessage(MsgResources.AccountIsRequired);
                    return false;
                }
            }

            // Validate that the domain is filled if required
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkDomainCustomField))
            {
                // The custom domain field is required only when both conditions hold: search
                // method CustomFields and domain field CustomField. For example, CustomFields with
                // any other domain field passes with the custom field empty.
                if (ConnectionModel.Credentials.CredentialsConnection.CyberArkDomainSearchMethod == CyberArkDomainSearchMethod.CustomFields)
                {
                    if (ConnectionModel.Credentials.CredentialsConnection.CyberArkDomainField == CyberArkDomainField.CustomField)
                    {
                        MessageBox.ShowErrorMessage(MsgResources.YouMustEnterACustomDomainField);
                        return false;
                    }
                }
            }

            return true;
        }

		/// <summary>
		/// Ignores the key path and change details and recomputes both flags from the model.
		/// </summary>
		private void ObserveValue(string keyPath, NSObject ofObject, NSDictionary change)
		{
			SetCanEditMethodFlags();
		}

		/// <summary>
		/// canEditDomainCustomField reads canEditDomainField, so the two assignments must run in
		/// this order. With search method CustomFields and field CustomField, both become true; any
		/// other search method makes both false.
		/// </summary>
		private void SetCanEditMethodFlags()
		{
			canEditDomainField = ConnectionModel.Credentials.CredentialsConnection.CyberArkDomainSearchMethod == CyberArkDomainSearchMethod.CustomFields;
			canEditDomainCustomField = canEditDomainField && ConnectionModel.Credentials.CredentialsConnection.CyberArkDomainField == CyberArkDomainField.CustomField;
		}

		[Action("butBrowseClick:")]
		private void butBrowseClick(NSObject sender)
		{
			string username;
			string password;

			// If account settings are in use and no username is stored, the personal settings
			// dialog opens first. Cancelling it aborts the browse; OK lets that dialog save the
			// values read below.
			if (ConnectionModel.Credentials.CyberArkUseMyAccountSettings)
			{
				if (string.IsNullOrEmpty(DataSourceManager.UserSettings.CyberArkUsername))
				{
					using (var dlg = new CyberArkMyAccountSettingsViewController())
					{
						if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
						{
							return;
						}
					}
				}

				username = DataSourceManager.UserSettings.CyberArkUsername;
				password = DataSourceManager.UserSettings.CyberArkPassword;
			}
			else
			{
				username = ConnectionModel.Credentials.CyberArkUsername;
				password = ConnectionModel.Credentials.CyberArkPassword;
			}

			// The virtual directory name is passed as appId when it is set; otherwise a fixed
			// literal is used.
			var appId = (!string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkVirtualDirectoryName)) ? ConnectionModel.Credentials.CyberArkVirtualDirectoryName : "WALLIX";
			var resolveMethod = ConnectionModel.Credentials.CredentialsConnection.CyberArkApiVersion;
			// The configured authentication mode is used only with API version V10. Every other
			// version logs in with Password.
			var authenticationMode = resolveMethod == CyberArkApiVersion.V10 ? ConnectionModel.Credentials.CredentialsConnection.CyberArkAuthenticationMode : CyberArkAuthenticationMode.Password;
			CyberArkContext sessionToken = null;

			try
			{
				// sessionToken is assigned inside the try so the finally block can log off
				// whenever a context came back. That includes after the early returns below and
				// when an exception is thrown.
				sessionToken = CyberArkManager.Login(ConnectionModel.Credentials.CyberArkUrl, appId, resolveMethod, authenticationMode, username, password);

				if (sessionToken == null)
				{
					MessageBox.ShowErrorMessage(MsgResources.CyberArkUnableToConnectToServer);
					return;
				}

				// The second tuple element is discarded. A null or empty safe array ends the
				// browse with an error.
				var (safes, _) = CyberArkManager.GetSafes(sessionToken, 4000, 0);

				if (safes == null || safes.Length < 1)
				{
					MessageBox.ShowErrorMessage(MsgResources.CyberArkNoSafeCouldBeFound);
					return;
				}

				// The dialog receives the session context, which stays logged in until the finally
				// block runs.
				using (var dlg = new SelectCyberArkAccountViewController(safes, ConnectionModel.Credentials.CyberArkUrl, appId, sessionToken))
				{
					if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						var account = dlg.SelectedAccount;

						// An OK with no selected account leaves the keywords and account ID
						// unchanged.
						if (account != null)
						{
							ConnectionModel.Credentials.CyberArkKeywords = account.Name;
							ConnectionModel.Credentials.CyberArkAccountID = account.ID;
						}
					}
				}
			}
			finally
			{
				if (sessionToken != null)
				{
					CyberArkManager.Logoff(sessionToken);
				}
			}
		}

		[Action("ShowHelp:")]
		private void ShowHelp(NSObject sender)
		{
			Process.Start("MSEdgeHTM:", Extensions.GetResourceValue<ResourceHelpFile>("CyberArkCredential_HelpFileName"));
		}

		/// <summary>
		/// Disposes and clears the password outlet. The null check makes repeated calls harmless.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (passwordView != null)
			{
				passwordView.Dispose();
				passwordView = null;
			}
		}
	}
}
