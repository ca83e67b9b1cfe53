/*
 * Edits the credential settings of a connection that gets its credentials from a password server.
 * AppKit bindings tie the password controls to ConnectionModel.Credentials, and two browse actions
 * let the user pick a repository and then a credential entry from it. Both browse actions check
 * the server URL first, then call getSelectedDataSource, which gathers a username and password
 * from the user's account settings or from this connection and may prompt for them.
 * OnBeforeOKClick validates the server, repository and credential before the dialog closes, then
 * clears flags and fields that disabled controls or the chosen options leave without effect.
 */
using AppKit;
using Client;
using Foundation;
using System;
using System.ComponentModel.Design;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under its class name for the Objective-C runtime; EditorForTypeDescriptor ties
    /// this editor to DPSCredentialResolverConnectionTypeDescriptor.
    /// </summary>
    [Register(nameof(DPSCredentialsSettingViewController)),EditorForTypeDescriptor(typeof(DPSCredentialResolverConnectionTypeDescriptor))]
    public class DPSCredentialsSettingViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Used by the runtime when it wraps an existing native instance.
        /// </summary>
        public DPSCredentialsSettingViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the controller is decoded from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public DPSCredentialsSettingViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named after this class from the main bundle and passes the descriptor to
        /// the base controller.
        /// </summary>
        public DPSCredentialsSettingViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(DPSCredentialsSettingViewController), NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Hides base.View behind a typed accessor; the cast throws InvalidCastException if the
        /// loaded view is not a DPSCredentialsSettingView.
        /// </summary>
        public new DPSCredentialsSettingView View
        {
            get
            {
                return (DPSCredentialsSettingView)base.View;
            }
        }


        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Two-way binding of the password text to DPSPassword; ContinuouslyUpdatesValue pushes
            // each keystroke to the model instead of waiting for editing to end, so pqvPassword,
            // bound to the same property below, follows as the user types.
            pvPassword.TextField.Bind(nameof(pvPassword.TextField.StringValue), ConnectionModel.Credentials, nameof(ConnectionModel.Credentials.DPSPassword), new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
            // The negate transformer inverts the flag, so with DPSAlwaysAskPassword true the
            // password view is disabled; getSelectedDataSource then prompts for the password
            // instead of reading the stored one.
            pvPassword.Bind(nameof(pvPassword.Enabled), ConnectionModel.Credentials, nameof(ConnectionModel.Credentials.DPSAlwaysAskPassword), new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            pvPassword.Bind(nameof(pvPassword.TextField.Editable), ConnectionModel.Credentials, nameof(ConnectionModel.Credentials.DPSAlwaysAskPassword), new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            // These three bindings each disable the text field through a negated flag: my-account
            // settings, Windows authentication and Azure AD. All three use the same Enabled
            // binding name.
            pvPassword.Bind(nameof(pvPassword.TextField.Enabled), ConnectionModel.Credentials, nameof(ConnectionModel.Credentials.DPSUseMyAccountSettings), new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            pvPassword.Bind(nameof(pvPassword.TextField.Enabled), ConnectionModel.Credentials, nameof(ConnectionModel.Credentials.DPSUseWindowsAuthentication), new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            pvPassword.Bind(nameof(pvPassword.TextField.Enabled), ConnectionModel.Credentials, nameof(ConnectionModel.Credentials.DPSUseAzureADAuthentication), new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            // Shows the same DPSPassword value as pvPassword.
            pqvPassword.Bind(nameof(pqvPassword.PasswordValue), ConnectionModel.Credentials, nameof(ConnectionModel.Credentials.DPSPassword), new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });

            pvPassword.ShowToggleButton = true;
            pvPassword.ShowOptionButton = false;
        }

        /// <summary>
        /// Exported for key-value coding so nib bindings can read and write the Azure AD flag under
        /// this key. The setter wraps the model change in WillChangeValue and DidChangeValue so
        /// observers of the key are notified.
        /// </summary>
        [Export("azureADAuthentification")]
        bool azureADAuthentification
        {
            get
            {
                return this.ConnectionModel.Credentials.DPSUseAzureADAuthentication;
            }
            set
            {
                this.WillChangeValue("azureADAuthentification");

                this.ConnectionModel.Credentials.DPSUseAzureADAuthentication = value;

                this.DidChangeValue("azureADAuthentification");

                // Runs after the change notification, so any warning comes once the new value is
                // stored; turning the flag off shows nothing.
                checkAzureADAuthentification();
            }
        }

        /// <summary>
        /// Returning false keeps the dialog open. Checks run in this order: base validation, server
        /// URL (whitespace counts as empty), repository name and ID, then a credential ID unless
        /// DPSAlwaysPromptWithList is set. Only the first failure shows a message. After validation
        /// the model is normalized before true is returned.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(ConnectionModel.Credentials.DPSServer))
            {
                UIManager.ShowErrorMessage(Properties.MsgResources.TheServerUrlIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionModel.Credentials.DPSRepositoryName) || string.IsNullOrEmpty(ConnectionModel.Credentials.DPSRepositoryID))
            {
                var result = UIManager.ShowErrorMessage(Properties.MsgResources.TheRepositoryIsRequired);
                return false;
            }

            if (!ConnectionModel.Credentials.DPSAlwaysPromptWithList)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Credentials.DPSCredentialId))
                {
                    var result = UIManager.ShowErrorMessage(Properties.MsgResources.CredentialIsRequired);
                    return false;
                }
            }

            // An option whose checkbox is disabled is forced off, so it cannot stay set in the
            // saved model. For example, Windows authentication checked earlier but now shown with
            // a disabled checkbox is saved as false.
            if (!chkMyAccountSetting.Enabled)
            {
                ConnectionModel.Credentials.DPSUseMyAccountSettings = false;
            }

            if (!chk365Authentification.Enabled)
            {
                ConnectionModel.Credentials.DPSUseAzureADAuthentication = false;
            }

            if (!chkWindowsAuthentification.Enabled)
            {
                ConnectionModel.Credentials.DPSUseWindowsAuthentication = false;
            }

            if (!chkAlwaysAskPassword.Enabled)
            {
                ConnectionModel.Credentials.DPSAlwaysAskPassword = false;
            }

            // When the text field is disabled, any password typed earlier is blanked instead of
            // saved.
            if (!pvPassword.TextField.Enabled)
            {
                ConnectionModel.Credentials.DPSPassword = string.Empty;
            }

            // With either mode on, the per-connection username is cleared; with my-account
            // settings, getSelectedDataSource reads the username from
            // DataSourceManager.UserSettings instead.
            if (ConnectionModel.Credentials.DPSUseMyAccountSettings || ConnectionModel.Credentials.DPSUseWindowsAuthentication)
            {
                ConnectionModel.Credentials.DPSUsername = string.Empty;
            }

            // List prompting skips the credential ID check above, so any credential ID and name
            // picked earlier through browsing are cleared.
            if (ConnectionModel.Credentials.DPSAlwaysPromptWithList)
            {
                ConnectionModel.Credentials.DPSCredentialId = string.Empty;
                ConnectionModel.Credentials.DPSCredentialName = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Acts only when the flag is on. It asks a new data source, given just the server, for
        /// AuthenticationWithAzureAD and shows a warning when that is false; the flag itself stays
        /// set.
        /// </summary>
        void checkAzureADAuthentification()
        {
            if (ConnectionModel.Credentials.DPSUseAzureADAuthentication)
            {
                if (!new RDMSConnectionDataSource() { Server = ConnectionModel.Credentials.DPSServer }.AuthenticationWithAzureAD)
                {
                    UIManager.ShowWarningMessage(Properties.MsgResources.UnableToConnectToTheServerOrAzureADAuthetnicationIsDisabledOnTheServerTheOptionMayNotWork);
                }
            }
        }

        /// <summary>
        /// Builds the data source used by both browse actions, or returns null when the user
        /// cancels or a required value is missing, after showing an error. Authentication flags
        /// carry over only when their checkbox is also enabled: DPSUseWindowsAuthentication true
        /// with chkWindowsAuthentification disabled gives UseWindowsAuthentication false, and the
        /// Azure AD ternary works the same way.
        /// </summary>
        RDMSConnectionDataSource getSelectedDataSource()
        {
            var dataSource = new RDMSConnectionDataSource
            {
                Server = ConnectionModel.Credentials.DPSServer,
                UseAzureADAuthentication = ConnectionModel.Credentials.DPSUseAzureADAuthentication ? this.chk365Authentification.Enabled : false,
                UseWindowsAuthentication = ConnectionModel.Credentials.DPSUseWindowsAuthentication && this.chkWindowsAuthentification.Enabled,
                CanShowOffline = false,
            };

            string username;
            string password;
            // If either stored account value is empty, the account settings dialog is shown first,
            // and a false result from it aborts with null.
            if (ConnectionModel.Credentials.DPSUseMyAccountSettings)
            {
                if (string.IsNullOrEmpty(DataSourceManager.UserSettings.DPSUsername) || string.IsNullOrEmpty(DataSourceManager.UserSettings.DPSPassword))
                {
                    if (!Kernel.UIService.ShowDPSMyAccountSettings())
                    {
                        return null;
                    }
                }

                // Read after the dialog so that values entered there are picked up.
                username = DataSourceManager.UserSettings.DPSUsername;
                password = DataSourceManager.UserSettings.DPSPassword;
            }
            else
            {
                username = ConnectionModel.Credentials.DPSUsername;
                // Always-ask prompts now, labelled with the DPS resolver type name, and whatever
                // the prompt returns is used as the password.
                if (ConnectionModel.Credentials.DPSAlwaysAskPassword)
                {
                    password = Kernel.UIService.ShowLoginPassword(Properties.BusinessResources.CredentialResolverConnectionType_DPS);
                }
                else
                {
                    password = ConnectionModel.Credentials.DPSPassword;
                }
            }

            // A missing username is an error only when chkMyAccountSetting is disabled and Azure
            // AD is off; an empty username with Azure AD on passes through.
            if (string.IsNullOrEmpty(username))
            {
                if (!chkMyAccountSetting.Enabled)
                {
                    if (!ConnectionModel.Credentials.DPSUseAzureADAuthentication)
                    {
                        UIManager.ShowErrorMessage(Properties.MsgResources.TheUserNameIsRequired);
                        return null;
                    }
                }
            }

            // A missing password is accepted when always-ask is on, when chkMyAccountSetting is
            // enabled, or when Azure AD is on; otherwise an error is shown and null is returned.
            if (string.IsNullOrEmpty(password))
            {
                if (!ConnectionModel.Credentials.DPSAlwaysAskPassword)
                {
                    if (!chkMyAccountSetting.Enabled)
                    {
                        if (!ConnectionModel.Credentials.DPSUseAzureADAuthentication)
                        {
                            var result = UIManager.ShowErrorMessage(Properties.MsgResources.ThePasswordIsRequired);
                            return null;
                        }
                    }
                }
            }

            // Credentials are copied into the data source only after both checks pass.
            dataSource.UserName = username;
            dataSource.Password = password;

            return dataSource;
        }

        #region Actions

        /// <summary>
        /// Picks a credential entry. Server and repository must both be set, because the selection
        /// sheet is scoped to the repository's ID.
        /// </summary>
        [Action("butBrowseCredentials_Click:")]
        private void butBrowseCredentials_Click(Foundation.NSObject e)
        {
            if (string.IsNullOrWhiteSpace(ConnectionModel.Credentials.DPSServer))
            {
                UIManager.ShowErrorMessage(Properties.MsgResources.TheServerUrlIsRequired);
                return;
            }

            if (string.IsNullOrEmpty(ConnectionModel.Credentials.DPSRepositoryName) || string.IsNullOrEmpty(ConnectionModel.Credentials.DPSRepositoryID))
            {
                UIManager.ShowErrorMessage(Properties.MsgResources.TheRepositoryIsRequired);
                return;
            }

            var dataSource = getSelectedDataSource();

            if (dataSource == null)
            {
                return;
            }

            try
            {
                // A repository ID that does not parse as a GUID skips the sheet without any
                // message.
                if (Guid.TryParse(ConnectionModel.Credentials.DPSRepositoryID, out Guid guid))
                {
                    // The using block disposes the sheet controller after its selection has been
                    // read.
                    using (var selectView = new SelectDPSEntryViewController(dataSource, guid))
                    {
                        // Only an OK result stores the chosen entry's name and ID; any other
                        // result leaves the current credential unchanged.
                        if (DialogHelper.RunSheetForController(selectView) == System.Windows.Forms.DialogResult.OK)
                        {
                            ConnectionModel.Credentials.DPSCredentialName = selectView.SelectedEntry.Name;
                            ConnectionModel.Credentials.DPSCredentialId = selectView.SelectedEntry.Id.ToString();

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A user cancellation is ignored silently; any other failure is logged at debug
                // level and reported with the exception message on a new line.
                if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                {
                    return;
                }

                LogManager.LogDebug(ex);
                var result = UIManager.ShowErrorMessage(Properties.MsgResources.UnableToConnectToDaldevelPasswordServer + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Picks a repository. Only the server is required here, since this action is how the
        /// repository gets chosen.
        /// </summary>
        [Action("butBrowseVault_Click:")]
        private void butBrowseVault_Click(Foundation.NSObject e)
        {
            if (string.IsNullOrWhiteSpace(ConnectionModel.Credentials.DPSServer))
            {
                UIManager.ShowErrorMessage(Properties.MsgResources.TheServerUrlIsRequired);
                return;
            }

            var dataSource = getSelectedDataSource();

            if (dataSource == null)
            {
                return;
            }

            try
            {
                var entry = dataSource.SelectRepository(true);

                // A null entry means nothing was chosen, and the current repository is kept.
                if (entry == null)
                {
                    return;
                }

                // ID and name are stored together; OnBeforeOKClick rejects a repository that lacks
                // either one.
                ConnectionModel.Credentials.DPSRepositoryID = entry.IDString;
                ConnectionModel.Credentials.DPSRepositoryName = entry.Name;
            }
            catch (Exception ex)
            {
                if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                {
                    return;
                }
                var result = LogManager.LogDebug(ex);
                result = UIManager.ShowErrorMessage(Properties.MsgResources.UnableToConnectToDaldevelPasswordServer + Environment.NewLine + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// The Enabled state of these checkboxes, and not only the model flags, decides which
        /// options survive in OnBeforeOKClick and getSelectedDataSource.
        /// </summary>
        [Outlet]
        AppKit.NSButton chk365Authentification { get; set; }

        [Outlet]
        AppKit.NSButton chkAlwaysAskPassword { get; set; }

        [Outlet]
        AppKit.NSButton chkMyAccountSetting { get; set; }

        [Outlet]
        AppKit.NSButton chkWindowsAuthentification { get; set; }

        [Outlet]
        Client.Controls.PasswordQualityView pqvPassword { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// Disposes each outlet and sets it to null; the null checks make a second call harmless.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (chkMyAccountSetting != null)
            {
                chkMyAccountSetting.Dispose();
                chkMyAccountSetting = null;
            }

            if (chk365Authentification != null)
            {
                chk365Authentification.Dispose();
                chk365Authentification = null;
            }

            if (chkWindowsAuthentification != null)
            {
                chkWindowsAuthentification.Dispose();
                chkWindowsAuthentification = null;
            }

            if (chkAlwaysAskPassword != null)
            {
                chkAlwaysAskPassword.Dispose();
                chkAlwaysAskPassword = null;
            }

            if (pqvPassword != null)
            {
                pqvPassword.Dispose();
                pqvPassword = null;
            }
        }
    }
}
