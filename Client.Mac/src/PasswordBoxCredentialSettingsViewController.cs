/*
 * Settings panel for a connection whose credentials come from the password box service.
 * AwakeFromNib wires the password control to the connection model through Cocoa bindings, so edits
 * reach the model with no copy step. The two actions talk to Kernel.PasswordBoxService: Browse
 * picks an entry and stores its name and UUID, and Check only reports whether the stored UUID
 * still resolves. OnBeforeOKClick runs when the dialog host's OK is pressed. It validates the
 * fields and then normalises the credential fields that are saved.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.Mac.UI;
using Daldevel.PasswordBoxManagement;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PasswordBoxCredentialSettingsViewController")]
    [EditorForTypeDescriptor(typeof(PasswordBoxCredentialResolverConnectionTypeDescriptor))]
    public class PasswordBoxCredentialSettingsViewController : BaseSettingsViewController
    {
        [Outlet]
        RDMPasswordView pvPassword { get; set; }

        public PasswordBoxCredentialSettingsViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public PasswordBoxCredentialSettingsViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// Loads the view from the nib named by Dialogs.CredentialsPasswordBoxView in the main
		/// bundle, and passes the descriptor through to the base settings controller.
		/// </summary>
		public PasswordBoxCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, (string)Daldevel.RemoteDesktopManager.Business.Dialogs.CredentialsPasswordBoxView, NSBundle.MainBundle) { }

		#region View Property

		public new PasswordBoxCredentialSettingsView View
		{
			get { return (PasswordBoxCredentialSettingsView) base.View; }
		}

        #endregion                     

		#region EventHandlers

		public override void AwakeFromNib()
        {
			base.AwakeFromNib();

			// Both buttons are shown before the bindings below are set up.
			this.pvPassword.ShowOptionButton = true;
			this.pvPassword.ShowToggleButton = true;
			// Continuous updating pushes every keystroke into PasswordBoxAccountName instead of
			// waiting for end of editing.
			this.pvPassword.TextField.Bind(new NSString("value"), this.ConnectionModel.Credentials, nameof(RemoteDesktopManager.Credentials.PasswordBoxAccountName), NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			// The negate transformer makes the field read-only whenever AlwaysPromptForPassword is
			// true.
			this.pvPassword.TextField.Bind(new NSString("editable"), this, nameof(AlwaysPromptForPassword), NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			// The whole password control is disabled while UseCredentialRepository is true,
			// through the same negation.
			this.pvPassword.Bind(new NSString(RDMPasswordView.BindingNames.Enabled), this.ConnectionModel.Credentials, nameof(RemoteDesktopManager.Credentials.UseCredentialRepository), NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			// Without a transformer, the control is hidden exactly while AlwaysPromptForPassword
			// is true.
			this.pvPassword.Bind(new NSString("hidden"), this, nameof(AlwaysPromptForPassword), ObjectHelper.NSDictionaryEmpty);
			this.pvPassword.Bind(new NSString(RDMPasswordView.BindingNames.Value), this.ConnectionModel, nameof(RemoteDesktopManager.ConnectionBase.Password), ObjectHelper.NSDictionaryEmpty);

        }

		/// <summary>
		/// Called when DialogHost OK button has been clicked. Validate the dialog. Call the Base to validate that the connection name is not empty. 
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			// Base validation such as the connection name runs first, and any failure there ends
			// the check.
			if (!base.OnBeforeOKClick())
			{ return false; }

			// Only the password box credential type needs the checks and normalisation below. Any
			// other type is accepted as is.
			if (this.ConnectionModel.Connection.Credentials.CredentialType != CredentialResolverConnectionType.PasswordBox)
			{ return true; }

			// When duplicating, both required-field checks are skipped. For example, a duplicate
			// with an empty account name still passes.
			if (this.ConnectionEditMode != ConnectionEditMode.Duplicate)
			{
				if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PasswordBoxAccountName))
				{
					Kernel.UIService.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.RequiredPasswordBoxAccountName);
					return false;
				}
			}

			if (this.ConnectionEditMode != ConnectionEditMode.Duplicate)
			{
				// A stored password is required only when the user is not prompted each time. For
				// example, prompt off and PasswordBoxPassword empty shows the entry-name message
				// and returns false.
				if (!this.ConnectionModel.Credentials.PasswordBoxAlwaysPromptForPassword)
				{
					if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PasswordBoxPassword))
					{
						Kernel.UIService.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.RequiredPasswordBoxEntryName);
						return false;
					}
				}
			}

            // Normalisation happens only after validation succeeds. It writes to
            // Connection.Credentials, while the checks above read ConnectionModel.Credentials.
            this.ConnectionModel.Connection.Credentials.PasswordBoxMode = PasswordBoxModeType.Advanced;
			// A password is not kept when the user is always prompted for one.
			if (this.ConnectionModel.Connection.Credentials.PasswordBoxAlwaysPromptForPassword)
			{
				this.ConnectionModel.Connection.Credentials.PasswordBoxPassword = string.Empty;
			}
			// When the user is always prompted with a list, the entry is picked at run time, so
			// the saved name and UUID are cleared.
			if (this.ConnectionModel.Connection.Credentials.PasswordBoxAlwaysPromptWithList)
			{
				this.ConnectionModel.Connection.Credentials.PasswordBoxName = string.Empty;
				this.ConnectionModel.Connection.Credentials.PasswordBoxUuid = string.Empty;
			}
			// Port and browser are set to fixed values for every saved password box credential.
			this.ConnectionModel.Connection.Credentials.WebFillerPort = 9999;
			this.ConnectionModel.Connection.Credentials.WebBrowserApplication = WebBrowserApplication.Default;

			return true;
		}

		#region Actions
		[Action("butBrowseClick:")]
        private void butBrowse_Click(NSObject sender)
		{
			// Init uses the current credentials. If the service does not report itself as
			// initialised, Browse does nothing and shows no message.
			Kernel.PasswordBoxService.Init(this.ConnectionModel.Connection.Credentials);
			if (!Kernel.PasswordBoxService.IsInitialized)
			{ return; }

			// The picker receives the full account list, with the current account name passed
			// along.
			var result = Kernel.UIService.ShowSelectPasswordBoxEntry(Kernel.PasswordBoxService.AccountList(), this.ConnectionModel.Connection.Credentials.PasswordBoxAccountName);

			// If Cancel do nothing.
			if (result.Canceled)
			{ return; }
            
			// Only name and UUID are copied. The account name field is left as typed.
			this.ConnectionModel.Credentials.PasswordBoxName = result.Name;
			this.ConnectionModel.Credentials.PasswordBoxUuid = result.UuId;
		}

        [Action("butCheckClick:")]
        private void butCheck_Click(NSObject sender)
        {
            Kernel.PasswordBoxService.Init(this.ConnectionModel.Connection.Credentials);
            // Looks up the stored UUID through PasswordBoxManager. The outcome is only a message,
            // and the connection is not changed.
            if (Managers.PasswordBoxManager.TryGetItem(this.ConnectionModel.Credentials.PasswordBoxUuid, out Account account))
            {
                Kernel.UIService.ShowMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.PasswordBoxEntryLocated);
            }
            else
            {
                Kernel.UIService.ShowMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToLoadPasswordBoxEntryHasItBeenDeleted);
            }
        }
        #endregion

		#endregion

		/// <summary>
		/// Disposes the password outlet and nulls it so it cannot be disposed twice.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}
		}
	}
}
