/*
 * Runs the macOS settings panel for a ScreenConnect connection entry. It keeps three view flags in
 * step with the connection model through key-value observing, and checks the user's input before
 * the dialog is accepted. AwakeFromNib sets up the password control bindings and the observers.
 * ObserveValue then refreshes LoginEnabled, SecureCodeSelected and ExtensionVersionSelected as the
 * model changes, and Release removes the same three observers. OnBeforeOKClick checks credentials,
 * the session name, the server and the invitation emails, then blanks the fields that the chosen
 * options leave unused. The session and group combo boxes are filled just before they pop up,
 * through a server connection cached per host and credential set.
 */
using AppKit;
using System;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Helpers.ScreenConnect;
using Daldevel.RemoteDesktopManager.Properties;
using System.Linq;
using Client;
using Client.Controls;
using System.Windows.Forms;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Registered with the Objective-C runtime under this name so the nib can create it, and marked
	/// as the editor for ScreenConnectConnectionTypeDescriptor.
	/// </summary>
	[Register("ScreenConnectConnectionSettingsViewController")]
	[EditorForTypeDescriptor (typeof(ScreenConnectConnectionTypeDescriptor))]
	public class ScreenConnectConnectionSettingsViewController : BaseSettingsViewController
	{
        public ScreenConnectConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public ScreenConnectConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads its view from the nib named ScreenConnectConnectionSettingsView in the main
		/// bundle.
		/// </summary>
		public ScreenConnectConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "ScreenConnectConnectionSettingsView", NSBundle.MainBundle)
		{
		}

		public new ScreenConnectConnectionSettingsView View 
		{
			get { return (ScreenConnectConnectionSettingsView)base.View; }	
		}

        /// <summary>
        /// Holds true when the connection uses ScreenConnectVersion.v1, either stored directly or
        /// taken from the application-wide option when the stored value is 0. The property is
        /// exported so the view can bind to it.
        /// </summary>
        private bool extensionVersionSelected;
        [Export("extensionVersionSelected")]
        private bool ExtensionVersionSelected
        { 
            get
            { 
                return this.extensionVersionSelected; 
            }
            set 
            {
                // WillChangeValue and DidChangeValue bracket the assignment so that bound controls
                // refresh; writing the backing field directly would leave them stale.
                WillChangeValue("extensionVersionSelected");
                extensionVersionSelected = value;
                DidChangeValue("extensionVersionSelected");
            }
        }

        /// <summary>
        /// Cached result of the last successful server connection; later checks reuse it only while
        /// the host and credentials match the ones it was made with.
        /// </summary>
        private ScreenConnectServer serverInfos;
        /// <summary>
        /// Newline-joined host, user name, password, one-time-password flag and version value from
        /// the last connection attempt; VerifyScreenConnectHost compares it with a freshly built
        /// key to decide whether serverInfos can be reused.
        /// </summary>
        private string serverKey;
        /// <summary>
        /// Holds true while the session type is Existing. Exported so the view can bind to it.
        /// </summary>
        private bool secureCodeSelected;
        [Export("secureCodeSelected")]
        private bool SecureCodeSelected
        {
            get
            {
                return this.secureCodeSelected;
            }
            set 
            {
                WillChangeValue("secureCodeSelected");
                secureCodeSelected = value;
                DidChangeValue("secureCodeSelected");
            }
        }

        /// <summary>
        /// Text colour for the host field. VerifyScreenConnectHost sets it to red when the host
        /// cannot be parsed as a URI, and VerifyPassword treats red as a failed host check.
        /// </summary>
        private NSColor hostColor = NSColor.LabelColor;
        [Export("hostColor")]
        private NSColor HostColor
        {
            get
            {
                return this.hostColor;
            }
            set 
            {
                WillChangeValue("hostColor");
                hostColor = value;
                DidChangeValue("hostColor");
            }
        }

        /// <summary>
        /// Holds true only when the credential source mode is Local. It decides whether the user
        /// name and password are checked, whose credentials are used for server queries, and
        /// whether those fields are kept on OK.
        /// </summary>
        bool loginEnabled = true;
        [Export("loginEnabled")]
        bool LoginEnabled
        {
            get
            {
                return this.loginEnabled;
            }
            set
            {
                WillChangeValue("loginEnabled");
                loginEnabled = value;
                DidChangeValue("loginEnabled");
            }
        }

        public override void AwakeFromNib()
		{
			base.AwakeFromNib();
            // The combo boxes are filled only when they are about to open, so the server is
            // contacted only on demand.
            cbSessionNames.WillPopUp += CbSessionNames_WillPopUp;
            cbGroupNames.WillPopUp += CbGroupNames_WillPopUp;                
            // The password option and toggle buttons appear only when the panel is editable and
            // settings are enabled.
            pvPassword.ShowOptionButton = IsEditable && EnableSettings;
            pvPassword.ShowToggleButton = IsEditable && EnableSettings;
            // The password text is bound to the ScreenConnect password, and the field is enabled
            // only when GetLocalPassword is false (negation transformer). Its usedBy, tooltip and
            // example value come from loginEnabled, PasswordTooltip and the connection's Username.
            pvPassword.TextField.Bind(new NSString("value"), ConnectionModel.ScreenConnect, "Password", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("enabled"), ConnectionModel.ScreenConnect, "GetLocalPassword", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            pvPassword.Bind(new NSString("usedBy"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            pvPassword.TextField.Bind(new NSString("valueTooltip"), this, "PasswordTooltip", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("exampleValue"), ConnectionModel, "Username", ObjectHelper.NSDictionaryEmpty);

            // Each observer added here must be removed in Release. The initial flag values are
            // computed right away because the New option sends no notification for the current
            // value.
            ConnectionModel.AddObserver(this, "CredentialSourceModeValue", NSKeyValueObservingOptions.New, IntPtr.Zero);            
            // A null credential source mode counts as not Local, so login stays disabled.
            LoginEnabled = (ConnectionModel.CredentialSourceModeValue != null) && (ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.Local);

            ConnectionModel.ScreenConnect.AddObserver(this, new NSString("SessionTypeValue"), NSKeyValueObservingOptions.New, IntPtr.Zero);
            SecureCodeSelected = ConnectionModel.ScreenConnect.SessionTypeValue.Value == (int)ScreenConnectSessionType.Existing;

            ConnectionModel.ScreenConnect.AddObserver(this, new NSString("VersionValue"), NSKeyValueObservingOptions.New, IntPtr.Zero);
            // Example: a stored VersionValue of 0 with the global option set to v1 gives true; a
            // stored v1 gives true whatever the global option is.
            ExtensionVersionSelected = ConnectionModel.ScreenConnect.VersionValue.Value == (int)ScreenConnectVersion.v1 || (Kernel.OptionService.ScreenConnectVersion == ScreenConnectVersion.v1 && ConnectionModel.ScreenConnect.VersionValue.Value == 0);
        }
        
        /// <summary>
        /// Matches each notification by observed object and key path, updates the matching flag
        /// from the new value and returns. Anything unmatched is passed to the base class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
        {
            if (control == ConnectionModel)
            {
                if ((string)keyPath == "CredentialSourceModeValue")
                {
                    // The new value is read from the change dictionary as an EnumValueModel; if it
                    // is null or of another type, the flag becomes false.
                    var internalValue = change[AppkitConstants.NSKeyValueChangeNewKey] as Client.Scaffolds.EnumValueModel;                    
                    LoginEnabled = (internalValue != null) && (internalValue.Value == (int)CredentialSourceMode.Local);
                    return;
                }                            
            }
            
            if (control == ConnectionModel.ScreenConnect)
            {
                if ((string)keyPath == "SessionTypeValue")
                {
                    var internalValue = change[AppkitConstants.NSKeyValueChangeNewKey] as Client.Scaffolds.EnumValueModel;
                    SecureCodeSelected = (internalValue != null) && (internalValue.Value == (int)ScreenConnectSessionType.Existing);
                    return;
                }
            }

            if (control == ConnectionModel.ScreenConnect)
            {
                if ((string)keyPath == "VersionValue")
                {
                    var internalValue = change[AppkitConstants.NSKeyValueChangeNewKey] as Client.Scaffolds.EnumValueModel;
                    // For the version flag, a null value gives false; otherwise the same
                    // v1-or-fallback-to-0 rule as in AwakeFromNib applies.
                    ExtensionVersionSelected = (internalValue != null) && (internalValue.Value == (int)ScreenConnectVersion.v1 || (Kernel.OptionService.ScreenConnectVersion == ScreenConnectVersion.v1 && internalValue.Value == 0));
                    return;
                }
            }

            base.ObserveValue(keyPath, control, change, context);
        }

        /// <summary>
        /// The base checks, the credential, session and server checks, and the email check run in
        /// that order, and the first failure returns false so the dialog stays open. Only after all
        /// of them pass are the unused fields blanked before saving.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
			{
				return false;
			}

            if (!VerifyPassword())
            {
                return false;
            }

            if (!VerifyInvitationEmail())
            {
                return false;
            }

            // When the session is asked for at each launch, no machine name or formatted
            // invitation email is kept.
            if (ConnectionModel.ScreenConnect.AlwaysAskForSession)
            {
                ConnectionModel.ScreenConnect.SessionMachineName = string.Empty;
                ConnectionModel.ScreenConnect.InvitationEmailFormatted = string.Empty;
            }

            if (!this.LoginEnabled)
            {
                ConnectionModel.ScreenConnect.UserName = string.Empty;
            }

            // The password is dropped when the credentials are not local or when it is asked for
            // each time, so it is not stored with the entry.
            if (!this.LoginEnabled || ConnectionModel.ScreenConnect.AlwaysAskForPassword)
            {
                ConnectionModel.ScreenConnect.Password = string.Empty;
            }

            // A secure code is kept only for an auto-created session with a fixed session name
            // that is not used as a filter.
            if (!ConnectionModel.ScreenConnect.AutoCreateSession || ConnectionModel.ScreenConnect.AlwaysAskForSession || ConnectionModel.ScreenConnect.SessionNameAsFilter)
            {
                ConnectionModel.ScreenConnect.SecureCode = string.Empty;
            }

            // The group filter applies only to the extension version, so it is cleared for other
            // versions.
            if (!ExtensionVersionSelected)
            {
                ConnectionModel.ScreenConnect.GroupFilter = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Removes the three observers added in AwakeFromNib, but only when the base release
        /// succeeds.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            ConnectionModel.RemoveObserver(this, "CredentialSourceModeValue", IntPtr.Zero);
            ConnectionModel.ScreenConnect.RemoveObserver(this, "SessionTypeValue", IntPtr.Zero);
            ConnectionModel.ScreenConnect.RemoveObserver(this, "VersionValue", IntPtr.Zero);
            return true;
        }

        /// <summary>
        /// Requires a user name, and a password unless it is asked each time, when credentials are
        /// local. It requires a session name for new entries unless the session is asked at launch.
        /// It then contacts the server and applies checks that depend on the server version.
        /// </summary>
        private bool VerifyPassword()
        {
            if (LoginEnabled)
            {
                if (string.IsNullOrEmpty(ConnectionModel.ScreenConnect.UserName))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                    return false;
                }
            }

            if (LoginEnabled)
            {
                if (string.IsNullOrEmpty(ConnectionModel.ScreenConnect.Password))
                {
                    if (!ConnectionModel.ScreenConnect.AlwaysAskForPassword)
                    {
                        Kernel.UIService.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
                        return false;
                    }
                }
            }

            // Existing entries may be saved without a session machine name; the rule applies only
            // in New edit mode.
            if (string.IsNullOrEmpty(ConnectionModel.ScreenConnect.SessionMachineName))
            {
                if (this.ConnectionEditMode == ConnectionEditMode.New)
                {
                    if (!ConnectionModel.ScreenConnect.AlwaysAskForSession)
                    {
                        Kernel.UIService.ShowValidationMessage(MsgResources.SessionNameIsRequired);
                        return false;
                    }
                }
            }

            // The server is contacted only when the session is fixed and credentials are local.
            // This may open a login sheet when the password is asked each time.
            if (!ConnectionModel.ScreenConnect.AlwaysAskForSession && LoginEnabled)
            {
                ScreenConnectServer serverInfo = this.VerifyScreenConnectHost();

                // A red host colour means the host URI could not be parsed.
                if (hostColor == NSColor.Red)
                {
                    return false;
                }

                if (serverInfo == null)
                {
                    return false;
                }

                // For servers above version 2 with an auto-created, fixed session, an Existing
                // session needs a secure code and a New session needs an invitation email.
                if (serverInfo.ServerVersion > 2)
                {
                    if (ConnectionModel.ScreenConnect.AutoCreateSession && !ConnectionModel.ScreenConnect.AlwaysAskForSession && !ConnectionModel.ScreenConnect.SessionNameAsFilter)
                    {
                        if (ConnectionModel.ScreenConnect.SessionTypeValue.Value == (int)ScreenConnectSessionType.Existing)
                        {
                            if (string.IsNullOrEmpty(ConnectionModel.ScreenConnect.SecureCode))
                            {
                                Kernel.UIService.ShowValidationMessage(MsgResources.ASecureCodeIsRequired);
                                return false;
                            }
                        }
                    }
                    if (ConnectionModel.ScreenConnect.AutoCreateSession && !ConnectionModel.ScreenConnect.AlwaysAskForSession && !ConnectionModel.ScreenConnect.SessionNameAsFilter)
                    {
                        if (ConnectionModel.ScreenConnect.SessionTypeValue.Value == (int)ScreenConnectSessionType.New)
                        {
                            if (string.IsNullOrEmpty(ConnectionModel.ScreenConnect.InvitationEmail))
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
        /// Checks that a host, a user name and, unless it is asked each time, a password are
        /// present before querying the server. Without local login, the credentials come from
        /// ExtractCredentials, and a null result ends the handler silently.
        /// </summary>
        private void CbGroupNames_WillPopUp(object sender, EventArgs e)
        {
            CredentialInfo creds = new CredentialInfo();

            if (LoginEnabled)
            {
                creds.UserName = ConnectionModel.ScreenConnect.UserName;
                creds.Password = ConnectionModel.ScreenConnect.Password;
            }
            else 
            {
                creds = Kernel.ConnectionService.ExtractCredentials(ConnectionModel.Connection, true, true);
                if (creds == null)
                {
                    return;
                }
            }

            if (string.IsNullOrEmpty(ConnectionModel.ScreenConnect.Host) || string.IsNullOrEmpty(creds.UserName) || (!ConnectionModel.ScreenConnect.AlwaysAskForPassword && string.IsNullOrEmpty(creds.Password)))
            {
                Kernel.UIService.ShowMessage(MsgResources.HostUsernameAndPasswordAreRequired);
                return;
            }

            FillGroupBox();
        }

        /// <summary>
        /// Applies the same credential check as the group handler before the session list is
        /// queried.
        /// </summary>
        private void CbSessionNames_WillPopUp(object sender, EventArgs e)
        {
            CredentialInfo creds = new CredentialInfo();

            if (LoginEnabled)
            {
                creds.UserName = ConnectionModel.ScreenConnect.UserName;
                creds.Password = ConnectionModel.ScreenConnect.Password;
            }
            else 
            {
                creds = Kernel.ConnectionService.ExtractCredentials(ConnectionModel.Connection, true, true);
                if (creds == null)
                {
                    return;
                }
            }

            if (string.IsNullOrEmpty(ConnectionModel.ScreenConnect.Host) || string.IsNullOrEmpty(creds.UserName) || (!ConnectionModel.ScreenConnect.AlwaysAskForPassword && string.IsNullOrEmpty(creds.Password)))
            {
                Kernel.UIService.ShowMessage(MsgResources.HostUsernameAndPasswordAreRequired);
                return;
            }

            FillSessionNamesBox();
        }

        /// <summary>
        /// Checks the host URI and offers to reduce it to scheme and authority. It then gets the
        /// credentials, reuses the cached server while the key matches, and otherwise connects. It
        /// returns null on any failure, after showing a message where the connection itself fails.
        /// </summary>
        private ScreenConnectServer VerifyScreenConnectHost()
        {
            try
            {
                Uri uri = new Uri(ConnectionModel.ScreenConnect.Host);
                string host = $"{uri.Scheme}://{uri.Authority}";

                // Change host only if different from lower and upper case;
                if (host.ToUpper() != ConnectionModel.ScreenConnect.Host.ToUpper())
                {
                    // Declining the confirmation replaces Host with the reduced URL; accepting
                    // keeps the URL as typed.
                    if (!Kernel.UIService.ShowConfirmationMessage(MsgResources.ThisScreenConnectURLIsNotStandardDoYouWantToKeepIt, false, MessageBoxIcon.Question))
                    {
                        ConnectionModel.ScreenConnect.Host = host;
                    }
                }

                HostColor = NSColor.LabelColor;
            }
            catch (Exception)
            {
                // Any exception from building the URI, such as an empty or relative host, marks
                // the host red and skips the connection.
                HostColor = NSColor.Red;
                return null;
            }

			string username;
			string password;

            CredentialInfo creds = new CredentialInfo();

            if (LoginEnabled)
            {
                creds.UserName = ConnectionModel.ScreenConnect.UserName;
                creds.Password = ConnectionModel.ScreenConnect.Password;
            }
            else 
            {
                creds = Kernel.ConnectionService.ExtractCredentials(ConnectionModel.Connection, true, true);
                if (creds == null)
                {
                    return null;
                }
            }

            var key = string.Join("\n", ConnectionModel.ScreenConnect.Host, creds.UserName, creds.Password,
                                  ConnectionModel.ScreenConnect.UseOneTimePassword, ConnectionModel.ScreenConnect.VersionValue.Value);
            if (this.serverInfos != null && key == this.serverKey)
            {
                return this.serverInfos;
            }
            // Clearing the cache first means a failed attempt never leaves an older server result
            // behind.
            this.serverInfos = null;

            username = creds.UserName;
            password = creds.Password;

            // When the password is asked each time, a login sheet supplies the name and password
            // actually sent; cancelling returns null without connecting. The cache key still uses
            // the model's credentials.
            if (ConnectionModel.ScreenConnect.AlwaysAskForPassword)
            {
                var loginVc = new ScreenConnectLoginViewController(false);
                loginVc.LoginName = ConnectionModel.ScreenConnect.UserName;

                if (DialogHelper.RunSheetForController(loginVc) != DialogResult.OK)
                {
                    return null;
                }

                username = loginVc.LoginName;
                password = loginVc.Password;
            }

            serverInfos = ScreenConnectHelper.ConnectServer(ConnectionModel.ScreenConnect.Host, username, password, ConnectionModel.ScreenConnect.UseOneTimePassword, (ScreenConnectVersion)ConnectionModel.ScreenConnect.VersionValue.Value);
            // The key is recorded even when the connection fails, but the reuse check also needs a
            // non-null serverInfos, so a failed result is never reused.
            this.serverKey = key;

            if (serverInfos == null)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.UnableToConnectToTheServerPleaseVerifyHostUserNameAndPassword, false);
                return null;
            }

            // A server version of 0 means the login worked but no server details came back, so the
            // result is discarded and not cached.
            if (serverInfos.ServerVersion == 0)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.ServerConnectedSuccessfullyButUnableToRetrieveServerInformations, false);
                serverInfos = null;
                return null;
            }

            return serverInfos;
        }

		private bool VerifyInvitationEmail()
		{
			if (!string.IsNullOrEmpty(ConnectionModel.ScreenConnect.InvitationEmail))
			{
				var emails = ConnectionModel.ScreenConnect.InvitationEmail.Split(';');

				foreach (var email in emails)
				{
					string trimEmail = email.Trim();

					if (!string.IsNullOrEmpty(trimEmail))
					{
						if (!ValidationHelper.IsValidEmail(trimEmail))
						{
							Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.TheEmailXIsNotValid, trimEmail), false);
							return false;
						}
					}
				}
			}
			return true;
		}

        private void FillSessionNamesBox()
        {
            // The list is cleared first, so a failed query leaves it empty rather than stale.
            cbSessionNames.RemoveAll();

            ScreenConnectServer serverInfos = this.VerifyScreenConnectHost();

            if (serverInfos == null)
            {
                return;
            }

            bool version1 = (ConnectionModel.ScreenConnect.VersionValue.Value == (int)ScreenConnectVersion.v1 || (Kernel.OptionService.ScreenConnectVersion == ScreenConnectVersion.v1 && ConnectionModel.ScreenConnect.VersionValue.Value == 0));

            // Servers from version 5 on need the extension version and are read with a single V5
            // query that uses the group filter and the user display name.
            if (serverInfos.ServerVersion >= 5)
            {
                if (!version1)
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.PleaseMakeSureToChooseTheExtensionVersion, false);
                    return;
                }

                var sessionsList = ScreenConnectHelper.GetSessionsListV5(serverInfos, string.Empty, ConnectionModel.ScreenConnect.GroupFilter, false, ScreenConnectHelper.GetUserDisplayName(ConnectionModel.Connection.ScreenConnect.UserDisplayName));

				foreach (var item in sessionsList)
                {
                    if (item != null && !string.IsNullOrEmpty(item.SessionName))
                    {
                        cbSessionNames.Add(new NSString(item.SessionName));                        
                    }
                }                

                return;
            }

            // Older servers are read in three queries appended in order: guest sessions, host
            // relay sessions (servers above version 2 only) and support sessions. A null result
            // ends the filling and keeps the entries already added.
            var items = ScreenConnectHelper.GetSessionsList(serverInfos, "&Filter=(GuestSessionExists+eq+True)");

            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                if (item != null)
                {
                    if (!string.IsNullOrEmpty(item.SessionName))
                    {
                        cbSessionNames.Add(new NSString(item.SessionName));
                    }
                }                
            }

            if (serverInfos.ServerVersion > 2)
            {
                items = ScreenConnectHelper.GetSessionsList(serverInfos, "&Filter=(HostRelaySessionExists+eq+True)");

                if (items == null)
                {
                    return;
                }

                foreach (var item in items)
                {
                    if (item != null)
                    {
                        if (!string.IsNullOrEmpty(item.SessionName))
                        {
                            cbSessionNames.Add(new NSString(item.SessionName));
                        }
                    }
                }
            }

            items = ScreenConnectHelper.GetSessionsList(serverInfos, "&Filter=(SupportSessionExists+eq+True)");

            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                if (item != null)
                {
                    if (!string.IsNullOrEmpty(item.SessionName))
                    {
                        cbSessionNames.Add(new NSString(item.SessionName));
                    }
                }
            }            
        }

        /// <summary>
        /// Fills the group combo box from the server. It needs server version 5 or later and the
        /// extension version, and reports which one is missing. Empty group names are skipped.
        /// </summary>
        void FillGroupBox()
        {
            cbGroupNames.RemoveAll();

            ScreenConnectServer serverInfos = this.VerifyScreenConnectHost();

            if (serverInfos == null)
            {
                return;
            }

            bool version1 = (ConnectionModel.ScreenConnect.VersionValue.Value == (int)ScreenConnectVersion.v1 || (Kernel.OptionService.ScreenConnectVersion == ScreenConnectVersion.v1 && ConnectionModel.ScreenConnect.VersionValue.Value == 0));

            // Only supported on v5 Server
            if (serverInfos.ServerVersion < 5)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.ThisIsOnlySupportedWithScreenConnectVersion5OrLater, false);
                return;
            }

            if (!version1)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.PleaseMakeSureToChooseTheExtensionVersion, false);
                return;
            }

            var items = ScreenConnectHelper.GetGroupsListV5(serverInfos);

            foreach (var item in items)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    cbGroupNames.Add(new NSString(item));
                }
            }
        }

        #region Outlets

        [Outlet]
		private NSComboBox cbGroupNames { get; set; }
		
		[Outlet]
		private Client.Controls.RDMPasswordView pvPassword { get; set; }
		
		[Outlet]
		private NSComboBox cbSessionNames { get; set; }

		/// <summary>
		/// Disposes each outlet that is set and clears the property.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}

			if (cbSessionNames != null) {
				cbSessionNames.Dispose ();
				cbSessionNames = null;
			}

			if (cbGroupNames != null) {
				cbGroupNames.Dispose ();
				cbGroupNames = null;
			}			
		}

        #endregion
    }
}
