/*
 * Edits a credential entry that is resolved through a Pleasant Password Server. On load,
 * AwakeFromNib binds the password control, observes the credential flags, and copies account-level
 * host and login values into the credentials when the matching flags are on; ObserveValue repeats
 * that copy, or clears the fields, whenever a flag flips. The Browse, Refresh, Validate and Open
 * Website actions each check the input first and then talk to the server through a
 * PleasantPasswordServerReader. OnBeforeOKClick strips the account-derived values again before
 * saving, and Release removes the four observers added at load.
 */
using System;
using System.Linq;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Client.Controls;
using Daldevel.NativeHelper.Interface;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Generic;
using Client;
using System.Dynamic;
using Daldevel.RemoteDesktopManager.Core.Utils;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using PassMan.Client.ServiceModels;
using Daldevel.IO;
using System.Data;
using Daldevel.Cloud.ApiWrapper;
using System.Linq.Expressions;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Register exposes the class to the Objective-C runtime under this name, and the editor
	/// attribute ties this controller to the Pleasant Password Server descriptor type.
	/// </summary>
	[global::Foundation.Register("PleasantPasswordServerCredentialSettingsViewController")]
    [Client.EditorForTypeDescriptorAttribute(typeof(PleasantPasswordServerCredentialResolverConnectionTypeDescriptor))]
    public class PleasantPasswordServerCredentialSettingsViewController : BaseSettingsViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public PleasantPasswordServerCredentialSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public PleasantPasswordServerCredentialSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Used when the editor is built in code: the descriptor, the class name and the main
        /// bundle go to the base controller.
        /// </summary>
        public PleasantPasswordServerCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "PleasantPasswordServerCredentialSettingsViewController", NSBundle.MainBundle)
        {
        }

        #endregion Constructors

        /// <summary>
        /// Hides the base View property with a typed one; the cast assumes the loaded view is a
        /// PleasantPasswordServerSettingsView.
        /// </summary>
        public new PleasantPasswordServerCredentialSettingsView View
        {
            get { return (PleasantPasswordServerCredentialSettingsView)base.View; }
        }

        #region Outlets

        /// <summary>
        /// Outlets are filled when the XIB loads, and UnhookFromOutlets disposes of them; the three
        /// tab items map search modes onto searchModeTabView.
        /// </summary>
        [Outlet]
        NSTabViewItem credentialTab { get; set; }

        [Outlet]
        NSTabViewItem entryTab { get; set; }

        [Outlet]
        NSTabViewItem folderTab { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvPassword { get; set; }

        [Outlet]
        NSTabView searchModeTabView { get; set; }

        #endregion Outlets

        #region Properties

        /// <summary>
        /// A null backing value reads as false, so the password controls start disabled until
        /// SetControlStates assigns a value.
        /// </summary>
        bool? _isAccountValid = null;
        [Export("isAccountValid")]
        bool isAccountValid
        {
            get
            {
                return _isAccountValid.GetValueOrDefault();                
            }

            // The will/did change calls raise KVO notifications, so the enabled bindings set up in
            // AwakeFromNib refresh whenever the flag is assigned.
            set
            {
                WillChangeValue(nameof(isAccountValid));                
                _isAccountValid = value;
                DidChangeValue(nameof(isAccountValid));
            }
        }
        #endregion 
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvPassword.ShowToggleButton = true;
            pvPassword.ShowOptionButton = IsEditable;
            
            // Writes the typed password into Credentials.Password on every keystroke, because the
            // continuous-update option is set to 1.
            pvPassword.TextField.Bind(AppkitConstants.NSValueBinding.ToNSString(), ConnectionModel.Credentials, "Password", NSDictionary.FromObjectAndKey(new NSNumber(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvPassword.TextField.Bind(AppkitConstants.NSEnabledBinding.ToNSString(), this, "isAccountValid", ObjectHelper.NSDictionaryEmpty);
                
            // The negate transformer hides the password view whenever UseMyAccountSettings is
            // false, so it is visible only while that flag is true.
            pvPassword.Bind(AppkitConstants.HiddenBinding.ToNSString(), ConnectionModel.Credentials, "UseMyAccountSettings", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            pvPassword.Bind(AppkitConstants.EnabledBinding.ToNSString(), this, "isAccountValid", ObjectHelper.NSDictionaryEmpty);
            // Binds the control's own value to the model's value key, with no options.
            pvPassword.Bind(AppkitConstants.ValueBinding.ToNSString(), ConnectionModel, AppkitConstants.ValueBinding, ObjectHelper.NSDictionaryEmpty);

            // These four observers lead to ObserveValue; Release removes exactly the same keys, so
            // the two lists must be changed together.
            this.ConnectionModel.Credentials.AddObserver(this, "UseMyAccountSettings", NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.ConnectionModel.Credentials.AddObserver(this, "UseMyAccountSettingsForHost", NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.ConnectionModel.Credentials.AddObserver(this, "UserName", NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.ConnectionModel.Credentials.AddObserver(this, "Password", NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Because the Initial option is used, the callback also runs once right away, so the
            // tab matches the stored search mode as soon as the view loads; Default shares the
            // credential tab, and any other value leaves the selection unchanged.
            ObservingHandler.StartObserving(this.ConnectionModel.Credentials, "PleasantPasswordServerCredentialSearchMode", NSKeyValueObservingOptions.Initial, () =>
            {
                switch (ConnectionModel.Credentials.PleasantPasswordServerCredentialSearchMode.Value)
                {
                    case PleasantPasswordServerCredentialSearchMode.Credential:
                        this.searchModeTabView.Select(this.credentialTab);
                        break;
                    case PleasantPasswordServerCredentialSearchMode.Entry:
                        this.searchModeTabView.Select(this.entryTab);
                        break;
                    case PleasantPasswordServerCredentialSearchMode.Folder:
                        this.searchModeTabView.Select(this.folderTab);
                        break;
                    case PleasantPasswordServerCredentialSearchMode.Default:
                        this.searchModeTabView.Select(credentialTab);
                        break;
                    default:
                        break;
                }
            });

            // Account values are copied in here, before SetControlStates runs, so the validity
            // check sees the host and login that will actually be used.
            if (ConnectionModel.Credentials.UseMyAccountSettingsForHost)
            {
                this.ConnectionModel.Credentials.PleasantPasswordServerWebUrl = Kernel.DataSourceService.UserSettings.PleasantPasswordServerWebUrl;
                this.ConnectionModel.Credentials.PleasantPasswordServerPort = (int)Kernel.DataSourceService.UserSettings.PleasantPasswordServerPort;
            }

            if (ConnectionModel.Credentials.UseMyAccountSettings)
            {
                this.ConnectionModel.Credentials.PleasantPasswordServerUserName = Kernel.DataSourceService.UserSettings.PleasantPasswordServerUserName;
                this.ConnectionModel.Credentials.PleasantPasswordServerPassword = Kernel.DataSourceService.UserSettings.PleasantPasswordServerPassword;
            }

            // Sets the first non-null value of isAccountValid, based on the values just filled in.
            SetControlStates();
        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            // Each handled key returns early; anything not matched here falls through to the base
            // implementation.
            if (keyPath == "UseMyAccountSettings")
            {
                if (ofObject == ConnectionModel.Credentials)
                {
                    if (ConnectionModel.Credentials.UseMyAccountSettings)
                    {
                        this.ConnectionModel.Credentials.PleasantPasswordServerUserName = Kernel.DataSourceService.UserSettings.PleasantPasswordServerUserName;
                        this.ConnectionModel.Credentials.PleasantPasswordServerPassword = Kernel.DataSourceService.UserSettings.PleasantPasswordServerPassword;
                    }
                    else
                    {
                        // When the flag is turned off, the account-copied login is wiped, so the
                        // user has to type one in.
                        this.ConnectionModel.Credentials.PleasantPasswordServerUserName = string.Empty;
                        this.ConnectionModel.Credentials.PleasantPasswordServerPassword = string.Empty;

                    }
                    // Recomputed here because turning the flag on or off changes which values the
                    // validity check looks at.
                    SetControlStates();
                    return;
                }
            }

            if (keyPath == "UseMyAccountSettingsForHost")
            {
                if (ofObject == ConnectionModel.Credentials)
                {
                    if (ConnectionModel.Credentials.UseMyAccountSettingsForHost)
                    {
                        this.ConnectionModel.Credentials.PleasantPasswordServerWebUrl = Kernel.DataSourceService.UserSettings.PleasantPasswordServerWebUrl;
                        this.ConnectionModel.Credentials.PleasantPasswordServerPort = (int)Kernel.DataSourceService.UserSettings.PleasantPasswordServerPort;
                    }
                    else
                    {
                        this.ConnectionModel.Credentials.PleasantPasswordServerWebUrl = string.Empty;
                        // Turning the host flag off empties the URL and resets the port to 10001,
                        // the same values OnBeforeOKClick writes.
                        this.ConnectionModel.Credentials.PleasantPasswordServerPort = 10001;
                    }
                    return;
                }
            }

            // Any other notification from the credentials object ends here and only refreshes the
            // control state.
            if ((keyPath == "UserName" && keyPath == "Password") || ofObject == ConnectionModel.Credentials)
            {
                SetControlStates();
                return;
            }


            base.ObserveValue(keyPath, ofObject, change, context);

        }

        /// <summary>
        /// Returns false to keep the dialog open. Credentials of another type pass through
        /// untouched, and site-mode editing skips input validation.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (base.OnBeforeOKClick() == false)
                return false;

            if (ConnectionModel.Credentials.CredentialType != CredentialResolverConnectionType.PleasantPasswordServer)
                return true;

            if (this.ConnectionEditMode != Client.ConnectionEditMode.Site)
            {
                if (this.ValidateInput(false) == false)
                    return false;
            }

            // Account-derived values are cleared before saving, so the connection stores only the
            // flags; AwakeFromNib or SetKeys fills them in again from user settings later.
            if (ConnectionModel.Credentials.UseMyAccountSettingsForHost)
            {
                this.ConnectionModel.Credentials.PleasantPasswordServerWebUrl = string.Empty;
                this.ConnectionModel.Credentials.PleasantPasswordServerPort = 10001;
            }

            if (ConnectionModel.Credentials.UseMyAccountSettings)
            {
                this.ConnectionModel.Credentials.PleasantPasswordServerUserName = string.Empty;
                this.ConnectionModel.Credentials.PleasantPasswordServerPassword = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Stops before removing observers if the base release fails, so the observers are left in
        /// place in that case.
        /// </summary>
        public override bool Release()
        {
            if (base.Release() == false)
                return false;

            this.ConnectionModel.Credentials.RemoveObserver(this, "UseMyAccountSettings", IntPtr.Zero);
            this.ConnectionModel.Credentials.RemoveObserver(this, "UseMyAccountSettingsForHost", IntPtr.Zero);
            this.ConnectionModel.Credentials.RemoveObserver(this, "UserName", IntPtr.Zero);
            this.ConnectionModel.Credentials.RemoveObserver(this, "Password", IntPtr.Zero);

            return true;
        }

        /// <summary>
        /// Example: with UseMyAccountSettings false, user name "a" and an empty password, the flag
        /// becomes false and both bound password controls are disabled; with the flag true, it is
        /// always true.
        /// </summary>
        public void SetControlStates()
        {
            if (ConnectionModel.Credentials.UseMyAccountSettings == false)
            {
                this.isAccountValid = !string.IsNullOrEmpty(ConnectionModel.Credentials.PleasantPasswordServerUserName) && !string.IsNullOrEmpty(ConnectionModel.Credentials.PleasantPasswordServerPassword);
            }
            else
            {
                this.isAccountValid = true;
            }
        }
 
        [Action("butBrowseClick:")]
        void butBrowseClick(NSObject sender)
        {
            ///
            ///Select the credential or the entry.
            ///
            if (this.ValidateInput(true) == false)
                return;

            // Only a dialog that was not cancelled writes its name and ID back; cancelling keeps
            // the previous selection.
            var form = Kernel.UIService.ShowSelectPleasantPasswordServerEntry(ConnectionModel.Connection.Credentials);
            if (form.Canceled == false)
            {
                ConnectionModel.Credentials.PleasantPasswordServerCredentialName = form.Name;
                ConnectionModel.Credentials.PleasantPasswordServerCredentialID = form.ID;
            }
        }

        [Action("butOpenWebsiteClick:")]
        void butOpenWebsiteClick(NSObject sender)
        {
            // An empty URL is allowed only while the account host is in use, because the reader
            // can then take the address from there.
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.PleasantPasswordServerWebUrl))
            {
                if (ConnectionModel.Credentials.UseMyAccountSettingsForHost == false)
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired, false);
                    return;
                }
            }
            using (var reader = new PleasantPasswordServerReader(ConnectionModel.Connection.Credentials))
            {
                // A missing or empty address ends the action quietly, without showing a message.
                if (reader.Uri == null || string.IsNullOrEmpty(reader.Uri.ToString()))
                {
                    return;
                }

                Kernel.WebBrowserService.OpenBrowser(reader.Uri.ToString());
            }
        }

        [Action("butRefreshClick:")]
        void butRefreshClick(NSObject sender)
        {
            if (this.ValidateInput(false) == false)
                return;

            using (var reader = new PleasantPasswordServerReader(ConnectionModel.Connection.Credentials))
            {
                // A null result leaves the stored credential name as it was; only the display name
                // is refreshed, never the ID.
                var credential = reader.GetCredential(ConnectionModel.Credentials.PleasantPasswordServerCredentialID);
                if (credential == null)
                {
                    return;
                }

                ConnectionModel.Credentials.PleasantPasswordServerCredentialName = credential.Name;
            }
        }

        [Action("butValidateClick:")]
        void butValidateClick(NSObject sender)
        {
            ///
            ///This button check if the credential is valid.
            ///
            if (this.ValidateInput(false) == false)
                return;

            // The reader works on a clone of the credentials, so validation does not change the
            // connection being edited.
            using (var reader = new PleasantPasswordServerReader(ConnectionModel.Connection.Credentials.Clone()))
            {
                if (reader.Validate())
                {
                    // After the server accepts the login, account values are copied into the model
                    // and the full input check runs again; the success message appears only if
                    // both steps pass.
                    this.SetKeys();

                    if (this.ValidateInput(false) == true)
                    {
                        Kernel.UIService.ShowMessage(MsgResources.ValidationSuccessful);
                        return;
                    }
                }

                // This is reached after any failure; the reader's last error, if set, is shown in
                // addition to any message ValidateInput may already have shown.
                if (reader.LastError != null)
                {
                    Kernel.UIService.ShowErrorMessage(reader.LastError.Message, false);
                }
            }
        }

        /// <summary>
        /// Fills the model from user settings for each flag that is on; unlike ObserveValue, it
        /// never clears fields for flags that are off.
        /// </summary>
        void SetKeys()
        {
            if (ConnectionModel.Credentials.UseMyAccountSettings)
            {
                this.ConnectionModel.Credentials.PleasantPasswordServerUserName = Kernel.DataSourceService.UserSettings.PleasantPasswordServerUserName;
                this.ConnectionModel.Credentials.PleasantPasswordServerPassword = Kernel.DataSourceService.UserSettings.PleasantPasswordServerPassword;
            }

            if (ConnectionModel.Credentials.UseMyAccountSettingsForHost)
            {
                this.ConnectionModel.Credentials.PleasantPasswordServerWebUrl = Kernel.DataSourceService.UserSettings.PleasantPasswordServerWebUrl;
                this.ConnectionModel.Credentials.PleasantPasswordServerPort = (int)Kernel.DataSourceService.UserSettings.PleasantPasswordServerPort;
            }
        }

        /// <summary>
        /// Stops at the first failing check and shows one error for it. When UseMyAccountSettings
        /// is on, the user-name and password checks are skipped, and an empty URL passes only when
        /// the host flag is on.
        /// </summary>
        bool ValidateInput(bool isFromButBrowseClick = false)
        {
            ///
            ///Return true if the credentials are valid to check.
            ///
            ///Check the url
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.PleasantPasswordServerWebUrl))
            {
                if (ConnectionModel.Credentials.UseMyAccountSettingsForHost == false)
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired, false);
                    return false;
                }
            }

            ///
            ///Check the username
            ///
            if (ConnectionModel.Credentials.UseMyAccountSettings == false)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Credentials.PleasantPasswordServerUserName))
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired, false);
                    return false;
                }
            }

            ///
            ///Check the password
            ///
            if (ConnectionModel.Credentials.UseMyAccountSettings == false)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Credentials.PleasantPasswordServerPassword))
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.ThePasswordIsRequired, false);
                    return false;
                }
            }

            if (isFromButBrowseClick)
                return true;

            ///
            ///Check the credential
            ///
            if (ConnectionModel.Credentials.PromptForCredential == false)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Credentials.PleasantPasswordServerCredentialID))
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.CredentialIsRequired, false);
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// The null checks make a repeated call harmless; each outlet is disposed of once and then
        /// set to null.
        /// </summary>
        void UnhookFromOutlets()
        {
            if (this.searchModeTabView != null)
            {
                this.searchModeTabView.Dispose();
                this.searchModeTabView = null;
            }
            if (this.entryTab != null)
            {
                this.entryTab.Dispose();
                this.entryTab = null;
            }
            if (this.folderTab != null)
            {
                this.folderTab.Dispose();
                this.folderTab = null;
            }
            if (this.credentialTab != null)
            {
                this.credentialTab.Dispose();
                this.credentialTab = null;
            }
            if (this.pvPassword != null)
            {
                this.pvPassword.Dispose();
                this.pvPassword = null;
            }
        }
    }
}
