/*
 * Edits the ScreenConnect part of a connection in a macOS settings view. AwakeFromNib binds the
 * password view to the model and registers three key-value observers, and ObserveValue keeps four
 * exported flags (LoginEnabled, SecureCodeSelected, ExtensionVersionSelected, HostColor) in step
 * with the model so nib bindings can enable or hide controls. The group and session combo boxes
 * are filled when they pop up, through GetServer, which connects to the ScreenConnect host and
 * caches the resulting server object. OnBeforeOKClick validates the fields and may connect to the
 * server, then blanks values that the chosen options make irrelevant. Release must remove the same
 * three observers that AwakeFromNib added.
 */
using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Utils;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.ConnectionTypes;
using Daldevel.RemoteDesktopManager.Business.Helpers.ScreenConnect;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Enums;
using Client;
using Client.Controls;
using RemoteDesktopManager.AddOn;
using Client.Scaffolds;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The attributes register the class under this name for nib loading and mark it as the editor
    /// for the ScreenConnect connection type descriptor.
    /// </summary>
    [Register("ScreenConnectConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(ScreenConnectConnectionTypeDescriptor))]
    public class ScreenConnectConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Cached server connection from the last successful GetServer call. Later calls reuse it
        /// only while the host and credentials match the ones it was made with.
        /// </summary>
        private ScreenConnectServer m_Server = null;
        /// <summary>
        /// Newline-joined host, user name, password, one-time-password flag and version value;
        /// GetServer compares it with a freshly built key to decide whether m_Server can be reused.
        /// </summary>
        private string m_ServerKey = null;
        /// <summary>
        /// These key strings must equal the Export names of the properties below, because the
        /// setters pass them to WillChangeValue and DidChangeValue to notify bound controls.
        /// </summary>
        const string loginEnabledKey = "loginEnabled";
        const string extensionVersionSelectedKey = "extensionVersionSelected";
        const string secureCodeSelectedKey = "secureCodeSelected";
        bool extensionVersionSelected = false;
        const string hostColorKey = "hostColor";
        /// <summary>
        /// Starts as the normal label color; GetServer sets it to red when the host does not parse
        /// as a URI, and ValidateConnectionFields reads it.
        /// </summary>
        NSColor hostColor = NSColor.LabelColor;
        /// <summary>
        /// Defaults to true until AwakeFromNib computes it from the credential source mode.
        /// </summary>
        bool loginEnabled = true;
        bool secureCodeSelected = false;
        public ScreenConnectConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ScreenConnectConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named "ScreenConnectConnectionSettingsView" from the main bundle.
        /// </summary>
        public ScreenConnectConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "ScreenConnectConnectionSettingsView", NSBundle.MainBundle)
        {
        }

        [Outlet]
        NSComboBox cbGroupNames { get; set; }

        [Outlet]
        NSComboBox cbSessionNames { get; set; }

        [Outlet]
        RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// Each outlet is null-checked and then cleared, so a second call does nothing.
        /// </summary>
        private void OutletsDispose()
        {
            if (this.pvPassword != null)
            {
                this.pvPassword.Dispose();
                this.pvPassword = null;
            }
            if (this.cbSessionNames != null)
            {
                this.cbSessionNames.Dispose();
                this.cbSessionNames = null;
            }
            if (this.cbGroupNames != null)
            {
                this.cbGroupNames.Dispose();
                this.cbGroupNames = null;
            }
        }

        /// <summary>
        /// Hides the base View with a typed cast; if the loaded view is another type the cast
        /// throws.
        /// </summary>
        public new ScreenConnectConnectionSettingsView View
        {
            get { return (ScreenConnectConnectionSettingsView)base.View; }
        }

        /// <summary>
        /// True when the connection's version is Version15only, or when it is Inherit and the
        /// global option is Version15only; OnBeforeOKClick clears GroupFilter when it is false.
        /// </summary>
        [Export("extensionVersionSelected")]
        bool ExtensionVersionSelected
        {
            get { return this.extensionVersionSelected; }
            set
            {
                this.WillChangeValue(extensionVersionSelectedKey);
                this.extensionVersionSelected = value;
                this.DidChangeValue(extensionVersionSelectedKey);
            }
        }

        /// <summary>
        /// Bound color of the host field; red marks a host that failed URI parsing.
        /// </summary>
        [Export("hostColor")]
        NSColor HostColor
        {
            get { return this.hostColor; }
            set
            {
                this.WillChangeValue(hostColorKey);
                this.hostColor = value;
                this.DidChangeValue(hostColorKey);
            }
        }


        /// <summary>
        /// True only when the credential source mode is Inherit; then the user name and password on
        /// this screen are used and validated, otherwise credentials come from ExtractCredentials
        /// and these fields are blanked on OK.
        /// </summary>
        [Export("loginEnabled")]
        bool LoginEnabled
        {
            get { return this.loginEnabled; }
            set
            {
                this.WillChangeValue(loginEnabledKey);
                this.loginEnabled = value;
                this.DidChangeValue(loginEnabledKey);
            }
        }

        /// <summary>
        /// True when the session type is Access, the type that needs a secure code.
        /// </summary>
        [Export("secureCodeSelected")]
        bool SecureCodeSelected
        {
            get { return this.secureCodeSelected; }
            set
            {
                this.WillChangeValue(secureCodeSelectedKey);
                this.secureCodeSelected = value;
                this.DidChangeValue(secureCodeSelectedKey);
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The lists are filled at pop-up time, not here, because filling them needs a server
            // connection and current credentials.
            this.cbSessionNames.WillPopUp += ComboboxSessionNames_WillPopUp;

            this.cbGroupNames.WillPopUp += CbGroupNames_WillPopUp;

            // The option and toggle buttons appear only when the editor is editable and settings
            // are enabled.
            this.pvPassword.ShowOptionButton = this.IsEditable && this.EnableSettings;
            this.pvPassword.ShowToggleButton = this.IsEditable && this.EnableSettings;

            this.pvPassword.TextField.Bind(new NSString("value2"), this.ConnectionModel.ScreenConnect, "Password", ObjectHelper.NSDictionaryEmpty);
            // Editable is bound through the negating transformer, so the password field is
            // read-only while AlwaysAskForPassword is true.
            this.pvPassword.Bind(new NSString("editable"), this.ConnectionModel.ScreenConnect, "AlwaysAskForPassword", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            // Both the view and its text field follow LoginEnabled, so the password cannot be
            // typed when credentials come from elsewhere.
            this.pvPassword.Bind(new NSString("enabled"), this, loginEnabledKey, ObjectHelper.NSDictionaryEmpty);
            this.pvPassword.TextField.Bind(new NSString("enabled"), this, loginEnabledKey, ObjectHelper.NSDictionaryEmpty);
            this.pvPassword.Bind(new NSString("editing"), this.ConnectionModel, "CredentialConnection", ObjectHelper.NSDictionaryEmpty);

            // Registered with only the New option, so no notification arrives for the current
            // value; the line after each registration computes the starting flag directly.
            this.ConnectionModel.AddObserver(this, "CredentialSourceModeValue", NSKeyValueObservingOptions.New, IntPtr.Zero);
            // Example: a null mode gives false; a mode of Inherit gives true; any other mode gives
            // false.
            this.LoginEnabled  = (this.ConnectionModel.CredentialSourceModeValue != null && this.ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceModeEnum.Inherit);

            this.ConnectionModel.ScreenConnect.AddObserver(this, "SessionTypeValue", NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.SecureCodeSelected = this.ConnectionModel.ScreenConnect.SessionTypeValue.Value == (int)ScreenConnectSessionType.Access;

            this.ConnectionModel.ScreenConnect.AddObserver(this, "VersionValue", NSKeyValueObservingOptions.New, IntPtr.Zero);
            // Example: VersionValue Inherit with the global option Version15only gives true;
            // Inherit with any other global option gives false.
            this.ExtensionVersionSelected = this.ConnectionModel.ScreenConnect.VersionValue.Value == (int)ScreenConnectVersion.Version15only ||
                (Kernel.OptionService.ScreenConnectVersion == ScreenConnectVersion.Version15only && this.ConnectionModel.ScreenConnect.VersionValue.Value == (int)ScreenConnectVersion.Inherit);
        }

        /// <summary>
        /// Recomputes the matching flag from the new value in the change dictionary, using the same
        /// rules as AwakeFromNib; a null or non-EnumValueModel new value yields false.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
        {
            if (control == this.ConnectionModel)
            {
                if (keyPath == "CredentialSourceModeValue")
                {
                    var credMode = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    this.LoginEnabled = credMode != null && credMode.Value == (int)CredentialSourceModeEnum.Inherit;
                    return;
                }
            }

            if (control == this.ConnectionModel.ScreenConnect)
            {
                if (keyPath == "SessionTypeValue")
                {
                    var sessionType = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    this.SecureCodeSelected = sessionType != null && sessionType.Value == (int)ScreenConnectSessionType.Access;
                    return;
                }
            }

            if (control == this.ConnectionModel.ScreenConnect)
            {
                if (keyPath == "VersionValue")
                {
                    var version = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    // The global option is read at notification time, so the result reflects the
                    // option as it is when VersionValue changes.
                    this.ExtensionVersionSelected = version != null && (version.Value == (int)ScreenConnectVersion.Version15only ||
                                   (Kernel.OptionService.ScreenConnectVersion == ScreenConnectVersion.Version15only && version.Value == (int)ScreenConnectVersion.Inherit));
                    return;
                }
            }

            // Key paths and objects not handled above go to the base class.
            base.ObserveValue(keyPath, control, change, context);
        }

        /// <summary>
        /// Any false from the base check, field validation or email validation is returned before
        /// anything is cleared; only after all pass are options-dependent fields blanked so the
        /// saved connection keeps no stale values.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (!this.ValidateConnectionFields())
            {
                return false;
            }
            if (!this.ValidateInvitationEmails())
            {
                return false;
            }
            // When the session is asked for at connect time, the stored machine name and
            // invitation emails are dropped.
            if (this.ConnectionModel.ScreenConnect.AlwaysAskForSession)
            {
                this.ConnectionModel.ScreenConnect.SessionMachineName = string.Empty;
                this.ConnectionModel.ScreenConnect.InvitationEmailFormatted = string.Empty;
            }
            if (!this.LoginEnabled)
            {
                this.ConnectionModel.ScreenConnect.UserName = string.Empty;
            }
            // The password is not stored when credentials come from elsewhere or when it is asked
            // for at connect time.
            if ((!this.LoginEnabled) || this.ConnectionModel.ScreenConnect.AlwaysAskForPassword)
            {
                this.ConnectionModel.ScreenConnect.Password = string.Empty;
            }
            // The secure code is kept only for an auto-created session that is neither asked for
            // at connect time nor used as a filter.
            if (!this.ConnectionModel.ScreenConnect.AutoCreateSession || this.ConnectionModel.ScreenConnect.AlwaysAskForSession || this.ConnectionModel.ScreenConnect.SessionNameAsFilter)
            {
                this.ConnectionModel.ScreenConnect.SecureCode = string.Empty;
            }
            if (!this.ExtensionVersionSelected)
            {
                this.ConnectionModel.ScreenConnect.GroupFilter = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// The observers are removed only when the base release succeeds; if it returns false they
        /// stay registered.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }
            this.ConnectionModel.RemoveObserver(this, "CredentialSourceModeValue", IntPtr.Zero);
            this.ConnectionModel.ScreenConnect.RemoveObserver(this, "SessionTypeValue", IntPtr.Zero);
            this.ConnectionModel.ScreenConnect.RemoveObserver(this, "VersionValue", IntPtr.Zero);
            return true;
        }
        /// <summary>
        /// Checks in order: user name, password unless asked at connect time, session name for new
        /// connections unless asked, then a server check; the first failure shows its message and
        /// returns false.
        /// </summary>
        private bool ValidateConnectionFields()
        {
            if (this.LoginEnabled)
            {
                if (string.IsNullOrEmpty(this.ConnectionModel.ScreenConnect.UserName))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                    return false;
                }
            }
            if (this.LoginEnabled)
            {
                if (string.IsNullOrEmpty(this.ConnectionModel.ScreenConnect.Password))
                {
                    if (!this.ConnectionModel.ScreenConnect.AlwaysAskForPassword)
                    {
                        Kernel.UIService.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
                        return false;
                    }
                }
            }
            if (string.IsNullOrEmpty(this.ConnectionModel.ScreenConnect.SessionMachineName))
            {
                if (this.ConnectionEditMode == ConnectionEditMode.New)
                {
                    if (!this.ConnectionModel.ScreenConnect.AlwaysAskForSession)
                    {
                        Kernel.UIService.ShowValidationMessage(MsgResources.SessionNameIsRequired);
                        return false;
                    }
                }
            }

            // This branch can open a login sheet and make a network connection during OK;
            // GetServer's cache avoids reconnecting when host and credentials are unchanged.
            if ((!this.ConnectionModel.ScreenConnect.AlwaysAskForSession) && this.LoginEnabled)
            {
                var server = this.GetServer();
                // GetServer sets the host color to red and shows no message when the host does not
                // parse, so the red field is the only feedback for that failure.
                if (this.hostColor == NSColor.Red)
                {
                    return false;
                }
                if (server == null)
                {
                    return false;
                }
                // Secure code and invitation email are required only by servers reporting a
                // version above 2.
                if (server.ServerVersion > 2)
                {
                    // AlwaysAskForSession is already false inside this branch, so this reduces to
                    // AutoCreateSession being on and SessionNameAsFilter being off.
                    var requireSessionInfo = this.ConnectionModel.ScreenConnect.AutoCreateSession && (!this.ConnectionModel.ScreenConnect.AlwaysAskForSession) &&
                                             !this.ConnectionModel.ScreenConnect.SessionNameAsFilter;
                    if (requireSessionInfo)
                    {
                        // Access sessions need a secure code; Support sessions need an invitation
                        // email.
                        if (this.ConnectionModel.ScreenConnect.SessionTypeValue.Value == (int)ScreenConnectSessionType.Access)
                        {
                            if (string.IsNullOrEmpty(this.ConnectionModel.ScreenConnect.SecureCode))
                            {
                                Kernel.UIService.ShowValidationMessage(MsgResources.ASecureCodeIsRequired);
                                return false;
                            }
                        }
                    }
                    if (requireSessionInfo)
                    {
                        if (this.ConnectionModel.ScreenConnect.SessionTypeValue.Value == (int)ScreenConnectSessionType.Support)
                        {
                            if (string.IsNullOrEmpty(this.ConnectionModel.ScreenConnect.InvitationEmail))
                            {
                                Kernel.UIService.ShowValidationMessage(MsgResources.AnInvitationEmailIsRequired);
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Builds credentials the same way GetServer does and checks them before filling the list;
        /// a null result from ExtractCredentials returns without any message.
        /// </summary>
        private void CbGroupNames_WillPopUp(object sender, EventArgs e)
        {
            CredentialInfo credential = new CredentialInfo();

            if (this.LoginEnabled)
            {
                credential.UserName = this.ConnectionModel.ScreenConnect.UserName;
                credential.Password = this.ConnectionModel.ScreenConnect.Password;
            }
            else
            {
                credential = Kernel.ConnectionService.ExtractCredentials(this.ConnectionModel.Connection, true, true);
                if (credential == null)
                {
                    return; // silently fail
                }
            }

            // && binds tighter than ||, so an empty password counts only when AlwaysAskForPassword
            // is off. Example: host and user set, empty password, AlwaysAskForPassword on: the
            // list is filled.
            if (string.IsNullOrEmpty(this.ConnectionModel.ScreenConnect.Host) ||
                string.IsNullOrEmpty(credential.UserName) ||
                (!this.ConnectionModel.ScreenConnect.AlwaysAskForPassword) &&
                string.IsNullOrEmpty(credential.Password))
            {
                Kernel.UIService.ShowMessage(MsgResources.HostUsernameAndPasswordAreRequired);
                return;
            }

            // FillGroupNames calls GetServer, which derives the credentials again on its own.
            this.FillGroupNames();
        }

        /// <summary>
        /// Same credential gathering and precheck as the group list, followed by a session list
        /// fill.
        /// </summary>
        private void ComboboxSessionNames_WillPopUp(object sender, EventArgs e)
        {
            CredentialInfo credential = new CredentialInfo();

            if (this.LoginEnabled)
            {
                credential.UserName = this.ConnectionModel.ScreenConnect.UserName;
                credential.Password = this.ConnectionModel.ScreenConnect.Password;
            }
            else
            {
                credential = Kernel.ConnectionService.ExtractCredentials(this.ConnectionModel.Connection, true, true);
                if (credential == null)
                {
                    return; // silently fail
                }
            }

            if (string.IsNullOrEmpty(this.ConnectionModel.ScreenConnect.Host) ||
                string.IsNullOrEmpty(credential.UserName) ||
                (!this.ConnectionModel.ScreenConnect.AlwaysAskForPassword) &&
                string.IsNullOrEmpty(credential.Password))
            {
                Kernel.UIService.ShowMessage(MsgResources.HostUsernameAndPasswordAreRequired);
                return;
            }

            this.FillSessionNames();
        }

        /// <summary>
        /// Returns null when the host does not parse, when credentials cannot be extracted, when
        /// the login sheet is cancelled, when the connection fails, or when the server reports
        /// version 0.
        /// </summary>
        private ScreenConnectServer GetServer()
        {
            try
            {
                var uri = new Uri(this.ConnectionModel.ScreenConnect.Host);
                var uriStr = $"{uri.Scheme}://{uri.Authority}";
                if (uriStr.ToUpper() != this.ConnectionModel.ScreenConnect.Host.ToUpper())
                {
                    // Declining keeps the shortened URL as the new host; confirming keeps the host
                    // as typed.
                    if (!Kernel.UIService.ShowConfirmationMessage(MsgResources.ThisScreenConnectURLIsNotStandardDoYouWantToKeepIt, false, System.Windows.Forms.MessageBoxIcon.Question))
                    {
                        this.ConnectionModel.ScreenConnect.Host = uriStr;
                    }
                }
                // Reached only after a successful parse, which resets a previous red color.
                this.HostColor = NSColor.LabelColor;
            }
            catch (Exception)
            {
                this.HostColor = NSColor.Red;
                return null;
            }
            CredentialInfo credential = new CredentialInfo();
            if (this.LoginEnabled)
            {
                credential.UserName = this.ConnectionModel.ScreenConnect.UserName;
                credential.Password = this.ConnectionModel.ScreenConnect.Password;
            }
            else
            {
                credential = Kernel.ConnectionService.ExtractCredentials(this.ConnectionModel.Connection, true, true);
                if (credential == null)
                {
                    return null;
                }
            }

            // The key is built from stored credentials before any login sheet, so a password typed
            // in the sheet is not part of it and a later call with the same key reuses the server
            // without prompting.
            var serverKey = string.Join("\n", this.ConnectionModel.ScreenConnect.Host, credential.UserName, credential.Password,
                                        this.ConnectionModel.ScreenConnect.UseOneTimePassword, this.ConnectionModel.ScreenConnect.VersionValue.Value);
            if (this.m_Server != null && serverKey == this.m_ServerKey)
            {
                return this.m_Server;
            }
            // Cleared before reconnecting so a failed attempt leaves no server from older
            // settings.
            this.m_Server = null;

            String username = credential.UserName;
            String password = credential.Password;
            // The sheet is prefilled with the stored user name; the name and password it returns
            // replace the stored ones for this connection only.
            if (this.ConnectionModel.ScreenConnect.AlwaysAskForPassword)
            {
                var loginController = new ScreenConnectLoginViewController(false)
                {
                    LoginName = this.ConnectionModel.ScreenConnect.UserName
                };
                
                var res = DialogHelper.RunSheetForController(loginController);
                if (res != System.Windows.Forms.DialogResult.OK)
                {
                    return null; // canceled operation
                }
                username = loginController.LoginName;
                password = loginController.Password;
            }

            this.m_Server = ScreenConnectHelper.ConnectServer(this.ConnectionModel.ScreenConnect.Host, username, password,
                                                            this.ConnectionModel.ScreenConnect.UseOneTimePassword,
                                                            (ScreenConnectVersion)this.ConnectionModel.ScreenConnect.VersionValue.Value);
            // The key is stored even when the connection fails; since m_Server is then null, the
            // cache check fails and the next call tries again.
            this.m_ServerKey = serverKey;

            if (this.m_Server == null)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.UnableToConnectToTheServerPleaseVerifyHostUserNameAndPassword);
                return null;
            }

            // A connection that reports version 0 is not kept in m_Server, so later calls
            // connect again.
            if (this.m_Server.ServerVersion == 0)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.ServerConnectedSuccessfullyButUnableToRetrieveServerInformations);
                this.m_Server = null;
                return null;
            }

            return this.m_Server;
        }

        /// <summary>
        /// Empty input passes; otherwise each separated part is trimmed, blank parts are skipped,
        /// and the first invalid address is shown in an error and stops the check.
        /// </summary>
        private bool ValidateInvitationEmails()
        {
            if (string.IsNullOrEmpty(this.ConnectionModel.ScreenConnect.InvitationEmail))
            {
                return true;
            }
            var emails = this.ConnectionModel.ScreenConnect.InvitationEmail.Split(new char[] { Constants.ScreenConnectEmailSeparator });

            foreach (var email in emails)
            {
                var trimmedEmail = email.Trim();

                if (!string.IsNullOrEmpty(trimmedEmail))
                {
                    if (!ValidationHelper.IsValidEmail(trimmedEmail))
                    {
                        Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.TheEmailXIsNotValid, trimmedEmail));
                        return false;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// The list is emptied first, so any early return leaves it empty or partly filled.
        /// </summary>
        private void FillSessionNames()
        {
            this.cbSessionNames.RemoveAll();

            var server = this.GetServer();
            if (server == null)
            {
                return;
            }

            // Same rule as ExtensionVersionSelected, recomputed from the model here.
            var extensionVersionSelected = this.ConnectionModel.ScreenConnect.VersionValue.Value == (int)ScreenConnectVersion.Version15only ||
                (Kernel.OptionService.ScreenConnectVersion == ScreenConnectVersion.Version15only && this.ConnectionModel.ScreenConnect.VersionValue.Value == (int)ScreenConnectVersion.Inherit);

            // Servers at version 5 or above are listed through the V5 call, which needs the
            // extension version and applies the model's GroupFilter.
            if (server.ServerVersion >= 5)
            {
                if (!extensionVersionSelected)
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.PleaseMakeSureToChooseTheExtensionVersion);
                    return;
                }
                var sessions = ScreenConnectHelper.GetSessionsListV5(server, string.Empty, this.ConnectionModel.ScreenConnect.GroupFilter, false,
                        ScreenConnectHelper.GetUserDisplayName(this.ConnectionModel.Connection.ScreenConnect.UserDisplayName));
                foreach (var session in sessions)
                {
                    if (session == null)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(session.SessionName))
                    {
                        continue;
                    }
                    this.cbSessionNames.Add(new NSString(session.SessionName));
                }

                return;
            }


            // Older servers are listed by category: guest, then support only above version 2, then
            // meeting; a null list at any stage returns and skips later categories. Example:
            // version 2 lists guest then meeting; version 3 or 4 lists all three.
            var sessionsList = ScreenConnectHelper.GetSessionsList(server, "guest");
            if (sessionsList == null)
            {
                return;
            }

            foreach (var session in sessionsList)
            {
                if (session == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(session.SessionName))
                {
                    continue;
                }
                this.cbSessionNames.Add(new NSString(session.SessionName));
            }

            if (server.ServerVersion > 2)
            {
                sessionsList = ScreenConnectHelper.GetSessionsList(server, "support");
                if (sessionsList == null)
                {
                    return;
                }
                foreach (var session in sessionsList)
                {
                    if (session == null)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(session.SessionName))
                    {
                        continue;
                    }
                    this.cbSessionNames.Add(new NSString(session.SessionName));
                }
            }

            sessionsList = ScreenConnectHelper.GetSessionsList(server, "meeting");
            if (sessionsList == null)
            {
                return;
            }
            foreach (var session in sessionsList)
            {
                if (session == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(session.SessionName))
                {
                    continue;
                }
                this.cbSessionNames.Add(new NSString(session.SessionName));
            }
        }

        /// <summary>
        /// Groups exist only for servers at version 5 or above with the extension version chosen;
        /// otherwise an error is shown and the list stays empty.
        /// </summary>
        private void FillGroupNames()
        {
            this.cbGroupNames.RemoveAll();
            var server = this.GetServer();
            if (server == null)
            {
                return;
            }

            var extensionVersionSelected = this.ConnectionModel.ScreenConnect.VersionValue.Value == (int)ScreenConnectVersion.Version15only ||
                (Kernel.OptionService.ScreenConnectVersion == ScreenConnectVersion.Version15only && this.ConnectionModel.ScreenConnect.VersionValue.Value == (int)ScreenConnectVersion.Inherit);

            if (server.ServerVersion < 5)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.ThisIsOnlySupportedWithScreenConnectVersion5OrLater);
                return;
            }

            if (!extensionVersionSelected)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.PleaseMakeSureToChooseTheExtensionVersion);
                return;
            }
            var groups = ScreenConnectHelper.GetGroupsListV5(server);

            foreach (var group in groups)
            {
                // Empty or null group names are skipped.
                if (string.IsNullOrEmpty(group))
                {
                    continue;
                }
                this.cbGroupNames.Add(new NSString(group));
            }
        }
    }
}
