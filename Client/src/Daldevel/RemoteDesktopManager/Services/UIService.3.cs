/*
 * Connects connection-engine and business requests to GTK windows or to the UIManager and
 * ActionManager helpers. It turns each window's response code into a result object, a bool, or a
 * Windows Forms DialogResult. Most methods build a window, call Run, compare the integer it
 * returns with a Gtk.ResponseType, and read the window's properties only on the accepting
 * response. The window is disposed in a finally block or by a using declaration, so properties are
 * always read before disposal. ShowBRAROVANOauthAuthentication instead starts a login flow on a
 * background task while a waiting view is shown, then blocks until that task finishes.
 */
using Core;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.Licensing.Enums;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Server.ApiWrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService : IUIService, IService
    {
        /// <summary>
        /// Passes every argument unchanged to UIManager and returns its answer as is.
        /// </summary>
        public bool ShowConnectionAlreadyOpenedConfirmation(ConnectionEngine engine, Connection connection, string userName, string databaseUsername, string connectionUser, string computerName, string openedSince, string comment, string session)
        {
            return UIManager.ShowConnectionAlreadyOpenedConfirmation(engine, connection, userName, databaseUsername, connectionUser, computerName, openedSince, comment, session);
        }

        /// <summary>
        /// Only the concrete ConnectionEditorParameters type can be handed to ActionManager, so any
        /// other implementation of the interface yields a non-edited result without opening an
        /// editor.
        /// </summary>
        public IConnectionEditorResult ShowConnectionEditor(ConnectionEngine engine, IConnectionEditorParameters connectionEditorParameters)
        {
            // The pattern test also fails for null, so a null parameter object takes the same
            // Edited = false path.
            if (!(connectionEditorParameters is ConnectionEditorParameters ceParameters))
            {
                return new ConnectionEditorResult()
                {
                    Edited = false
                };
            }

            // Edited is true only for DialogResult.OK; Cancel or any other result from the editor
            // maps to false.
            return new ConnectionEditorResult()
            {
                Edited = ActionManager.ShowConnectionEditor(engine, ceParameters) == System.Windows.Forms.DialogResult.OK
            };
        }

        /// <summary>
        /// Returns the comment and ticket-number pair produced by UIManager without changes.
        /// </summary>
        public (string comment, string ticketNumber) ShowConnectionLogCloseConnectionCommentView(ConnectionEngine engine, string connectionName, DateTime startDate, string logTicketNumber, bool commentIsRequired, bool ticketNumberIsRequired)
        {
            return UIManager.ShowConnectionLogCloseConnectionCommentView(connectionName, startDate, logTicketNumber, commentIsRequired, ticketNumberIsRequired);
        }

        public void ShowConnectionLogClosePrompt(ConnectionEngine engine, ConnectionLogEntity connectionLog)
        {
            UIManager.ShowConnectionLogClosePrompt(connectionLog);
        }

        public void ShowConnectionLogEntryView(ConnectionEngine engine, ConnectionLogEntity connectionLogRow)
        {
            // The window shows a single log entry; the value returned by Run is discarded, and the
            // finally block disposes the window even if Run throws.
            var window = new Client.Windows.ConnectionLogEntryWindow(connectionLogRow);

            try
            {
                window.Run();
            }
            finally
            {
                window.Dispose();
            }
        }

        public ILogOpenConnectionComment ShowConnectionLogOpenConnectionCommentView(ConnectionEngine engine, string connectionName, bool commentIsRequired, bool ticketNumberIsRequired, bool isOpenCredentialComment = false, string comment = null, string ticketNumber = null)
        {
            return UIManager.ShowConnectionLogOpenConnectionCommentView(connectionName, commentIsRequired, ticketNumberIsRequired, isOpenCredentialComment, comment, ticketNumber);
        }

        public void ShowConnectionLogOpenPrompt(ConnectionEngine engine, ConnectionLogEntity connectionLog)
        {
            UIManager.ShowConnectionLogOpenPrompt(connectionLog);
        }

        /// <summary>
        /// Returns true only for an Ok response; Cancel, closing the window or any other code gives
        /// false.
        /// </summary>
        public bool ShowConnectionApprovalConfirmationPrompt(ConnectionApprovalConfirmationType approvalType, Connection currentConnection, ConnectionEngine engine)
        {
            var window = new Client.Windows.ConnectionApprovalConfirmationPromptWindow(approvalType, currentConnection);

            try
            {
                return window.Run() == (int)Gtk.ResponseType.Ok;
            }
            finally
            {
                window.Dispose();
            }
        }

        public BaseConnectionOverride ShowConnectionOverrideView(ConnectionEngine engine, Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode, bool supportPAMCredentials)
        {
            // The using declaration disposes the window when the method returns, which is after
            // ConnectionOverride has been read below.
            using var window = new Client.Windows.Overrides.ConnectionOverrideSettingsWindow(connectionOverride, currentConnection, connectionOverrideMode, supportPAMCredentials);
            // A null return means the user did not accept, so callers must check for null before
            // applying an override.
            if (window.Run() != (int)Gtk.ResponseType.Ok)
            {
                return null;
            }

            return window.ConnectionOverride;
        }

        /// <summary>
        /// On cancel the result carries no Message; the edited text is copied from the window only
        /// on Ok.
        /// </summary>
        public IStatusMessageResult ShowConnectionStatusMessage(ConnectionEngine engine, Connection connection, string message)
        {
            var window = new Client.Windows.ConnectionStatusMessageWindow(connection, message);

            try
            {
                if (window.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return new StatusMessageResult()
                    {
                        Canceled = true
                    };
                }

                return new StatusMessageResult()
                {
                    Canceled = false,
                    Message = window.Message
                };
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// The defaults are returned as they stand unless the delegate passed to
        /// ThreadManager.Invoke has run and assigned them before Invoke returns.
        /// </summary>
        public (string, string, System.Net.CookieCollection) ShowCyberArkSSOLogin(ConnectionEngine engine, string idpSignInURL, bool isCloud)
        {
            string samlResponse = string.Empty;
            string accessToken = string.Empty;
            // Starts as an empty collection, so a cancelled login returns empty cookies rather
            // than null.
            var cookies = new System.Net.CookieCollection();

            using (var cyberArkSSOLoginWindow = new Client.Views.Login.CyberArkSSOLoginView(idpSignInURL))
            {
                ThreadManager.Invoke(() =>
                {
                    // On any response other than Ok, the SAML response is empty and the access
                    // token is null, so callers can test either value to detect cancellation.
                    if (cyberArkSSOLoginWindow.Run() != (int)Gtk.ResponseType.Ok)
                    {
                        samlResponse = string.Empty;
                        accessToken = null;
                        return;
                    }

                    samlResponse = cyberArkSSOLoginWindow.SAMLResponse;
                    cookies = cyberArkSSOLoginWindow.Cookies;
                    accessToken = cyberArkSSOLoginWindow.AccessToken;
                }, false);
                    
                // The tuple is built inside the using block, so the window is disposed only after
                // its values have been copied out.
                return (samlResponse, accessToken, cookies);
            }
        }

        /// <summary>
        /// Returns a host choice for the given connections, optionally restricted to the listed
        /// remote machines.
        /// </summary>
        public ICyberArkHostResult ShowCyberArkSelectHost(ConnectionEngine engine, Connection[] connections, string[] remoteMachines = null, bool accessRestrictedToRemoteMachines = false)
        {
            var window = new Client.Windows.Select.SelectCyberArkHostWindow(connections, remoteMachines, accessRestrictedToRemoteMachines);

            try
            {
                if (window.Run() != (int)Gtk.ResponseType.Ok)
                {
                    // A cancelled choice has an empty SelectedHost and no SelectedConnection.
                    return new CyberArkHost()
                    {
                        Canceled = true,
                        SelectedHost = string.Empty
                    };
                }

                return new CyberArkHost()
                {
                    Canceled = false,
                    SelectedHost = window.SelectedHost,
                    SelectedConnection = window.SelectedConnection
                };
            }
            finally
            {
                window.Dispose();
            }
        }

        public IDashlaneLoginResult ShowDashlaneTwoFactorLogin(ConnectionEngine engine, DashlanePasscodeType passcodeType)
        {
            // Picks the prompt text from the passcode type: Google selects the enter-code text,
            // while Email and any other value fall back to the email-on-the-way text.
            var message = passcodeType switch
            {
                DashlanePasscodeType.Google => Properties.MsgResources.DashlaneGoogleAuthEnterCode,
                DashlanePasscodeType.Email => Properties.MsgResources.DashlaneEmailOnTheWay,
                _ => Properties.MsgResources.DashlaneEmailOnTheWay
            };

            var window = new Client.Windows.Login.DashlaneValidationCodeWindow(passcodeType);

            try
            {
                {
                    // Three outcomes: Ok returns the typed token and the remember flag, Reject
                    // returns Retry with no token, and any other response, such as closing the
                    // window, returns Canceled.
                    var response = (Gtk.ResponseType)window.Run();

                    if (response == Gtk.ResponseType.Ok)
                    {
                        return new DashlaneLoginResult()
                        {
                            Result = window.Token,
                            Remember = window.RememberMe
                        };
                    }
                    else if (response == Gtk.ResponseType.Reject)
                    {
                        return new DashlaneLoginResult()
                        {
                            Retry = true
                        };
                    }
                    else
                    {
                        return new DashlaneLoginResult()
                        {
                            Canceled = true
                        };
                    }
                }
            }
            finally
            {
                window.Dispose();
            }
        }

        public BaseConnectionOverride ShowDataEntryOverrideView(ConnectionEngine engine, Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode)
        {
            using var window = new Client.Windows.Overrides.DataEntryOverrideSettingsWindow(connectionOverride, currentConnection, connectionOverrideMode, false);

            if (window.Run() != (int)Gtk.ResponseType.Ok)
            {
                return null;
            }

            return window.ConnectionOverride;
        }

        public void ShowDiagnoseMCDFOfflineCache(BaseConnectionDataSource dataSource)
        {
            // DataSource is set through the initializer so the window has it before Run; the
            // window is disposed once Run returns.
            var window = new Client.Windows.DiagnoseMCDFOfflineCacheWindow()
            {
                DataSource = dataSource,
            };
            
            window.Run();
            window.Dispose();
        }

        public void ShowDiagnoseSQLiteOfflineCache(BaseConnectionDataSource dataSource, bool cache)
        {
            // Same as the MCDF diagnostic, with the Cache flag also set before Run.
            var window = new Client.Windows.DiagnoseSQLiteOfflineCacheWindow()
            {
                DataSource = dataSource,
                Cache = cache
            };

            window.Run();
            window.Dispose();
        }

        /// <summary>
        /// Maps the window's three possible outcomes onto DialogResult values for the caller.
        /// </summary>
        public IDropboxWaitingResult ShowWaitingForDropBox(ConnectionEngine engine, Dropbox.Api.PKCEOAuthFlow oAuthFlow, bool redirect)
        {
            var window = new Client.Windows.WaitingForDropboxWindow(oAuthFlow,redirect);
            try
            {
                var response = window.Run();
                // Yes returns DialogResult.Yes with an empty code, so the caller gets no code from
                // the window on this path.
                if (response == (int)Gtk.ResponseType.Yes)
                {
                    return new SelectWaitingDropboxResult()
                    {
                        Result = System.Windows.Forms.DialogResult.Yes,
                        Code = string.Empty
                    };
                }
                else if (response == (int)Gtk.ResponseType.Ok)
                {
                    return new SelectWaitingDropboxResult()
                    {
                        Result = System.Windows.Forms.DialogResult.OK,
                        Code = window.Code
                    };
                }
                else
                {
                    // Any other response, closing the window included, becomes Cancel with an
                    // empty code.
                    return new SelectWaitingDropboxResult()
                    {
                        Result = System.Windows.Forms.DialogResult.Cancel,
                        Code = string.Empty
                    };
                }
            }
            finally
            {
                window.Dispose();
            }
        }

        public System.Windows.Forms.DialogResult ShowWaitingForLucid()
        {
            var window = new Client.Windows.WaitingForLucidWindow();

            try
            {
                // Ok maps to DialogResult.OK and every other response maps to Cancel.
                return window.Run() == (int)Gtk.ResponseType.Ok ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel;
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Shows the Duo window for the given device and account, and reports whether access was
        /// granted.
        /// </summary>
        public IDuoAuthenticationResult ShowDuoAuthenticationLogin(ConnectionEngine engine, DuoDevice device, string accountName, Func<DuoCapability, string, string, CancellationToken?, RDMSLoginInfo> getDuoAuthenticationChoice = null)
        {
            using var window = new Client.Windows.TwoFactorAuthentication.DuoAuthenticationWindow(device)
            {
                AccountName = accountName
            };
            if (window.Run() != (int)Gtk.ResponseType.Ok)
            {
                // A cancelled window always reports IsAllowed as false.
                return new DuoAuthenticationResult()
                {
                    Canceled = true,
                    IsAllowed = false
                };
            }

            // Not being cancelled does not imply access: IsAllowed, the login info and the
            // passcode all come from the window's state after an Ok response.
            return new DuoAuthenticationResult()
            {
                Canceled = false,
                IsAllowed = window.IsAllowed,
                LoginInfo = window.RDMSLoginInfo,
                Passcode = window.Passcode
            };
        }

        /// <summary>
        /// The OAuth flow runs on a thread-pool task while the waiting view runs on the calling
        /// thread; the method returns only after that task has finished, whatever the user did in
        /// the view.
        /// </summary>
        public bool ShowBRAROVANOauthAuthentication(RDMSWebClient webClient, ref string refreshToken, string loginHint = null, bool isWindowsAuth = false, bool isPortableLicense = false)
        {
            var window = new Client.Views.Login.BRAROVANAuthenticationWaitingView();
            var userCancel = false;
            var tokenSource = new CancellationTokenSource();
            
            var oldRefreshToken = refreshToken;
            try
            {
                // The token passed to Task.Run only stops the task if it is cancelled before the
                // task starts; after that, stopping depends on the flow itself, which is why
                // UserCanceled is also set on the client.
                var waitingForCodeLoginTask = Task.Run(() => webClient.OauthLoginFlow(loginHint, true, isWindowsAuth, isPortableLicense), tokenSource.Token);
                var response = (Gtk.ResponseType)window.Run();
                // Both the Cancel button and closing the window count as a user cancel.
                if (response == Gtk.ResponseType.Cancel || response == Gtk.ResponseType.DeleteEvent)
                {
                    userCancel = true;
                    tokenSource.Cancel();
                    // Marks the client as cancelled so the running OauthLoginFlow can see the
                    // user's choice.
                    webClient.UserCanceled = new bool?(true);
                }

                // Result blocks until the flow ends; if the task was cancelled before starting or
                // the flow threw, the AggregateException is caught below and the method returns
                // false.
                var result = waitingForCodeLoginTask.Result;
                var loginFlowResult = result.Item1;
                var refreshToken2 = result.Item2;
                // The caller's refresh token is replaced only on success; on failure or an
                // exception the ref argument keeps its original value.
                if (loginFlowResult)
                {
                    refreshToken = refreshToken2;
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as a plain false, so callers cannot tell a
                // failure from a rejected login.
                BusinessManager.LogService.LogError(ex);
                return false;
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// The order in which options are added sets both the button order and the index that maps
        /// back to an action.
        /// </summary>
        public DuplicateAction ShowDuplicateActionMessage(string message, bool addAllOptions)
        {
            // Example: without addAllOptions the list is Cancel 0, Ignore 1, Add 2, Overwrite 3;
            // with it, it is Cancel 0, Ignore 1, Add 2, AddAll 3, Overwrite 4, OverwriteAll 5.
            var options = new List<Tuple<string, DuplicateAction>>();
            options.Add(new Tuple<string, DuplicateAction>(Properties.UIResources.lblCancel, DuplicateAction.Cancel));
            options.Add(new Tuple<string, DuplicateAction>(Properties.UIResources.butIgnore, DuplicateAction.Ignore));
            options.Add(new Tuple<string, DuplicateAction>(Properties.UIResources.lblAdd, DuplicateAction.Add));
            if(addAllOptions)
            {
                options.Add(new Tuple<string, DuplicateAction>(Properties.UIResources.lblAddAll, DuplicateAction.AddAll));
            }

            options.Add(new Tuple<string, DuplicateAction>(Properties.UIResources.lblOverwrite, DuplicateAction.Overwrite));

            if (addAllOptions)
            {
                options.Add(new Tuple<string, DuplicateAction>(Properties.UIResources.lblOverwriteAll, DuplicateAction.OverwriteAll));
            }

            // Only the label texts are shown; UIManager returns the position of the chosen label.
            var response = UIManager.ShowActionsMessage(ImageResources.GetSvgLargeImage(SvgNames.Information), message, options.Select(option => option.Item1).ToArray());

            // The response must be a valid index into options; for example, index 4 means
            // Overwrite only when addAllOptions is true.
            return options[response].Item2;
        }

        public IConnectionLogResult ShowEditConnectionLogCloseConnectionCommentView(ConnectionLogEntity connectionLog)
        {
            return UIManager.ShowEditConnectionLogCloseConnectionComment(connectionLog);
        }

        /// <summary>
        /// A null log opens no window and is reported as cancelled.
        /// </summary>
        public IConnectionLogResult ShowEditConnectionLogNote(ConnectionEngine engine, ConnectionLogEntity connectionLog)
        {
            if (connectionLog == null)
            {
                return new ConnectionLogResult()
                {
                    Canceled = true
                };
            }

            var window = new Client.Windows.ConnectionLogNoteWindow(false);
            // The window is filled with the existing comment, so the user edits the current text
            // rather than starting from empty.
            window.Message = connectionLog.Comment;

            try
            {
                if (window.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return new ConnectionLogResult()
                    {
                        Canceled = true
                    };
                }

                // The comment text is returned only on Ok, and the result does not write it back
                // into connectionLog.
                return new ConnectionLogResult()
                {
                    Canceled = false,
                    Message = window.Message
                };
            }
            finally
            {
                window.Dispose();
            }
        }

        public IConnectionLogResult ShowEditConnectionLogOpenConnectionComment(ConnectionLogEntity connectionLog)
        {
            return UIManager.ShowEditConnectionLogOpenConnectionComment(connectionLog);
        }

        public void ShowEmbeddedPing(ConnectionEngine engine, string address, int port, int pingTimeout, bool pingUntilClosed, PingMode pingMode, Connection connection)
        {
        }

        /// <summary>
        /// Returns UIManager's answer for the exception's detail dialog.
        /// </summary>
        public bool ShowErrorDetailMessage(Exception exception, bool showSendToSupport = false)
        {
            return UIManager.ShowErrorDetailMessage(exception, showSendToSupport);
        }

        /// <summary>
        /// All error-message overloads call the same UIManager method, passing null for the
        /// informative text or owner window when an overload has none.
        /// </summary>
        public bool ShowErrorMessage(string message, string informativeText, bool direct = false, bool showSendToSupport = false)
        {
            return UIManager.ShowErrorMessage(message, informativeText, null, showSendToSupport);
        }

        public bool ShowErrorMessage(string message, bool direct = false, bool showSendToSupport = false)
        {
            return UIManager.ShowErrorMessage(message, null, null, showSendToSupport);
        }

        public bool ShowErrorMessage(string message, Core.IWindow inWindow, bool direct = false, bool showSendToSupport = false)
        {
            return UIManager.ShowErrorMessage(message, null, inWindow, showSendToSupport);
        }

        public bool ShowErrorMessage(string message, string informativeText, Core.IWindow inWindow, bool direct = false, bool showSendToSupport = false)
        {
            return UIManager.ShowErrorMessage(message, informativeText, inWindow, showSendToSupport);
        }

        public bool ShowExpiredSubscriptionMessage()
        {
            return UIManager.ShowExpiredSubscriptionMessage();
        }

        public void ShowModuleNotLicensed(Product productType, ConnectionEngine engine)
        {
            UIManager.ShowModuleNotLicensed(productType, engine);
        }

        public bool ShowFeatureNotSupported()
        {
            return UIManager.ShowFeatureNotSupported();
        }
        public bool ShowFeatureNotSupported(string message)
        {
            return UIManager.ShowFeatureNotSupported(message);
        }

        public bool ShowFeatureNotSupported(string message, bool downloadPreviousVersion)
        {
            return UIManager.ShowFeatureNotSupported(message);
        }

        /// <summary>
        /// The excluded choices are passed through so UIManager can leave them out of the prompt.
        /// </summary>
        public FileExistsResult ShowFileExists(string filename, params FileExistsResult[] exclude)
        {
            return UIManager.ShowFileExists(filename, exclude);
        }

        /// <summary>
        /// Returns Cancel with an empty token unless the view ends with Ok, in which case the
        /// view's token is returned.
        /// </summary>
        public (System.Windows.Forms.DialogResult, string) ShowKeeperSSOLogin(string actionInfoSsoLoginUrl)
        {
            var window = new Client.Views.Login.KeeperSSOLoginView(actionInfoSsoLoginUrl);

            try
            {
                if (window.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return (System.Windows.Forms.DialogResult.Cancel, string.Empty);
                }

                return (System.Windows.Forms.DialogResult.OK, window.Token);
            }
            finally
            {
                window.Dispose();
            }
        }

        public ISharePasswordResult ShowGoogleAuthenticatorLogin(ConnectionEngine engine, string account)
        {
            return UIManager.ShowGoogleAuthenticatorLogin(account);
        }

        public BaseConnectionOverride ShowGroupOverrideView(ConnectionEngine engine, Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode)
        {
            // Follows the same pattern as ShowConnectionOverrideView: null means not accepted,
            // otherwise the edited override is returned before disposal.
            using var window = new Client.Windows.Overrides.ConnectionGroupOverrideSettingsWindow(connectionOverride, currentConnection, connectionOverrideMode, true);
            if (window.Run() != (int)Gtk.ResponseType.Ok)
            {
                return null;
            }

            return window.ConnectionOverride;
        }

        /// <summary>
        /// Forwards the encryption context to UIManager and returns its result.
        /// </summary>
        public IHubOfflinePasswordResult ShowHubOfflinePassword(EncryptionContext lucidEncryptionContext)
        {
            return UIManager.ShowHubOfflinePassword(lucidEncryptionContext);
        }

        public System.Windows.Forms.DialogResult ShowHubEmergencyKitMessage()
        {
            // Passes three button labels, in the order validate online, already have the kit,
            // remind me later, to ShowYesNoCancelMessage, which turns the choice into a
            // DialogResult.
            return ShowYesNoCancelMessage(ImageResources.GetRibbonLarge(SvgNames.Information), Properties.MsgResources.YourEmergencyKitIsTheOnlyWayToRecoverAccessToYourDaldevelHubIfYouForgetYourPasswordMakeSureYouAlwaysHaveAValidKitStoredSecurelyAndAccessibleWhenNeeded, Properties.UIResources.lblValidateKitOnline, Properties.UIResources.lblIAlreadyHaveMyKit, Properties.BusinessResources.UpdateAction_RemindMeLater);
        }

        public ISharePasswordResult ShowLastPassLogin(ConnectionEngine engine, string accountName)
        {
            // The passphrase is copied from the window only on Ok; every other response is
            // Canceled.
            var window = new Client.Windows.LastPassPassphraseWindow(accountName);
            try
            {
                if (window.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return new SharePasswordResult()
                    {
                        Canceled = true
                    };
                }

                return new SharePasswordResult()
                {
                    Canceled = false,
                    Passphrase = window.Passphrase
                };
            }
            finally
            {
                window.Dispose();
            }
        }

        public IPasscodeResult ShowPasswordManagementTwoFactorLogin(ConnectionEngine engine, PasswordManagerAccessTwoFactorMode? mode, bool rememberMeVisible = true)
        {
            var window = new Client.Windows.PasswordManagementTwoFactorLoginWindow(mode, rememberMeVisible);
            try
            {
                // Only an explicit Cancel response cancels; any other code, DeleteEvent included,
                // returns the window's current ValidationCode and RememberDevice.
                if (window.Run() == (int)Gtk.ResponseType.Cancel)
                {
                    return new PasscodeResult()
                    {
                        Canceled = true
                    };
                }

                return new PasscodeResult()
                {
                    Canceled = false,
                    Result = window.ValidationCode,
                    Remember = window.RememberDevice
                };
            }
            finally
            {
                window.Dispose();
            }
        }

        public string ShowLoginPassword(string title = null, Daldevel.Drawing.Image icon = null, string passwordLabel = null, string host = null, bool isHideResponse = true, bool isMasterPassword = false, bool silentOnStartup = false, bool promptForSecurityToken = false, bool enableDontAskAgain = false)
        {
            // Passes the title, icon, label, host and hide-response flag on to UIManager.
            return UIManager.ShowLoginPassword(title, icon, passwordLabel, host, isHideResponse);
        }

        public (System.Windows.Forms.DialogResult, string[]) ShowPromptCmdParameter(ConnectionEngine engine, CustomParameters customParameters)
        {
            return UIManager.ShowPromptCmdParameter(customParameters);
        }

        public (System.Windows.Forms.DialogResult, SoftwareContactItem) ShowAssignLicense(string[] globalLicense, string id = "", string name = "", string license = "", string description = "")
        {
            // The optional arguments fill the window's fields when it opens.
            var window = new Client.Windows.AssignLicenseWindow(globalLicense, id, name, license, description);

            try
            {
                if (window.Run() != (int)Gtk.ResponseType.Ok)
                {
                    // On cancel the item is null, so callers must test the DialogResult before
                    // using the item.
                    return (System.Windows.Forms.DialogResult.Cancel, null);
                }

                // Builds a new SoftwareContactItem from the window's fields rather than updating
                // an existing one.
                return (System.Windows.Forms.DialogResult.OK, new SoftwareContactItem()
                {
                    ContactID = window.ContactID,
                    Name = window.ContactName,
                    License = window.ContactLicense,
                    Description = window.Description,
                });
            }
            finally
            {
                window.Dispose();
            }
        }

        public IDontAskAgainYesNoQuestionResult ShowDontAskAgainYesNoQuestion(string title, Daldevel.Drawing.Image icon, string message)
        {
            // The UIManager tuple holds the don't-ask-again flag first and the DialogResult
            // second.
            var userResponse = UIManager.ShowDontAskAgainYesNoQuestion(message);
            var dontAskAgain = userResponse.Item1;
            var result = userResponse.Item2;

            // Cancel is true only for DialogResult.No; Yes and any other result count as not
            // cancelled.
            return new DontAskYesNoQuestionResult()
            {
                DontAskAgain = dontAskAgain,
                Cancel = result == System.Windows.Forms.DialogResult.No,
            };
        }


        public void ShowMigrateDODtoHubPersonnal(DaldevelOnlineDriveConnectionDataSource source)
        {
            // Runs the migration window for the given source and disposes it afterwards; its
            // response is not used.
            var window = new Client.Windows.DataSources.MigrateDODToHubPersonalWindow(source);

            try
            {
                window.Run();
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Forwards the title and icon to UIManager and returns the username it gives back.
        /// </summary>
        public string ShowLoginUsername(ConnectionEngine engine, string title = null, Daldevel.Drawing.Image icon = null)
        {
            return UIManager.ShowLoginUsername(title, icon);
        }
    }
}
