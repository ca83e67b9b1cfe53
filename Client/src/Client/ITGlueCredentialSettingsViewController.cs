/*
 * Provides the settings editor for the credential type whose descriptor is
 * ITGlueCredentialResolverConnectionTypeDescriptor, working directly on
 * ConnectionModel.Credentials. The user picks an organization first and then a password entry
 * inside it, both through UIService dialogs. CanSaveFromControls validates the fields both before
 * those dialogs and on OK. SetControlStates recomputes the enabledPasswordBrowse flag that
 * bindings observe.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Core.Plugins;

namespace Client
{
	[Register("ITGlueCredentialSettingsViewController")]
	[EditorForTypeDescriptor(typeof(ITGlueCredentialResolverConnectionTypeDescriptor))]
	public class ITGlueCredentialSettingsViewController : BaseSettingsViewController
	{
		public ITGlueCredentialSettingsViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ITGlueCredentialSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public ITGlueCredentialSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor, "ITGlueCredentialSettingsView", NSBundle.MainBundle)
		{
		}

		public new ITGlueCredentialSettingsView View => (ITGlueCredentialSettingsView)base.View;

		/// <summary>
		/// The setter sends WillChangeValue and DidChangeValue so that bindings on
		/// "enabledPasswordBrowse" update.
		/// </summary>
		private bool enabledPasswordBrowse;
		[Export("enabledPasswordBrowse")]
		private bool EnabledPasswordBrowse
		{
			get { return enabledPasswordBrowse; }
			set
			{
				WillChangeValue("enabledPasswordBrowse");
				enabledPasswordBrowse = value;
				DidChangeValue("enabledPasswordBrowse");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// Because of the Initial option, SetControlStates runs once now and again on each
			// change of the prompt-with-list flag; organization changes are not observed, so the
			// browse actions refresh it themselves.
			this.ObservingHandler.StartObserving(ConnectionModel.Credentials, "iTGlueAlwaysPromptPasswordWithList", NSKeyValueObservingOptions.Initial, SetControlStates);
		}

		private void ReleaseDesignerOutlets()
		{
		}

		/// <summary>
		/// Stops at the first failing check and shows a single error. The API key is always
		/// required, while organization and password names are checked only when isSave is true.
		/// With the API key set and the organization empty, isSave false returns true.
		/// </summary>
		public bool CanSaveFromControls(bool isSave)
		{
			if (string.IsNullOrEmpty(ConnectionModel.Credentials.ITGlueApiKey))
			{
				UIManager.ShowErrorMessage(MsgResources.TheAPIKeyIsRequired, ConnectionModel.Credentials.ITGlueApiKey);
				return false;
			}

			if (isSave && string.IsNullOrEmpty(ConnectionModel.Credentials.ITGlueOrganizationName))
			{
				UIManager.ShowErrorMessage(MsgResources.OrganizationIsRequired, ConnectionModel.Credentials.ITGlueOrganizationName);
				return false;
			}

			// When the password is prompted from a list at connect time, no stored password name
			// is needed.
			if (!ConnectionModel.Credentials.ITGlueAlwaysPromptPasswordWithList && isSave && string.IsNullOrEmpty(ConnectionModel.Credentials.ITGluePasswordName))
			{
				UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired, ConnectionModel.Credentials.ITGluePasswordName);
				return false;
			}

			return true;
		}

		public override bool OnBeforeOKClick()
		{
			if (!CanSaveFromControls(true))
			{
				return false;
			}

			return true;
		}

		void SetControlStates()
		{
			// With the prompt flag off and an organization name set, this is true; with the prompt
			// flag on, it is false whatever the organization.
			EnabledPasswordBrowse = !ConnectionModel.Credentials.ITGlueAlwaysPromptPasswordWithList && !string.IsNullOrEmpty(ConnectionModel.Credentials.ITGlueOrganizationName);
		}

		[Action("BrowseOrganization:")]
		private void BrowseOrganization(NSObject sender)
		{
			// Listing organizations needs only the API key.
			if (!CanSaveFromControls(false))
			{
				return;
			}

			try
			{
				var oldValue = ConnectionModel.Credentials.ITGlueOrganizationID;
				var result = UIService.ShowSelectITGlueOrganization(Engine, ConnectionModel.Credentials.ITGlueApiKey, (ITGlueRegion)ConnectionModel.Credentials.ITGlueRegion.Value);
				if (result.Canceled || result.ITGlueOrganization == null)
				{
					return;
				}

				ConnectionModel.Credentials.ITGlueOrganizationID = result.ITGlueOrganization.ID;
				ConnectionModel.Credentials.ITGlueOrganizationName = result.ITGlueOrganization.Name;

				// Picking a different organization clears the stored password ID and name, since
				// they belonged to the old one; re-picking the same organization keeps them.
				if (oldValue != result.ITGlueOrganization.ID)
				{
					ConnectionModel.Credentials.ITGluePasswordID = string.Empty;
					ConnectionModel.Credentials.ITGluePasswordName = string.Empty;
				}

				SetControlStates();
			}
			catch(Exception ex)
			{
				// Errors are logged without a message, and the credentials keep whatever was
				// assigned before the failure.
				LogManager.LogSilentErrorWithoutErrorHandling(ex);
			}
		}

		[Action("BrowsePassword:")]
		private void BrowsePassword(NSObject sender)
		{
			if (!CanSaveFromControls(false))
			{
				return;
			}

			try
			{
				// Searches within the organization stored by BrowseOrganization.
				var result = UIService.ShowSelectITGlueEntry(this.Engine, ConnectionModel.Credentials.ITGlueApiKey, (ITGlueRegion)ConnectionModel.Credentials.ITGlueRegion.Value, ConnectionModel.Credentials.ITGlueOrganizationID, ConnectionModel.Credentials.ITGlueOrganizationName);

				if (result.Canceled || result.ITGlueCredential == null)
				{
					return;
				}

				ConnectionModel.Credentials.ITGluePasswordID = result.ITGlueCredential.ID;
				ConnectionModel.Credentials.ITGluePasswordName = result.ITGlueCredential.Name;

				SetControlStates();
			}
			catch (Exception ex)
			{
				LogManager.LogSilentErrorWithoutErrorHandling(ex);
			}

		}


	}
}
