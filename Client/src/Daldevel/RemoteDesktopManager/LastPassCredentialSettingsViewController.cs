/*
 * Edits a connection's LastPass credential settings through Cocoa bindings and checks them before
 * the dialog is accepted. AwakeFromNib binds the password control to ConnectionModel.Credentials
 * and to keys on this controller. OnBeforeOKClick checks the account name and password unless the
 * edit mode is FastQuickEdit, then rewrites the stored LastPass fields on
 * ConnectionModel.Connection.Credentials. The browse action fills the entry name and UUID from a
 * picker fed by Kernel.LastPassService, which must report itself initialized first.
 */
using System;

using Foundation;
using AppKit;

using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Business.Views;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Business.EventArg;
using Daldevel.RemoteDesktopManager.Business.Settings.Types;
using Daldevel.RemoteDesktopManager.Business.Helpers.Utils;
using Daldevel.RemoteDesktopManager.DBRepository.Global;
using Daldevel.RemoteDesktopManager.DBRepository.Local;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.DBRepository.UserData;
using Remotedesktopmanager;
using ObjectType = Remotedesktopmanager.ObjectType;
using Core;
using PassMan.Client;
using Daldevel.RemoteDesktopManager.Managers.Demo;
using AppKitConstants = Client.AppkitConstants;

namespace Daldevel.RemoteDesktopManager
{
    [Register("LastPassCredentialSettingsViewController")]
    [EditorForTypeDescriptor(typeof(LastPassCredentialResolverConnectionTypeDescriptor))]
    public partial class LastPassCredentialSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Used when the native runtime creates the managed wrapper around an existing object
        /// handle.
        /// </summary>
        public LastPassCredentialSettingsViewController(IntPtr handle)
            : base(handle)
        {

        }

        /// <summary>
        /// Used when the controller is decoded from an archived nib.
        /// </summary>
        [Export("initWithCoder:")]
        public LastPassCredentialSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Creates the controller in code for a connection type descriptor and loads the nib with
        /// the given name from the main bundle.
        /// </summary>
        public LastPassCredentialSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "LastPassCredentialSettingsViewController", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Narrows the inherited View to its concrete type; the explicit cast throws
        /// InvalidCastException if the nib's view has another class.
        /// </summary>
        public new LastPassCredentialSettingsView View
        {
            get { return (LastPassCredentialSettingsView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;

            // The continuous-update option writes LastPassPassword to the model on each edit
            // rather than only when editing ends, so the OK-time check reads the text currently
            // typed.
            pvPassword.TextField.Bind(new NSString("Value"), ConnectionModel.Credentials, "LastPassPassword", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppKitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvPassword.TextField.Bind(new NSString("Enabled"), this, "LastPasswordEnable", ObjectHelper.NSDictionaryEmpty);
            // The negate transformer disables the password control while
            // LastPassAlwaysPromptForPassword is true. This matches OnBeforeOKClick, which clears
            // the stored password in that mode.
            pvPassword.Bind(new NSString("Enabled"), ConnectionModel.Credentials, "LastPassAlwaysPromptForPassword", NSDictionary.FromObjectAndKey(AppKitConstants.NSNegateBooleanTransformerName, AppKitConstants.NSValueTransformerNameBindingOption));
            // Hides the control whenever the controller's
            // LastPassHasLastSelectedCredentialEntryInformation key is true.
            pvPassword.Bind(new NSString("hidden"), this, "LastPassHasLastSelectedCredentialEntryInformation", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("OkEnabled"), ConnectionModel, "OkEnabled", ObjectHelper.NSDictionaryEmpty);
            }

        /// <summary>
        /// Returning false keeps the dialog open. Base validation runs first, and a failure there
        /// stops every later check.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // Credential types other than LastPass pass without any of the checks or rewrites
            // below.
            if (ConnectionModel.Connection.Credentials.CredentialType != CredentialResolverConnectionType.LastPass)
                return true;

            // FastQuickEdit skips both required-field checks but still receives the field rewrites
            // further down.
            if (ConnectionEditMode != ConnectionEditMode.FastQuickEdit)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Credentials.LastPassAccountName))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.RequiredLastPassAccountName);
                    return false;
                }
            }

            if (ConnectionEditMode != ConnectionEditMode.FastQuickEdit)
            {
                // A password is required only when the user is not prompted for one at connect
                // time.
                if (!ConnectionModel.Credentials.LastPassAlwaysPromptForPassword)
                {
                    if (string.IsNullOrEmpty(ConnectionModel.Credentials.LastPassPassword))
                    {
                        Kernel.UIService.ShowValidationMessage(MsgResources.RequiredLastPassEntryName);
                        return false;
                    }
                }
            }

            // Forces the LastPass mode to WebFiller whatever its previous value.
            ConnectionModel.Connection.Credentials.LastPassMode = LastPassModeType.WebFiller;

            // Clears the stored password so none is kept for entries that prompt every time.
            if (ConnectionModel.Connection.Credentials.LastPassAlwaysPromptForPassword)
                ConnectionModel.Connection.Credentials.LastPassPassword = string.Empty;

            // When the entry is picked from a list at connect time, any saved entry name and UUID
            // are cleared.
            if (ConnectionModel.Connection.Credentials.LastPassAlwaysPromptWithList)
            {
                ConnectionModel.Connection.Credentials.LastPassName = string.Empty;
                ConnectionModel.Connection.Credentials.LastPassUuid = string.Empty;
            }

            // The fixed port and the default browser are written on every accepted LastPass edit,
            // overwriting earlier values.
            ConnectionModel.Connection.Credentials.WebFillerPort = 9999;
            ConnectionModel.Connection.Credentials.WebBrowserApplication = WebBrowserApplication.Default;

            return true;
        }

        partial void butBrowseClick(NSObject sender)
        {
            // Init reads the connection's credentials. If the service still does not report itself
            // initialized, the action ends silently and nothing changes.
            Kernel.LastPassService.Init(ConnectionModel.Connection.Credentials);
            if (!Kernel.LastPassService.IsInitialized)
                return;

            // The picker is seeded with the account list and the currently configured account
            // name.
            ISelectLastPassResult results = Kernel.UIService.ShowSelectLastPassEntry(Kernel.LastPassService.AccountList(), ConnectionModel.Connection.Credentials.LastPassAccountName);
            // Cancel leaves the name and UUID untouched; otherwise both are replaced together, so
            // they stay paired.
            if (results.Canceled)
                return;
            ConnectionModel.Credentials.LastPassName = results.Name;
            ConnectionModel.Credentials.LastPassUuid = results.UuId;
        }
    }
}
