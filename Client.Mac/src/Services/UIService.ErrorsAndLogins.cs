/*
 * These UIService members show the macOS dialogs, sheets and alerts for errors, messages, logins,
 * two-factor prompts, connection log comments and playlists. Most members build a view controller,
 * seed it with the caller's values, run it through DialogHelper.RunSheetForController and turn the
 * DialogResult into a result object that has a Canceled or Cancel flag. Plain messages, error
 * alerts, confirmations and the open panel are passed straight to DialogHelper, with an IWindow
 * turned into an NSWindow first where one is given. Several controllers are released in a finally
 * block, so their values are read into the result before the release runs. A few members test for
 * DialogResult.Cancel or DialogResult.None instead of OK, so other results take the opposite
 * branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Settings;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Core;
using Core.Graphics;
using Client;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.Resources;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService : IUIService, IService
    {
        /// <summary>
        /// Runs the Dropbox waiting controller as a modal dialog and hands its DialogResult back
        /// unchanged.
        /// </summary>
        public DialogResult ShowWaitingForDropBox()
        {
            // The using block disposes the controller once ShowDialog returns, so nothing may read
            // it after the dialog ends.
            using (var dialog = new DropboxWaitingViewController())
            {
                return dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Runs the Duo sheet for the given device and usage mode, then copies what the user chose
        /// into a DuoAuthenticationResult.
        /// </summary>
        public IDuoAuthenticationResult ShowDuoAuthenticationLogin(DuoDevice device, TwoFactorUsageMode usageMode, string accountName, System.Func<DuoCapability, string, string, RDMSLoginInfo> getDuoAuthenticationChoice = null)
        {
            var controller = new DuoAuthenticationViewController(device, usageMode);

            controller.AccountName = accountName;
            // The choice callback is set only when the caller supplies one; with null, the
            // controller's GetDuoAuthenticationChoice is not touched.
            if (getDuoAuthenticationChoice != null)
                controller.GetDuoAuthenticationChoice = getDuoAuthenticationChoice;

            // Only an OK result reads IsAllowed, RDMSLoginInfo and Passcode from the controller;
            // every other result counts as a cancel.
            if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
            {
                return new DuoAuthenticationResult
                {
                    Canceled = false,
                    IsAllowed = controller.IsAllowed,
                    LoginInfo = controller.RDMSLoginInfo,
                    Passcode = controller.Passcode,
                };
            }
            else
            {
                // A canceled result sets IsAllowed to false explicitly and leaves LoginInfo and
                // Passcode unset.
                return new DuoAuthenticationResult { Canceled = true, IsAllowed = false };
            }
        }

        /// <summary>
        /// Builds the caption and action pairs for a duplicate-entry alert and maps the clicked
        /// button back to its DuplicateAction.
        /// </summary>
        public DuplicateAction ShowDuplicateActionMessage(string message, bool addAllOptions)
        {
            // The order of the list is the order of the buttons, because the alert's returned
            // number becomes an index into this list.
            var buttons = new List<Tuple<string, DuplicateAction>>();
            buttons.Add(new Tuple<string, DuplicateAction>(UIResources.butCancel, DuplicateAction.Cancel));
            buttons.Add(new Tuple<string, DuplicateAction>(UIResources.butIgnore, DuplicateAction.Ignore));
            buttons.Add(new Tuple<string, DuplicateAction>(UIResources.butAdd, DuplicateAction.Add));

            // With addAllOptions the list holds six entries: Cancel, Ignore, Add, AddAll,
            // Overwrite, OverwriteAll. Without it, it holds four: Cancel, Ignore, Add, Overwrite.
            if (addAllOptions)
                buttons.Add(new Tuple<string, DuplicateAction>(UIResources.butAddAll, DuplicateAction.AddAll));

            buttons.Add(new Tuple<string, DuplicateAction>(UIResources.butOverwrite, DuplicateAction.Overwrite));
            if (addAllOptions)
                buttons.Add(new Tuple<string, DuplicateAction>(UIResources.butOverwriteAll, DuplicateAction.OverwriteAll));

            nint action = 0;
            // The first three captions go in as separate arguments and the rest as an array. For
            // example, with addAllOptions true a return of 5 gives index 4, which is Overwrite;
            // with it false, 4 gives index 3, which is also Overwrite.
            action = (nint)DialogHelper.RunAlert(NSAlertStyle.Informational, message, buttons[0].Item1, buttons[1].Item1, buttons[2].Item1, buttons.Skip(3).Select(x => x.Item1).ToArray()) - 1;
            // RunAlert numbers the buttons from 1 (the first is OK): less one, it is the list index.
            // This only holds while the captions passed above come in the same order as the list.
            return buttons[(int)action].Item2;
        }

        /// <summary>
        /// Shows the close-connection comment sheet for a log entry and returns the edited message
        /// and ticket number.
        /// </summary>
        public IConnectionLogResult ShowEditConnectionLogCloseConnectionCommentView(ConnectionLogEntity connectionLog)
        {
            // A null entry returns a canceled result without showing any sheet.
            if (connectionLog == null)
                return new ConnectionLogResult { Canceled = true };

            var controller = new ConnectionLogCloseConnectionCommentViewController();
            // The sheet is filled with the entry's name and its start and end times, and the
            // message starts from ClosePrompt.
            controller.LoadDataInControls(connectionLog.ConnectionName, connectionLog.StartDateTime, connectionLog.EndDateTime);
            controller.Message = connectionLog.ClosePrompt;
            controller.TicketNumber = connectionLog.TicketNumber;

            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return new ConnectionLogResult { Canceled = true };
            }

            // The result carries the controller's values, not the entry's, so edits only go back
            // to the caller through this object.
            return new ConnectionLogResult { Canceled = false, Message = controller.Message, TicketNumber = controller.TicketNumber };
        }

        /// <summary>
        /// Edits a log entry's Comment in a note sheet. A null entry or any result other than OK
        /// returns Canceled.
        /// </summary>
        public IConnectionLogResult ShowEditConnectionLogNote(ConnectionLogEntity connectionLog)
        {
            if (connectionLog == null)
                return new ConnectionLogResult { Canceled = true };

            var controller = new ConnectionLogNoteViewController();
            controller.Message = connectionLog.Comment;
            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return new ConnectionLogResult { Canceled = true };
            }

            return new ConnectionLogResult { Canceled = false, Message = controller.Message };
        }

        /// <summary>
        /// Shows the open-connection comment sheet, seeded from the entry's ConnectionName, Prompt
        /// and TicketNumber.
        /// </summary>
        public IConnectionLogResult ShowEditConnectionLogOpenConnectionComment(ConnectionLogEntity connectionLog)
        {
            if (connectionLog == null)
                return new ConnectionLogResult { Canceled = true };

            // The constructor argument is false here; what it switches inside the controller is
            // not shown in this code.
            var controller = new ConnectionLogOpenConnectionCommentViewController(false);
            controller.ConnectionName = connectionLog.ConnectionName;
            controller.Message = connectionLog.Prompt;
            controller.TicketNumber = connectionLog.TicketNumber;
            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return new ConnectionLogResult { Canceled = true };
            }

            return new ConnectionLogResult { Canceled = false, Message = controller.Message, TicketNumber = controller.TicketNumber };
        }

        /// <summary>
        /// Returns the edited playlist on OK, or null when the input is null or the sheet is not
        /// confirmed.
        /// </summary>
        public ConnectionPlayList ShowEditPlayList(ConnectionPlayList playList)
        {
            if (playList == null)
                return null;

            // The editor works on the value that PlayListManager.ClonePlayList returns, wrapped in
            // a ConnectionPlayListModel, and not on playList itself.
            var controller = new PlayListEditorViewController(new Client.Scaffolds.ConnectionPlayListModel(PlayListManager.ClonePlayList(playList)), false);
            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return null;
            }

            // The returned playlist is the one held by the editor's model after editing.
            return controller.ConnectionPlayListModel.ConnectionPlayList;
        }

        /// <summary>
        /// Opens the terminal sessions view inside the embedded view area for the connection.
        /// </summary>
        public void ShowEmbeddedTerminalSessions(Connection connection, string host, string domain, string username, string password)
        {
            var controller = new EmbeddedTerminalSessionsViewController();
            controller.Initialize(connection, host, username, domain, password);
            // Initialize runs before Open, so the controller has its connection and credentials
            // before it is shown.
            var tuple = EmbeddedViewManager.Open(connection, controller);
            // Sessions are refreshed only when EmbeddedViewManager.Open returns a non-null value.
            if (tuple != null)
            {
                controller.RefreshTerminalSessions();
            }
        }

        public bool ShowErrorDetailMessage(Exception exception)
        {
            return DialogHelper.ShowErrorDetailMessage(exception);
        }

        /// <summary>
        /// Each ShowErrorMessage overload uses the Critical alert style and passes direct on to
        /// DialogHelper with its value unchanged.
        /// </summary>
        public bool ShowErrorMessage(string message, bool direct = false)
        {
            return DialogHelper.ShowErrorMessage(message: message, style: NSAlertStyle.Critical, direct: direct);
        }

        public bool ShowErrorMessage(string message, string informativeText, bool direct = false)
        {
            return DialogHelper.ShowErrorMessage(message: message, informativeText: informativeText, style: NSAlertStyle.Critical, direct: direct);
        }

        /// <summary>
        /// These overloads turn the IWindow into an NSWindow so the alert can be tied to that
        /// window.
        /// </summary>
        public bool ShowErrorMessage(string message, IWindow inWindow, bool direct = false)
        {
            NSWindow window = inWindow.ToNSWindow();
            return DialogHelper.ShowErrorMessage(message: message, style: NSAlertStyle.Critical, inWindow: window, direct: direct);
        }

        public bool ShowErrorMessage(string message, string informativeText, IWindow inWindow, bool direct = false)
        {
            NSWindow window = inWindow.ToNSWindow();
            return DialogHelper.ShowErrorMessage(message: message, informativeText:informativeText, style: NSAlertStyle.Critical, inWindow: window, direct: direct);
        }

        public bool ShowExpiredSubscriptionMessage()
        {
            return DialogHelper.ShowExpiredSubscriptionMessage();
        }

        /// <summary>
        /// Builds the default message, which names the application and the Enterprise edition, and
        /// passes it to the message overload.
        /// </summary>
        public bool ShowFeatureNotSupported()
        {
            // The application name goes into the edition message, alongside the Enterprise edition
            // label.
            return ShowFeatureNotSupported(string.Format(MsgResources.ThisFeatureIsOnlyAvailableInXYEdition, ApplicationManager.ApplicationName, BusinessResources.ApplicationEdition_Enterprise));
        }

        /// <summary>
        /// Goes on to the two-argument overload with false as its second argument.
        /// </summary>
        public bool ShowFeatureNotSupported(string message)
        {
            return ShowFeatureNotSupported(message, false);
        }

        /// <summary>
        /// Shows the free-upgrade-over sheet and calls ActionManager.RegisterVersion when the sheet
        /// ends with DialogResult.None.
        /// </summary>
        public void ShowFreeUpgradePeriodOver()
        {
            var controller = new FreeUpgradePeriodOverMessageViewController();
            if (DialogHelper.RunSheetForController(controller) == DialogResult.None)
            {
                ActionManager.RegisterVersion();
            }
        }

        /// <summary>
        /// Asks for a Google Authenticator code for the given account; any result other than OK
        /// returns a canceled SharePasswordResult.
        /// </summary>
        public ISharePasswordResult ShowGoogleAuthenticatorLogin(string account)
        {
            var controller = new GoogleAuthenticatorLoginViewController();
            controller.Account = account;

            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return new SharePasswordResult { Canceled = true };
            }

            // TrustThisDevice is copied from the controller along with the entered key.
            return new SharePasswordResult { Canceled = false, Passphrase = controller.Key, Key = controller.Key, TrustThisDevice = controller.TrustThisDevice };
        }

        /// <summary>
        /// Waits for Google Drive authentication and reports the refresh token and success flag the
        /// controller stored.
        /// </summary>
        public IGoogleDriveAuthenticationResult ShowGoogleDriveAuthentication()
        {
            var controller = new GoogleDriveWaitingViewController();
            try
            {
                // The DialogResult is not tested, so the result always comes from
                // GoogleDriveAuthenticationResult, whatever way the sheet ended.
                var dialogResult = DialogHelper.RunSheetForController(controller);
                var isSuccess = controller.GoogleDriveAuthenticationResult.Item2;

                // The return value is built before the finally block runs, so the tuple is read
                // before the controller is released.
                return new GoogleDriveAuthenticationResult { RefreshToken = controller.GoogleDriveAuthenticationResult.Item1, Success = isSuccess };
            }
            finally
            {
                controller.Release();
            }
        }
        /// <summary>
        /// Runs the GoToAssist login sheet and returns the controller's Code. The sheet's result is
        /// not checked, so a dismissed sheet returns whatever Code holds.
        /// </summary>
        public string ShowGoToAssistLogin(string username, string password, bool autoLogin, string redirectUrl, string authenticationUrl)
        {
            var controller = new GoToAssistLoginViewController(username, password, autoLogin, redirectUrl, authenticationUrl);
            var result = DialogHelper.RunSheetForController(controller);
            return controller.Code;
        }

        /// <summary>
        /// Edits a connection override in a sheet. It returns the controller's ConnectionOverride
        /// on OK and null otherwise.
        /// </summary>
        public BaseConnectionOverride ShowGroupOverrideView(Connection currentConnection,
            BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode)
        {
            var controller = new GroupOverrideViewController(connectionOverride, currentConnection, connectionOverrideMode);
            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return null;
            }
            return controller.ConnectionOverride;
        }

        /// <summary>
        /// Asks for the offline password of the hub encryption context and returns the private key
        /// bytes it yields.
        /// </summary>
        public IHubOfflinePasswordResult ShowHubOfflinePassword(EncryptionContext lucidEncryptionContext)
        {
            var controller = new HubOfflinePasswordViewController(lucidEncryptionContext);
            try
            {
                if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
                {
                    return new HubOfflinePasswordResult { Canceled = true };
                }

                // PrivateKeyBytes is read inside the try, before Release in the finally block.
                return new HubOfflinePasswordResult { Canceled = false, PrivateKeyBytes = controller.PrivateKeyBytes };
            }
            finally
            {
                controller.Release();
            }
        }

        /// <summary>
        /// Lists the playlists built from the given connections and returns the one picked, or null
        /// if the sheet is not confirmed.
        /// </summary>
        public ConnectionPlayList ShowLastOpenPlayList(Connection[] connections)
        {
            var controller = new LastOpenedPlayListViewController();
            // Connections are loaded before the sheet runs, so the list is full when the sheet
            // appears.
            controller.LoadConnections(connections);
            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return null;
            }

            return controller.SelectedConnectionPlayList;
        }

        /// <summary>
        /// Asks for a LastPass passphrase for the account and returns only the entered password as
        /// Passphrase.
        /// </summary>
        public ISharePasswordResult ShowLastPassLogin(string accountName)
        {
            var controller = new LastPassPassphraseViewController();
            controller.AccountName = accountName;
            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return new SharePasswordResult { Canceled = true };
            }

            return new SharePasswordResult { Canceled = false, Passphrase = controller.Password};
        }

        /// <summary>
        /// Asks for a password-manager two-factor code, with the remember-me control shown or
        /// hidden by rememberMeVisible.
        /// </summary>
        public IPasscodeResult ShowPasswordManagementTwoFactorLogin(PasswordManagerAccessTwoFactorMode? mode, bool rememberMeVisible = true)
        {
            var controller = new PasswordManagerAccess2FAViewController(mode, rememberMeVisible);
            try
            {
                // Only Cancel counts as canceled here; OK, None or any other result returns the
                // code and the Remember choice.
                if (DialogHelper.RunSheetForController(controller) == DialogResult.Cancel)
                {
                    return new PasscodeResult { Canceled = true };
                }

                return new PasscodeResult { Canceled = false, Result = controller.AuthenticationCode, Remember = controller.Remember };                
            }
            finally
            {
                controller.Release();
            }
        }

        /// <summary>
        /// Same flow for the out-of-band prompt: only Cancel is a cancel, and the passcode is read
        /// before the controller is released.
        /// </summary>
        public IPasscodeResult ShowPasswordManagerAccessOOB2FA(string title)
        {
            var controller = new PasswordManagerAccessOOB2FAViewController(title, false);
            try
            {
                if (DialogHelper.RunSheetForController(controller) == DialogResult.Cancel)
                {
                    return new PasscodeResult { Canceled = true };
                }

                return new PasscodeResult { Canceled = false, Result = controller.Passcode };
            }
            finally
            {
                controller.Release();
            }
        }
        /// <summary>
        /// Returns the entered password, or string.Empty when the sheet is not confirmed, so an
        /// empty string stands for both a cancel and an empty entry.
        /// </summary>
        public string ShowLoginPassword(string title = null, IImage icon = null)
        {
            // The icon is converted with Daldevel.Drawing.Image.FromIImage here, while the
            // username controllers take the IImage as it is.
            var controller = new LoginPasswordViewController(title, Daldevel.Drawing.Image.FromIImage(icon));
            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return string.Empty;
            }
            return controller.Password;
        }

        /// <summary>
        /// Returns the entered username, or string.Empty when the sheet is not confirmed.
        /// </summary>
        public string ShowLoginUsername(string title = null, IImage icon = null)
        {
            var controller = new LoginUsernameViewController(title, icon);
            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return string.Empty;
            }
            return controller.Username;
        }

        /// <summary>
        /// Seeds the sheet with any username and password given and returns both on OK. This result
        /// type reports a cancel through Cancel, not Canceled.
        /// </summary>
        public IUserLoginResult ShowLoginUsernamePassword(string username = null, string password = null, string title = null, IImage icon = null)
        {
            var controller = new LoginUsernamePasswordViewController(username, password, title, icon);
            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return new UserLoginResult { Cancel = true };
            }
            return new UserLoginResult { Cancel = false, UserName = controller.Username, Password = controller.Password };
        }

        public void ShowMessage(string message)
        {
            DialogHelper.ShowMessage(message);
        }

        /// <summary>
        /// A null window stays null, so DialogHelper receives no parent window.
        /// </summary>
        public void ShowMessage(string message, IWindow window)
        {
            NSWindow nsWindow = null;
            if (window != null)
                nsWindow = window.ToNSWindow();
            DialogHelper.ShowMessage(message, nsWindow);
        }

        public void ShowMessage(string message, string informativeText)
        {
            DialogHelper.ShowMessage(message, informativeText);
        }

        /// <summary>
        /// Shows an informational alert with an extra button whose caption is actionButtonText;
        /// action is passed to DialogHelper with it.
        /// </summary>
        public void ShowMessageWithAction(string message, string informationText, string actionButtonText, EventHandler action)
        {
            DialogHelper.ShowMessageWithAction(message, informationText, NSAlertStyle.Informational, actionButtonText, action);
        }

        /// <summary>
        /// Shows the MySQL login through ThreadManager.Invoke and returns the result object that
        /// the delegate fills in.
        /// </summary>
        public IMySQLLoginResult ShowMySQLLogin(string userName, bool userNameEditable, string database, bool isOfflinePrompt = false)
        {
            // The result starts out canceled, so it stays canceled unless the delegate runs and
            // the sheet ends with OK.
            var mySQLLoginResult = new MySQLLoginResult { Cancel = true };

            // Passes the two flags to ThreadManager.Invoke as false, false; the delegate writes
            // into the captured mySQLLoginResult instead of returning a value.
            Daldevel.RemoteDesktopManager.Managers.ThreadManager.Invoke(() =>
            {
                var controller = new MySQLLoginViewController { UserName = userName, Schema = database, UserNameEditable = userNameEditable, IsOfflinePrompt = isOfflinePrompt };
                if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
                {
                    return;
                }

                mySQLLoginResult.Cancel = false;
                mySQLLoginResult.UserName = controller.UserName;
                // The plain password from the controller is turned into a SecureString before it
                // is stored.
                mySQLLoginResult.Password = Daldevel.Utils.StringUtils.ToSecureString(controller.Password);
            }, false, false);

            return mySQLLoginResult;
        }

        /// <summary>
        /// Maps three outcomes: OK keeps the password, None means the password was cleared, and
        /// anything else is a cancel.
        /// </summary>
        public IOfflinePasswordResult ShowOfflinePassword(string password, bool isForceClearVisible)
        {
            var controller = new OfflinePasswordViewController { Password = password, IsForceClearVisible = isForceClearVisible };

            var ret = DialogHelper.RunSheetForController(controller);

            if (ret == DialogResult.OK)
                return new OfflinePasswordResult { Password = controller.Password, Canceled = false, Cleared = false };

            // A None result still returns the controller's password, with Cleared set to true.
            if (ret == DialogResult.None)
                return new OfflinePasswordResult { Password = controller.Password, Canceled = false, Cleared = true };

            return new OfflinePasswordResult { Canceled = true, Cleared = false };
        }

        public bool ShowOKCancelConfirmationMessage(string message)
        {
            return DialogHelper.ShowOKCancelConfirmationMessage(message);
        }

        public DialogResult ShowOKCancelWarningMessage(string message)
        {
            return DialogHelper.ShowOKCancelWarningMessage(message);
        }

        /// <summary>
        /// Waits for OneDrive sign-in. On OK it returns the OneDriveApi and success flag from the
        /// controller's tuple, read before Release runs.
        /// </summary>
        public IOneDriveAuthenticationResult ShowWaitingForOneDrive()
        {
            var controller = new OneDriveWaitingViewController();
            try
            {
                if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
                {
                    // A result other than OK only sets DialogResult to Cancel and leaves
                    // OneDriveApi and Success unset.
                    return new OneDriveAuthenticationResult {DialogResult = DialogResult.Cancel};
                }

                return new OneDriveAuthenticationResult {DialogResult = DialogResult.OK, OneDriveApi = controller.OneDriveAuthenticationResult.Item1, Success = controller.OneDriveAuthenticationResult.Item2 };
            }
            finally
            {
                controller.Release();
            }
        }

        /// <summary>
        /// Asks for the passphrase of the named database and returns it as Passphrase on OK.
        /// </summary>
        public ISharePasswordResult ShowOnePasswordLogin(string database)
        {
            var controller = new OnePasswordPassphraseViewController() { Database = database };
            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return new SharePasswordResult { Canceled = true };
            }

            return new SharePasswordResult { Canceled = false, Passphrase = controller.Password };
        }

        /// <summary>
        /// Passes the extensions, the multiple-selection flag, the callback and the two options to
        /// DialogHelper with their values unchanged.
        /// </summary>
        public void ShowOpenPanel(string[] extensions, bool mutipleSelection, Action<string[]> action, bool asynchronous = true, bool resolveAliases = true)
        {
            DialogHelper.ShowOpenPanel(extensions, mutipleSelection, action, asynchronous, resolveAliases);
        }

        public bool ShowPackDataSource()
        {
            var controller = new PackDataSourceViewController();
            // This returns true only when the sheet ended with OK.
            return DialogHelper.RunSheetForController(controller) == DialogResult.OK;
        }

        /// <summary>
        /// Unlike most members here, both PassPortal prompts use the controller's ShowDialog and
        /// not a sheet. They return String.Empty when the dialog is not confirmed.
        /// </summary>
        public string ShowPassPortalOrganizationPassphrase()
        {
            var controller = new PassPortalOrganizationPassphraseViewController();
            if (controller.ShowDialog() != DialogResult.OK)
            {
                return String.Empty;
            }
            return controller.Passphrase;
        }

        public string ShowPassPortalTwoFactorLogin(string twoFactorType)
        {
            var controller = new PassPortalTwoFactorViewController(twoFactorType);
            if (controller.ShowDialog() != DialogResult.OK)
            {
                return String.Empty;
            }
            return controller.Code;
        }

        /// <summary>
        /// Both overloads call ActionManager.ShowPasswordGenerator; this one passes null as the
        /// security argument.
        /// </summary>
        public string ShowPasswordGenerator(bool withSelectButton)
        {
            return ActionManager.ShowPasswordGenerator(withSelectButton, null);
        }

        public string ShowPasswordGenerator(bool withSelectButton, object security)
        {
            return ActionManager.ShowPasswordGenerator(withSelectButton, security);
        }

        /// <summary>
        /// Builds the password-viewed message for the connection and shows the password history
        /// with it. The sheet's result is not used.
        /// </summary>
        public void ShowPasswordHistory(Connection connection)
        {
            var comment = ConnectionManager.GetMessagePasswordViewed(connection);
            var controller = new PasswordHistoryViewController(connection, comment);

            var result = DialogHelper.RunSheetForController(controller);
        }

        /// <summary>
        /// Returns true only when the account settings sheet ends with OK.
        /// </summary>
        public bool ShowPleasantPasswordServerMyAccountSettings(CredentialsConnection connection)
        {
            var controller = new PleasantPasswordServerMyAccountSettingsViewController(connection);
            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
                return false;
            return true;
        }

        /// <summary>
        /// Edits a PMPro token chosen from tokens. On OK it returns the inner PmProToken of the
        /// controller's token wrapper, and null otherwise.
        /// </summary>
        public PMProToken ShowPMProAccountEditor(PMProToken[] tokens, PMProToken currentToken, bool isNew, bool tokenOnly = false)
        {
            var controller = new PMProAccountEditorViewController(tokens, currentToken, isNew, tokenOnly);
            if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
            {
                return null;
            }
            return controller.PmProToken.PmProToken;
        }

        /// <summary>
        /// Only Cancel counts as canceled; any other result returns the entered passphrase.
        /// </summary>
        public ISharePasswordResult ShowPrivateKeyPassphrase()
        {
            var controller = new PrivateKeyPassphraseViewController();
            if(DialogHelper.RunSheetForController(controller) == DialogResult.Cancel)
            {
                return new SharePasswordResult { Canceled = true };
            }
            return new SharePasswordResult { Passphrase = controller.Passphrase, Canceled = false };
        }

        public Task<string> ShowPrivateKeyPassword()
        {
            return null;
        }
    }
}
