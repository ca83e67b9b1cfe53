/*
 * Drives the LastPass credential panel of the connection editor. AwakeFromNib binds the password
 * view to the model's LastPass credential properties and to controller flags, so values move
 * through Cocoa bindings. The browse button initializes the LastPass service and, if that
 * succeeds, stores the picked entry's name and UUID. OnBeforeOKClick validates required fields
 * outside single-edit mode, then normalizes the stored LastPass fields.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using System.Windows;
using System.Windows.Forms;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;
using Client.Helpers;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Register("LastPassCredentialSettingsViewController")]
    [EditorForTypeDescriptor(typeof(LastPassCredentialResolverConnectionTypeDescriptor))]
    public class LastPassCredentialSettingsViewController : BaseSettingsViewController
    {
		public LastPassCredentialSettingsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public LastPassCredentialSettingsViewController (NSCoder coder) : base (coder)
		{
		}

		public LastPassCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "LastPassCredentialSettingsViewController", NSBundle.MainBundle)
		{
		}
        /// <summary>
        /// Wired from the nib and dereferenced in AwakeFromNib, so the outlet must be connected.
        /// </summary>
        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        new public LastPassCredentialSettingsView View
        {
            get { return (LastPassCredentialSettingsView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.pvPassword.ShowOptionButton = true;
            this.pvPassword.ShowToggleButton = true;
            // Continuous updates push each keystroke into LastPassPassword instead of waiting for
            // editing to end.
            this.pvPassword.TextField.Bind(new NSString("attributedStringValue"), this.ConnectionModel.Credentials, "LastPassPassword", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvPassword.TextField.Bind(new NSString("editable"), this, "editableScalar", ObjectHelper.NSDictionaryEmpty);

            // The negate transformer makes hidden the inverse of LastPassAlwaysPromptWithList: the
            // view is hidden while that flag is false and shown while it is true.
            this.pvPassword.Bind(new NSString("hidden"), this.ConnectionModel.Credentials, "LastPassAlwaysPromptWithList", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            this.pvPassword.Bind(new NSString("show"), this, "editAccountMode", ObjectHelper.NSDictionaryEmpty);
            this.pvPassword.Bind(new NSString("showOption"), this.ConnectionModel, "showOption", ObjectHelper.NSDictionaryEmpty);
        }

        [Action("butBrowseClick:")]
        private void butBrowseClick(NSObject sender)
        {
            // Init may leave the service uninitialized, so IsInitialized is checked before any
            // accounts are listed.
            Kernel.LastPassService.Init(this.ConnectionModel.Connection.Credentials);

            if (Kernel.LastPassService.IsInitialized)
            {
                var account = Kernel.UIService.ShowSelectLastPassEntry(Kernel.LastPassService.AccountList(), this.ConnectionModel.Connection.Credentials.LastPassAccountName);
                if (!account.Canceled)
                {
                    this.ConnectionModel.Credentials.LastPassName = account.Name;
                    this.ConnectionModel.Credentials.LastPassUuid = account.UuId;
                }
            }
        }
        /// <summary>
        /// Returning false keeps the dialog open; the base check runs first, and if it refuses, all
        /// LastPass handling is skipped.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Validation and normalization apply only to the LastPass credential type; any other
            // type passes unchanged.
            if (this.ConnectionModel.Connection.Credentials.CredentialType == CredentialResolverConnectionType.LastPass)
            {
                // Required-field checks are skipped in Single edit mode and run in every other
                // mode.
                if (this.ConnectionEditMode != ConnectionEditMode.Single)
                {
                    if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.LastPassAccountName))
                    {
                        Kernel.UIService.ShowValidationMessage(MsgResources.RequiredLastPassAccountName);
                        return false;
                    }
                }

                if (this.ConnectionEditMode != ConnectionEditMode.Single)
                {
                    // A password is required only when the user is not always prompted for one.
                    if (!this.ConnectionModel.Credentials.LastPassAlwaysPromptForPassword)
                    {
                        if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.LastPassPassword))
                        {
                            Kernel.UIService.ShowValidationMessage(MsgResources.RequiredLastPassEntryName);
                            return false;
                        }
                    }
                }

                // Fields are changed only after every check has passed, so a rejected OK leaves
                // them as they were.
                this.ConnectionModel.Connection.Credentials.LastPassMode = LastPassModeType.Manual;

                if (this.ConnectionModel.Connection.Credentials.LastPassAlwaysPromptForPassword)
                {
                    // With always-prompt on, a typed password is dropped instead of saved.
                    this.ConnectionModel.Connection.Credentials.LastPassPassword = string.Empty;
                }

                // With prompt-with-list on, a chosen entry's name and UUID are cleared.
                if(this.ConnectionModel.Connection.Credentials.LastPassAlwaysPromptWithList)
                {
                    this.ConnectionModel.Connection.Credentials.LastPassName = string.Empty;
                    this.ConnectionModel.Connection.Credentials.LastPassUuid = string.Empty;
                }

                // These two values are written on every LastPass save, replacing whatever was set
                // before.
                this.ConnectionModel.Connection.Credentials.WebFillerPort = 9999;
                this.ConnectionModel.Connection.Credentials.WebBrowserApplication = Daldevel.RemoteDesktopManager.WebBrowserApplication.None;
            }

            return true;
        }
    }
}
