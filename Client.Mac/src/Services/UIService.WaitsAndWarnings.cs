/*
 * Implements the Mac side of a group of IUIService prompts and messages. Most methods build an
 * AppKit view controller, fill it with the caller's values and run it as a sheet through
 * DialogHelper.RunSheetForController. They then turn the returned DialogResult and the
 * controller's properties into a result object, whose Cancel or Canceled flag tells the caller
 * whether the user confirmed. Other methods forward directly to Client.MessageBox, converting an
 * IWindow to an NSWindow where an overload needs one. Several calls run inside
 * ThreadManager.Invoke and pass their outcome out through a captured local. The My Account
 * settings methods for DPS and Keeper write accepted credentials back to
 * DataSourceManager.UserSettings and save them.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Windows.Forms;
using Core.Graphics;
using Core;
using System.Collections.Generic;

using DatabaseConnectionDataSource = Daldevel.RemoteDesktopManager.Business.DataSources.DatabaseConnectionDataSource;
using MessageBox = Client.MessageBox;
using Daldevel.RemoteDesktopManager.Business.Models.DPS;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService : IUIService, IService
    {
        /// <summary>
        /// Runs the hub entry picker as a sheet. Any result other than OK counts as canceled, not
        /// just Cancel. On OK the selection is read from controller.SelectedHubEntry inside the
        /// using block, before the controller is disposed.
        /// </summary>
        public ISelectDaldevelHubEntry ShowSelectDaldevelHubEntry(string server, string username, Daldevel.Hub.Clients.Vault vault)
        {
            using (SelectDaldevelHubEntryViewController controller = new SelectDaldevelHubEntryViewController(server, username, vault))
            {
                if (DialogHelper.RunSheetForController(controller) != DialogResult.OK) return new HubEntrySelection() { Canceled = true };
                return new HubEntrySelection() { Canceled = false, SelectedEntry = controller.SelectedHubEntry};
            }
        }

        /// <summary>
        /// Only DialogResult.OK counts as confirmation. The passphrase is read from the controller
        /// after the sheet has closed.
        /// </summary>
        public ISharePasswordResult ShowSharePasswordPrompt()
        {
            PromptSharePasswordViewController controller = new PromptSharePasswordViewController();

            var ret = DialogHelper.RunSheetForController(controller);

            if (ret == DialogResult.OK)
            {
                return new SharePasswordResult() { Canceled = false, Passphrase = controller.Passphrase };
            }

            return new SharePasswordResult() { Canceled = true };
        }

        /// <summary>
        /// Nothing is displayed; the message is only written to the error log through LogManager,
        /// inside ThreadManager.Invoke.
        /// </summary>
        public void ShowSilentErrorMessage(string message)
        {
            ThreadManager.Invoke(() => { LogManager.LogError(message); }, false, false);
        }

        /// <summary>
        /// No cancel flag is set. The outcome is carried entirely by controller.Action and
        /// controller.ApplyToAll, as they stand after the sheet closes.
        /// </summary>
        public ISkipStopReplaceResult ShowSkipStopReplace(string name, bool showApplyToAll)
        {
            SkipStopReplaceViewController controller = new SkipStopReplaceViewController(name, showApplyToAll);

            DialogResult ret = DialogHelper.RunSheetForController(controller);

            return new SkipStopReplaceResult() { Action = controller.Action, ApplyToAll = controller.ApplyToAll };
        }

        /// <summary>
        /// Runs on the calling thread, unlike ShowSQLiteLogin. Only DialogResult.Cancel is treated
        /// as a cancel, and any other result returns the controller's Password. An exception while
        /// building or running the sheet is logged and null is returned, so callers must handle
        /// null apart from a Cancel = true result.
        /// </summary>
        public ISQLiteLoginResult ShowSQLiteChangePassword(bool hideNoPassword = false)
        {
            try
            {
                SQLiteChangePasswordViewController controller = new SQLiteChangePasswordViewController(hideNoPassword);
                
                if(DialogHelper.RunSheetForController(controller) == DialogResult.Cancel)
                {
                    return new SQLiteLoginResult() { Cancel = true };
                }

                return new SQLiteLoginResult() { Cancel = false, Password = controller.Password };
            }
            catch(Exception ex)
            {
                LogManager.LogError(ex);
                return null;
            }
        }

        public ISQLiteLoginResult ShowSQLiteLogin()
        {
            try
            {
                // The default is a cancel result. It is what the caller gets if the delegate has
                // not replaced it by the time Invoke returns.
                ISQLiteLoginResult result = new SQLiteLoginResult() { Cancel = true };
                
                // The sheet is built and run inside ThreadManager.Invoke, and its outcome leaves
                // the lambda only through the captured result variable, which the method reads
                // once Invoke returns.
                ThreadManager.Invoke(() =>
                {
                    // The login controller readies its view itself when the nib loads.
                    SQLiteLoginViewController sqliteUnlockViewController = new SQLiteLoginViewController();

                    // Every result other than DialogResult.Cancel is taken as a confirmed login.
                    if(sqliteUnlockViewController.RunSheetForController() == DialogResult.Cancel)
                    {
                        result = new SQLiteLoginResult() { Cancel = true };
                        // This return leaves only the lambda. ShowSQLiteLogin itself still
                        // continues and returns result below.
                        return;
                    }

                    result = new SQLiteLoginResult() { Cancel = false, Password = sqliteUnlockViewController.Password };

                }, false, false);

                return result;
            }
            catch (Exception ex)
            {
                // Any exception reaching this catch is logged and converted to null, which differs
                // from a Cancel = true result.
                LogManager.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Passes userName, userNameEditable, database and isOfflinePrompt into the login
        /// controller and runs it as a sheet inside ThreadManager.Invoke. It returns the entered
        /// user name and password unless the sheet returned Cancel.
        /// </summary>
        public ISQLServerLoginResult ShowSQLServerLogin(string userName, bool userNameEditable, string database, string domain, bool integratedSecurity, bool isOfflinePrompt = false, bool isUnlockMode = false, bool rememberCredentialsVisible = true)
        {
            //Always show unlock prompt
            ISQLServerLoginResult result = new SQLServerLoginResult() { Cancel = true };

            ThreadManager.Invoke(()=> 
            {
                SQLServerLoginViewController sqlserverUnlockViewController = new SQLServerLoginViewController { UserName = userName, UserNameEditable = userNameEditable, Database = database, IsOfflinePrompt = isOfflinePrompt };
                
                if (sqlserverUnlockViewController.RunSheetForController() == DialogResult.Cancel)
                {
                   result = new SQLServerLoginResult() { Cancel = true };
                   // Leaves only the lambda; the outer method still returns the captured result.
                   return;
                }
                
                // UserName is read back from the controller, so an editable field can change the
                // name that was passed in.
                result = new SQLServerLoginResult() { Cancel = false, UserName = sqlserverUnlockViewController.UserName, Password = sqlserverUnlockViewController.Password };

            }, false, false);

            return result;
        }

        /// <summary>
        /// The user name is prefilled. Only Cancel counts as a cancel, so any other DialogResult
        /// returns the entered credentials.
        /// </summary>
        public ISSHLoginResult ShowSshLogin(string userName)
        {
            SshLoginViewController controller = new SshLoginViewController();
            controller.UserName = userName;

            if (DialogHelper.RunSheetForController(controller) == DialogResult.Cancel)
            {
                return new SSHLoginResult() { Cancel = true };
            }

            return new SSHLoginResult() { UserName = controller.UserName, Password = controller.Password, Cancel = false };
        }

        /// <summary>
        /// Shows no dialog. It returns DialogResult.Retry cast to int for every code and
        /// fingerprint.
        /// </summary>
        public int ShowSSHServerAuthenticationDialog(int code, string fingerprint)
        {
            return (int)DialogResult.Retry;
        }
        
		/// <summary>
		/// Returns null without showing any UI.
		/// </summary>
		public IStickyPasswordLoginResult ShowStickyPasswordLogin()
        {
            return null;
        }

		/// <summary>
		/// ShowGoOffline is set before the sheet runs. The method returns true only for
		/// DialogResult.OK; Cancel and every other result give false.
		/// </summary>
		public bool ShowSyncOfflineChanges(List<OfflineChange> changes, bool showGoOffline)
		{
			SyncOfflineChangesViewController controller = new SyncOfflineChangesViewController(changes);
			controller.ShowGoOffline = showGoOffline;

			DialogResult ret = DialogHelper.RunSheetForController(controller);

			if (ret != System.Windows.Forms.DialogResult.OK)
			{
				return false;
			}

            return true;
		}

        /// <summary>
        /// The result carries only the don't-show-again choice. It is read from the controller
        /// whichever button closed the sheet.
        /// </summary>
        public ISystemMessageResult ShowSystemMessage(string message)
        {
            SystemMessageViewController controller = new SystemMessageViewController();
            controller.Message = message;

            var ret = DialogHelper.RunSheetForController(controller);

            return new SystemMessageResult() { DontShowMessageAgain = controller.DontShowMessageAgain };
        }

        /// <summary>
        /// The controller receives host and apikey both in its constructor and through
        /// SetupTeamPass before the sheet runs. On OK with a leaf selected, the item for the
        /// selected ID is fetched as a TeamPassItem and its Login and Password are returned. On OK
        /// with a non-leaf selected, the result is not canceled but has an empty name and ID and no
        /// login.
        /// </summary>
        public ITeamPassCredentialSelectionResult ShowTeamPassCredentialsSelection(string host, string apikey, string username, bool usePersonal)
        {
            SelectTeamPassEntryViewController controller = new SelectTeamPassEntryViewController(host, apikey, username);

            controller.SetupTeamPass(host, apikey);

            var ret = DialogHelper.RunSheetForController(controller);

            if (ret == DialogResult.OK)
            {
                if (controller.SelectedCredential.Leaf)
                {
                    var item = controller.SelectedCredentialItem(controller.SelectedCredential.ID) as TeamPassManagement.TeamPassItem;
                    return new TeamPassCredentialSelectionResult() { Cancel = false, AccountName = controller.SelectedCredential.Name, AccountID = controller.SelectedCredential.ID, Login = item.Login, Password = item.Password };
                }

                //No Credentials
                return new TeamPassCredentialSelectionResult() { Cancel = false, AccountName = string.Empty, AccountID = string.Empty };
            }
            //Cancel
            return new TeamPassCredentialSelectionResult() { Cancel = true, AccountName = string.Empty, AccountID = string.Empty };
        }

        /// <summary>
        /// Forwards to Client.MessageBox with null as the third argument. The IWindow is passed as
        /// is, not converted with ToNSWindow as the wait-progress overloads do.
        /// </summary>
        public string ShowTextFieldDialog(string title, string defaultValue = null, IWindow window = null)
        {
            return Client.MessageBox.ShowTextFieldDialog(title, defaultValue, null, window);
        }

		/// <summary>
		/// Returns string.Empty for any input without showing anything or calling predicate.
		/// </summary>
		public string ShowTextFieldSheetAlert(string title, string message, Func<string, bool> predicate, string initialText, bool secure = false)
		{
			return string.Empty;
		}

		/// <summary>
		/// Any non-OK result yields string.Empty. On OK, controller.OneTimePassword is returned
		/// unchanged.
		/// </summary>
		public string ShowZohoVaultTwoFactorAuthentification()
        {
            ZohoVaultTwoFactorViewController controller = new ZohoVaultTwoFactorViewController();
            
            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return string.Empty;
            }

            return controller.OneTimePassword;
        }

        public bool ShowTimedMessage(String message, int seconds)
        {
            return Client.MessageBox.ShowTimedMessage(message, seconds);
        }

        /// <summary>
        /// No sheet is run here. OpenVault is called directly, and success is judged only by
        /// whether controller.Vault is non-null afterwards; a null vault is reported as canceled.
        /// </summary>
        public Core.IOpenTrueKeyResult ShowTrueKeyUI(CredentialsConnection credentialsConnection)
        {
            TrueKeyUIViewController controller = new TrueKeyUIViewController(credentialsConnection);

            controller.OpenVault();

            if (controller.Vault == null)
            {
                return new IOpenTrueKeyResult() { Canceled = true };
            }

            return new IOpenTrueKeyResult() { Canceled = false, Vault = controller.Vault };
        }

        /// <summary>
        /// Hides the details area (CanShowDetails = false) and returns the sheet's DialogResult
        /// unchanged.
        /// </summary>
        public DialogResult ShowUnableToConnectToDataSource(Business.DataSources.BaseConnectionDataSource connectionDataSource, string message, bool offlineModeAvailable = true)
        {
            var ret = DialogHelper.RunSheetForController(new ConnectionErrorViewController() {ConnectionDataSource = connectionDataSource, Message = message, CanShowDetails = false, OfflineModeAvailable = offlineModeAvailable });
            return ret;
        }

        /// <summary>
        /// If message is null or empty, the text comes from
        /// connectionDataSource.GetConnectionErrorMessage(ex, false). Details is ex.ToString(), so
        /// ex must not be null. A Cancel result is remapped to Yes, so a canceled sheet reaches the
        /// caller as Yes, while No or OK pass through as they are.
        /// </summary>
        public DialogResult ShowUnableToConnectToDataSource(BaseConnectionDataSource connectionDataSource, Exception ex, string message, bool offlineModeAvailable = true, bool largeMode = false)
        {
            ConnectionErrorViewController controller = new ConnectionErrorViewController();
            controller.ConnectionDataSource = connectionDataSource;
            controller.Message = !string.IsNullOrEmpty(message) ? message : connectionDataSource.GetConnectionErrorMessage(ex, false);
            controller.Exception = ex;
            controller.Details = ex.ToString();
            controller.OfflineModeAvailable = offlineModeAvailable;

            DialogResult ret = DialogHelper.RunSheetForController(controller);

            if (ret == DialogResult.Cancel)
            {
                return DialogResult.Yes;
            }

            return ret;
        }

        /// <summary>
        /// Shows a dialog with ShowDialog, parented to the converted window or to null, instead of
        /// a sheet. dataSource is cast directly to DatabaseConnectionDataSource, so any other
        /// implementation of the interface throws InvalidCastException.
        /// </summary>
        public DialogResult ShowUpgradeNotAvailable(IDatabaseConnectionDataSource dataSource, IWindow parentWindow, Dictionary<string, int> values, bool showUpgrade, bool useSchema = true)
        {
            DatabaseFailedBasicValidationViewController databaseFailedBasicValidationViewController = new DatabaseFailedBasicValidationViewController((DatabaseConnectionDataSource)dataSource);
            databaseFailedBasicValidationViewController.Values = values;
            databaseFailedBasicValidationViewController.UseSchema = useSchema;
            databaseFailedBasicValidationViewController.ShowUpgrade = showUpgrade;

            return (databaseFailedBasicValidationViewController.ShowDialog(parentWindow != null ? parentWindow.ToNSWindow() : null));
        }

        /// <summary>
        /// All three fields are prefilled. Only OK confirms, and the possibly edited user name,
        /// domain and password are all returned.
        /// </summary>
        public IUserLoginResult ShowUserLogin(string userName, string domain, string password)
        {
            UserLoginViewController controller = new UserLoginViewController() { UserName = userName, Domain = domain, Password = password };

            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return new UserLoginResult() { Cancel = true };
            }

            return new UserLoginResult() { Cancel = false, UserName = controller.UserName, Domain = controller.Domain, Password = controller.Password };
        }

        /// <summary>
        /// Password-only variant. On OK the result carries only Password, leaving UserName and
        /// Domain at their defaults.
        /// </summary>
        public IUserLoginResult ShowUserLogin(string password)
        {
            UserLoginPasswordOnlyViewController controller = new UserLoginPasswordOnlyViewController() { Password = password };

            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return new UserLoginResult() { Cancel = true };
            }

            return new UserLoginResult() { Cancel = false, Password = controller.Password };
        }

        public void ShowValidationMessage(String message)
        {
            MessageBox.ShowValidationMessage(message);
        }

        /// <summary>
        /// The image is converted with ToNSImage. A non-OK result returns null, so null means
        /// canceled, while an empty string from the controller still means the user confirmed.
        /// </summary>
        public string ShowVaultLogin(string vaultName, IImage vaultImage)
        {
            VaultLoginViewController controller = new VaultLoginViewController(vaultName, vaultImage.ToNSImage());

            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return null;
            }

            return controller.Password;
        }

        /// <summary>
        /// allowSetUser and isARD go to the constructor, while Host and User are set as properties.
        /// Only OK confirms, and the result also carries the Domain the controller reports.
        /// </summary>
        public IUserLoginResult ShowVNCLogin(string host, bool allowSetUser, string user = null, bool isARD = false)
        {
            VNCLoginViewController controller = new VNCLoginViewController(allowSetUser, isARD) { Host = host, User = user };

            if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
            {
                return new UserLoginResult() { Cancel = false, Domain = controller.Domain, Password = controller.Password, UserName = controller.User };
            }

            return new UserLoginResult() { Cancel = true };
        }

        /// <summary>
        /// Defaults to OK. The confirmation runs inside ThreadManager.Invoke and overwrites result
        /// through the closure.
        /// </summary>
        public DialogResult ShowVPNAutocloseConfirmation(Business.Connection connection)
        {
            DialogResult result = DialogResult.OK;

            ThreadManager.Invoke(() => { result = Client.MessageBox.ShowVPNAutocloseConfirmation(connection); }, false, false);

            return result;
        }

        /// <summary>
        /// The controller is created inside ThreadManager.Invoke.
        /// </summary>
        public IWaitingForAgent ShowWaitingForAgent(int delay)
        {
            WaitingForAgentViewController instance = null;
            try
            {
                ThreadManager.Invoke(() => {
                    instance = new WaitingForAgentViewController();
                }, false, false);

                // The return value is taken first; the finally block then calls
                // ShowDialogWithDelay(delay) on that same instance before control returns to the
                // caller. If instance is still null, the null-conditional skips the call and null
                // is returned.
                return instance;
            }
            finally
            {
                instance?.ShowDialogWithDelay(delay);
            }
        }

        public void ShowWaitingForVPN(int waitTime, string customMessage = null)
        {
            // A non-null customMessage, even an empty one, is used verbatim. Otherwise
            // WaitingForVpnConnectionToBeActive is formatted with UIResources.TitleBar as {0} and
            // waitTime as {1}; for example, waitTime 30 fills {1} with 30.
            ThreadManager.Invoke(() => { MessageBox.ShowWarningMessage(customMessage != null ? customMessage : string.Format(UIResources.WaitingForVpnConnectionToBeActive, UIResources.TitleBar, waitTime)); }, false, false);
        }

        public void ShowWaitProgress(string message)
        {
            MessageBox.ShowWaitProgress(message);
        }

        public void ShowWaitProgress(String message, int delay)
        {
            MessageBox.ShowWaitProgress(message, delay);
        }

        public void ShowWaitProgress(String message, Action action, IWindow window = null)
        {
            // Converts the optional window with ToNSWindow, passing null when no window is given,
            // the same way as the progress overload below.
            MessageBox.ShowWaitProgress(message, action, window != null ? window.ToNSWindow() : null);
        }

        public void ShowWaitProgress(String message, int maxProgress, Action<IWaitProgressWindow> action, IWindow window = null)
        {
            // maxProgress and the action, which receives an IWaitProgressWindow, are forwarded
            // unchanged to MessageBox.
            MessageBox.ShowWaitProgress(message, maxProgress, action, window != null ? window.ToNSWindow() : null);
        }

        public void ShowWarningMessage(String message, bool forceModal = false)
        {
            MessageBox.ShowWarningMessage(message);
        }

        public void ShowWarningMessage(string message, string additionalInformation)
        {
            // Forwards the message together with additionalInformation to the two-argument
            // MessageBox overload.
            MessageBox.ShowWarningMessage(message, additionalInformation);
        }

		public void ShowWarningMessage(String message, IWindow window)
		{
            MessageBox.ShowWarningMessage(message, window.ToNSWindow());
        }

        /// <summary>
        /// Only OK confirms. The FriendlyName and FriendlyText returned are the values as left in
        /// the controller, which may differ from the inputs.
        /// </summary>
        public IUserChallengeResult ShowWaykChallenge(string friendlyName, string friendlyText)
        {
            WaykChallengeViewController controller = new WaykChallengeViewController() { FriendlyName = friendlyName, FriendlyText = friendlyText };

            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return new UserChallengeResult() { Cancel = true };
            }

            return new UserChallengeResult() { Cancel = false, FriendlyName = controller.FriendlyName, FriendlyText = controller.FriendlyText };
        }

        /// <summary>
        /// On OK the controller's Response is returned; any other result gives a canceled result
        /// with no response.
        /// </summary>
        public IUserChallengeQuestionResult ShowWaykChallengeQuestion(string question)
        {
            WaykChallengeQuestionViewController controller = new WaykChallengeQuestionViewController() { Question = question };

            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return new UserChallengeQuestionResult() { Cancel = true };
            }
            return new UserChallengeQuestionResult() { Cancel = false, Response = controller.Response };
        }

        /// <summary>
        /// Uses ShowDialog(null) rather than a sheet. It returns the controller's Items on OK and
        /// null otherwise.
        /// </summary>
        public Business.WebCustomAutoFillHtmlItem[] ShowWebCustomAutoFillPrompt(Business.WebCustomAutoFillHtmlItem[] items)
        {
            WebCustomAutoFillPromptViewController controller = new WebCustomAutoFillPromptViewController(items);

            if (controller.ShowDialog(null) != DialogResult.OK)
            {
                return null;
            }

            return controller.Items;
        }

        /// <summary>
        /// Only Cancel is treated as a cancel; any other result returns controller.MasterKey.
        /// </summary>
        public IXmlMasterKeyResult ShowXmlMasteyKeyLogin()
        {
            XmlDataSourceMasterKeyViewController controller = new XmlDataSourceMasterKeyViewController();
            
            if (DialogHelper.RunSheetForController(controller) == DialogResult.Cancel)
            {
                return new XmlMasterKeyResult() { Canceled = true };
            }

            return new XmlMasterKeyResult() { Canceled = false, MasterKey = controller.MasterKey };
        }

        public DialogResult ShowYesNoCancelErrorMessage(string message)
        {
            return MessageBox.ShowYesNoCancelErrorMessage(message);
        }

        /// <summary>
        /// Uses UIResources.butCancel as the cancel text and null as the informative text. Each
        /// longer overload supplies one more value to the same MessageBox method.
        /// </summary>
        public DialogResult ShowYesNoCancelMessage(IImage largeImage, string message, string yesText, string noText)
        {
            return MessageBox.ShowYesNoCancelMessage(largeImage, message, yesText, noText, UIResources.butCancel, null);
        }

        public DialogResult ShowYesNoCancelMessage(IImage largeImage, string message, string yesText, string noText, string cancelText)
        {
            return MessageBox.ShowYesNoCancelMessage(largeImage, message, yesText, noText, cancelText, null);
        }

        public DialogResult ShowYesNoCancelMessage(IImage largeImage, string message, string yesText, string noText, string cancelText, string informativeText)
        {
            return MessageBox.ShowYesNoCancelMessage(largeImage, message, yesText, noText, cancelText, informativeText);
        }

        /// <summary>
        /// The window is passed to MessageBox as an IWindow, without ToNSWindow.
        /// </summary>
        public DialogResult ShowYesNoCancelMessage(IImage largeImage, string message, string yesText, string noText, string cancelText, string informativeText, IWindow window)
        {
            return MessageBox.ShowYesNoCancelMessage(largeImage, message, yesText, noText, cancelText, informativeText, window);
        }

        public DialogResult ShowYesNoCancelWarningMessage(string message)
        {
            return MessageBox.ShowYesNoCancelWarningMessage(message);
        }

        public DialogResult ShowYesNoQuestionMessage(string message)
        {
            // Forwards with false as the second MessageBox argument.
            return MessageBox.ShowYesNoQuestionMessage(message, false);
        }

		public DialogResult ShowYesNoWarningMessage(string message)
        {
            return MessageBox.ShowYesNoWarningMessage(message);
        }

        /// <summary>
        /// On OK, both Passphrase and Key are set from controller.Yubikey, and TrustThisDevice is
        /// copied from the controller.
        /// </summary>
        public ISharePasswordResult ShowYubikeyLogin()
        {
            YubicoLoginViewController controller = new YubicoLoginViewController();

            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return new SharePasswordResult() { Canceled = true };
            }

            return new SharePasswordResult() { Canceled = false,  Passphrase = controller.Yubikey, Key = controller.Yubikey, TrustThisDevice = controller.TrustThisDevice };
        }

		/// <summary>
		/// Only OK confirms; the result then carries the controller's Password.
		/// </summary>
		public IZohoLoginResult ShowZohoLogin()
        {
            ZohoLoginViewController controller = new ZohoLoginViewController();

            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return new ZohoLoginResult() { Cancel = true };
            }

            return new ZohoLoginResult() { Cancel = false, Password = controller.Password };
        }

        public void Sleep(int sleepTime)
        {
            Client.MessageBox.Sleep(sleepTime);
        }

        public void TryFocus(Business.Connection connection)
        {
            // Focuses an embedded view whose Connection compares equal (==) to the given
            // connection.
            bool focused = EmbeddedViewManager.FocusEmbeddedView(c => c.Connection == connection);
        }

        public bool UnlockUI()
        {
            // Casts MainForm to IMainForm, which throws InvalidCastException if it does not
            // implement it, and returns Unlock's result.
            return ((IMainForm)GlobalManager.MainForm).Unlock();
        }

        public void UpdateNavigationTabLocation()
        {
            GlobalManager.MainForm.UpdateNavigationTabLocation();
        }
        /// <summary>
        /// The controller is preloaded with the DPS image, label and the saved password and
        /// username, in that order. On OK both values are written back and SaveUserSettings
        /// persists them. Any other result leaves the settings untouched and returns false.
        /// </summary>
        public bool ShowDPSMyAccountSettings()
        {
            using (PasswordUserNameMyAccountSettingsViewController controller = new PasswordUserNameMyAccountSettingsViewController(ImageResources.CredentialDPSLarge, BusinessResources.CredentialResolverConnectionType_DPS, DataSourceManager.UserSettings.DPSPassword, DataSourceManager.UserSettings.DPSUsername))
            {
                if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
                {
                    DataSourceManager.UserSettings.DPSUsername = controller.Username;
                    DataSourceManager.UserSettings.DPSPassword = controller.Password;
                    DataSourceManager.SaveUserSettings();
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Reports only whether the sheet ended with OK; nothing is written to user settings in
        /// this method.
        /// </summary>
        public bool ShowHubCredentialsMyAccountSettings()
        {
            using (HubCredentialsMyAccountSettingsViewController controller = new HubCredentialsMyAccountSettingsViewController())
            {
                return DialogHelper.RunSheetForController(controller) == DialogResult.OK;
            }
        }

        /// <summary>
        /// Same pattern as the DPS method, but reading and writing the Keeper username and password
        /// fields.
        /// </summary>
        public bool ShowKeeperMyAccountSettings()
        {
            using (PasswordUserNameMyAccountSettingsViewController controller = new PasswordUserNameMyAccountSettingsViewController(ImageResources.CredentialKeeperLarge, BusinessResources.CredentialResolverConnectionType_KeeperEnterprise, DataSourceManager.UserSettings.KeeperPassword, DataSourceManager.UserSettings.KeeperUsername))
            {
                if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
                {
                    DataSourceManager.UserSettings.KeeperUsername = controller.Username;
                    DataSourceManager.UserSettings.KeeperPassword = controller.Password;
                    DataSourceManager.SaveUserSettings();
                    return true;
                }

                return false;
            }
        }

        public bool ShowOnePasswordMyAccountSettings()
        {
            using (OnePasswordMyAccountSettingViewController controller = new OnePasswordMyAccountSettingViewController())
            {
                // Returns true only for DialogResult.OK, disposing the controller when the using
                // block ends.
                return DialogHelper.RunSheetForController(controller) == DialogResult.OK;
            }
        }

        /// <summary>
        /// Returns null without showing any UI.
        /// </summary>
        public PasswordManagerAccess.OnePassword.Ui.Passcode ShowOnePasswordTwoFactorLogin()
        {
            return null;
        }

        public void ShowWaitingForPortKnock()
        {
        }

        public bool ShowPassPortalMyAccountSettings()
        {
            using (PassPortalMyAccountSettingsViewController controller = new PassPortalMyAccountSettingsViewController())
            {
                // Reports only whether the sheet ended with OK.
                return DialogHelper.RunSheetForController(controller) == DialogResult.OK;
            }
        }

        /// <summary>
        /// returnEntry stays null unless the sheet returns OK. The selected entry is copied out
        /// before the using block disposes the controller.
        /// </summary>
        public EntrySummary SelectDpsEntry(IRDMSConnectionDataSource datasource, Guid repositoryId)
        {
            EntrySummary returnEntry = null;

            using (SelectDPSEntryViewController controller = new SelectDPSEntryViewController(datasource, repositoryId))
            {
                if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
                {
                    returnEntry = controller.SelectedEntry;
                }
            }

            return returnEntry;
        }
    }
}
