/*
 * Implements the client's user-interface service on GTK. Connection and data-source code calls it
 * to show dialogs and to get results back in toolkit-neutral form. Methods that build a window
 * here run it modally with Run(), map the returned GTK ResponseType code to a Windows Forms
 * DialogResult or to one of the small private result classes, and dispose the window on every exit
 * path. Many other members forward directly to UIManager. The wait-progress overloads with a
 * callback run the work inline and show no window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Threading;
using System.Windows.Forms;
using Daldevel.Cloud.ApiWrapper.Entities;
using Daldevel.Cloud.ApiWrapper.Managers;
using Daldevel.Cloud.ApiWrapper.Managers.Queries;
using Daldevel.Cloud.ApiWrapper.Managers.Queries.Input;
using Daldevel.Cloud.ApiWrapper.Managers.Queries.Result;
using Daldevel.Cloud.ApiWrapper.Shared;
using Daldevel.Cloud.ApiWrapper.Shared.Entities;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Clients.Params;
using Daldevel.Images;
using Daldevel.Rpc;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.ExecutionEngine;
using Daldevel.RemoteDesktopManager.Helpers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Security;
using Daldevel.ADAL;
using Daldevel.Cadeau;
using Daldevel.Server.Managers.Pam.Enums;
using Gtk;
using Core = Daldevel.RemoteDesktopManager.Core;
using Rde = RemoteDesktopManager.Core;
using Client.Windows;
using Client.Windows.TrueKey;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Services;
using KeeperSecurity.Authentication;
using KeeperSecurity.Authentication.Sync;
using RemoteDesktopManager.Core;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService : IUIService
    {
        public ITeamPassCredentialSelectionResult ShowTeamPassCredentialsSelection(ConnectionEngine engine, string host,
            string apikey, string username, bool usePersonal)
        {
            // The personal flag swaps the caller's API key for the one saved in the current user's
            // settings; host and username are always taken from the arguments.
            var credentialSelectionWindow = new SelectTeamPassEntryWindow(host,
                usePersonal ? DataSourceService.UserSettings.TeamPassApiKey : apikey, username);
            // Any response other than Ok, including closing the window, counts as a cancel, and
            // the window is disposed before returning.
            if (credentialSelectionWindow.Run() != (int)ResponseType.Ok)
            {
                credentialSelectionWindow.Dispose();
                return new TeamPassCredentialSelectionResult {Cancel = true};
            }

            // The selected entry is read into a local before Dispose, so the result's fields are
            // filled from that local rather than from the window after it is gone.
            var entry = credentialSelectionWindow.SelectedTeamPassItem;
            credentialSelectionWindow.Dispose();
            return new TeamPassCredentialSelectionResult {Cancel = false, AccountName = entry.Label, AccountID = entry.ID, Login = entry.Login, Password = entry.Password};
        }

        public string ShowTextFieldDialog(ConnectionEngine engine, string title, string defaultValue = null, string label = null, Core.IWindow window = null,
            bool hideCancelButton = false, string[] existingNames = null)
        {
            // The old name pre-fills the field, and a null label or default value is passed
            // through to the window unchanged.
            var dialog = new NewNameWindow
            {
                HeaderImage = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Rename, ImagePaletteType.BasePrimary),
                OldName = defaultValue,
                Label = label,
            };
            // With a null or empty title, the window keeps its own header text and Name; otherwise
            // the header shows the title and Name is cleared.
            if (!String.IsNullOrEmpty(title))
            {
                dialog.HeaderTitle = title;
                dialog.Name = string.Empty;
            }

            // Returns null when the user does not confirm, so callers can tell a cancel apart from
            // an entered empty string; finally disposes the dialog on both returns.
            try
            {
                if (dialog.Run() != (int)ResponseType.Ok)
                    return null;
                return dialog.NewName;
            }
            finally
            {
                dialog.Dispose();
            }
        }

        /// <summary>
        /// These private classes carry a dialog's outcome back through the service interfaces; they
        /// hold only the values the matching window produced.
        /// </summary>
        private class SelectRepositoryResult : ISelectRepositoryResult
        {
            public bool Canceled { get; set; }
            public RepositoryEntity Repository { get; set; }
        }

        private class SelectWaitingDropboxResult : Core.IDropboxWaitingResult
        {
            public DialogResult Result { get; set; }

            public string Code { get; set; }
        }

        private class SystemMessageResult : ISystemMessageResult
        {
            public bool DontShowMessageAgain { get; set; }
        }

        /// <summary>
        /// No-op progress sink: it lets callbacks written against a progress window run while their
        /// message and progress updates are dropped.
        /// </summary>
        private class FakeProgressWindow : Core.IWaitProgressWindow
        {
            public void SetMessage(string message)
            {
            }
            public void SetProgress(int progress)
            {
            }
        }

        public IOpenTrueKeyResult ShowTrueKeyUI(ConnectionEngine engine, CredentialsConnection credentialsConnection)
        {
            var trueKeyUIWindow = new TrueKeyUIWindow(credentialsConnection);
            // Opening the vault happens inside the window before any result is built; a null Vault
            // afterwards is the only signal that the user backed out.
            trueKeyUIWindow.OpenVault();
            try
            {
                // A null vault becomes Canceled = true with no Vault; otherwise the opened vault
                // is handed to the caller, and finally disposes the window in both cases.
                if (trueKeyUIWindow.Vault == null)
                {
                    return new OpenTrueKeyResult
                    {
                        Canceled = true
                    };
                }
                return new OpenTrueKeyResult
                {
                    Canceled = false,
                    Vault = trueKeyUIWindow.Vault
                };
            }
            finally
            {
                trueKeyUIWindow.Dispose();
            }
        }

        public DialogResult ShowUnableToConnectToDataSource(BaseConnectionDataSource connectionDataSource, string message, bool offlineModeAvailable = true)
        {
            var window = new ConnectionErrorDialog(
                connectionDataSource,
                message,
                offlineModeAvailable,
                null);

            // The response is read before disposing. Yes means the user chose offline mode; any
            // other response, such as closing the dialog, maps to OK.
            var result = (ResponseType)window.Run();
            window.Dispose();
            return result == ResponseType.Yes ? DialogResult.Yes : DialogResult.OK;
        }

        public DialogResult ShowUnableToConnectToDataSource(BaseConnectionDataSource connectionDataSource, Exception ex, string message, bool offlineModeAvailable = true, bool largeMode = false)
        {
            // The &= can only turn offline mode off, never on. It is cleared for BRAROVAN sources
            // whose offline password prompt is OneOfMany. Every other source keeps the caller's
            // value.
            offlineModeAvailable &= !connectionDataSource.IsBrarovan || connectionDataSource.Context.DataSourceSettings.PromptForOfflinePassword != PromptForOfflinePassword.OneOfMany;

            // When the caller gives no message, the text is built by the data source from the
            // exception, so a null exception together with an empty message leaves the wording to
            // GetConnectionErrorMessage.
            using var window = new ConnectionErrorDialog(
                connectionDataSource,
                String.IsNullOrEmpty(message) ? connectionDataSource.GetConnectionErrorMessage(ex) : message,
                offlineModeAvailable,
                ex);

            // Same mapping as the other overload: Yes selects offline mode and everything else
            // returns OK; the using declaration disposes the dialog after Run returns.
            return window.Run() == (int)ResponseType.Yes ? DialogResult.Yes : DialogResult.OK;
        }

        public void ShowUpdateAvailable(Version version, string versionHistoryUrl, bool isBeta)
        {
            UIManager.ShowUpdateAvailable(version, versionHistoryUrl, isBeta);
        }

        public (DialogResult, string) ShowWaitingForKeeperCodeOrPush(bool isPush, bool invalidCode = false, IDataKeyChannelInfo dataKeyChannelInfo = null, IDeviceApprovalChannelInfo deviceApprovalChannelInfo = null, ITwoFactorChannelInfo twoFactorChannelInfo = null)
        {
            Window window;
            // Channels are checked in a fixed order: data key, then device approval, then
            // two-factor. Only the first non-null one is shown, and the data-key window is not
            // given the invalid-code flag.
            if(dataKeyChannelInfo is not null)
            {
                window = new KeeperConfirmationWindow(dataKeyChannelInfo);
            }
            else if(deviceApprovalChannelInfo is not null)
            {
                window = new KeeperConfirmationWindow(deviceApprovalChannelInfo, invalidCode);
            }
            else if(twoFactorChannelInfo is not null)
            {
                window = new KeeperConfirmationWindow(twoFactorChannelInfo, invalidCode);
            }
            else
            {
                // With no channel supplied, nothing is shown and the call reports Cancel at once.
                return (DialogResult.Cancel, null);
            }

            try
            {
                var result = window.Run();
                // The cast holds because every branch above constructs this window type. Ok
                // returns the code the user typed in the window.
                if (result == (int)ResponseType.Ok) return (DialogResult.OK, ((KeeperConfirmationWindow)window).PushCode);
                // Reject maps to Retry with no code, which lets the caller restart the wait
                // instead of aborting; every other response is Cancel.
                if (result == (int)ResponseType.Reject) return (DialogResult.Retry, null);
                return (DialogResult.Cancel, null);
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Shows the given channels and returns the one picked on Ok; any other response gives
        /// Cancel with a null channel. The window is disposed in finally.
        /// </summary>
        public (DialogResult, IDataKeyChannelInfo) ShowWaitingForKeeperDataKeyChannelInfo(IDataKeyChannelInfo[] channels)
        {
            var window = new KeeperDataKeyWindow(channels);

            try
            {
                var result = window.Run();
                if (result != (int)ResponseType.Ok) return (DialogResult.Cancel, null);
                return (DialogResult.OK, window.ChannelInfo);
            }
            finally
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Same pattern as the data-key picker: Ok returns the window's chosen channel, anything
        /// else Cancel with null.
        /// </summary>
        public (DialogResult, IDeviceApprovalChannelInfo) ShowWaitingForKeeperDeviceApprovalChannelInfo(IDeviceApprovalChannelInfo[] channels)
        {
            var window = new KeeperDeviceApprovalWindow(channels);
            try
            {
                var result = window.Run();
                if (result != (int)ResponseType.Ok) return (DialogResult.Cancel, null);
                return (DialogResult.OK, window.ChannelInfo);
            }
            finally
            {
                window.Dispose();
            }
        }

        public LogFilter ShowUserActivityReportOptions(string loggedUserName)
        {
            return UIManager.ShowUserActivityReportOptions(loggedUserName);
        }

        public IUserLoginResult ShowSecretServerLogin(ConnectionEngine engine, string userName, string domain, string password)
        {
            return UIManager.ShowSecretServerLogin(userName, domain, password);
        }

        public IUserLoginResult ShowUserLogin(ConnectionEngine engine, string userName, string domain, string password)
        {
            return UIManager.ShowUserLogin(userName, domain, password);
        }

        public void ShowValidationMessage(string message)
        {
            UIManager.ShowValidationMessage(message);
        }

        public string ShowVaultLogin(ConnectionEngine engine, string vaultName, Daldevel.Drawing.Image vaultImage)
        {
            return UIManager.ShowVaultLogin(vaultName, vaultImage);
        }

        public void ShowKeyAgentManager()
        {
            UIManager.ShowKeyAgentManager();
        }

        public void ShowViewPamCertificate(ConnectionEngine engine, IPamAccountViewModel account, PamCertificateInfo certificateInfo)
        {
            UIManager.ShowViewPamCertificate(account, certificateInfo);
        }

        public void ShowViewPamOTPPassword(ConnectionEngine engine, Connection connection, OTPInfo otpInfo)
        {
            // The window opens only if the connection manager supplies the viewed-password
            // message; when it declines, the method returns without showing anything.
            if (!ConnectionManager.TryGetMessagePasswordViewed(engine, connection, out var message))
                return;

            using var window = new ViewOTPWindow(connection, message, otpInfo);
            window.Run();
        }

        /// <summary>
        /// Gated the same way as the OTP viewer: no message from the connection manager means no
        /// window. The message is passed into the window and shown with the credential.
        /// </summary>
        public void ShowViewPamPassword(ConnectionEngine engine, Connection connection, CredentialInfo credentialInfo)
        {
            if (!ConnectionManager.TryGetMessagePasswordViewed(engine, connection, out var message))
                return;

            using var window = new ViewPasswordWindow(connection, credentialInfo, message);
            window.Run();
        }

        public IWaitingForAgent ShowWaitingForAgent(int delay)
        {
            // Delay is set in the initializer so it is already in place when ShowDialogWithDelay
            // runs.
            var window = new WaitingForAgentWindow
            {
                Delay = delay
            };

            window.ShowDialogWithDelay();

            // The window itself is returned as the waiting handle and is not disposed here; the
            // caller owns it and decides when it closes.
            return window;
        }

        public void ShowWaitingForPortKnock()
        {
            using var window = new WaitingForPortKnockWindow();
            // Any response except Ok ends the running port-knock sequence; Ok leaves it running.
            if (window.Run() != (int)ResponseType.Ok)
                PortKnockManager.EndSequence();
        }

        public void ShowWaitingForVPN(int waitTime, string customMessage = null)
        {
            UIManager.ShowWaitingForVPN(waitTime, customMessage);
        }

        public void ShowWaitProgress(string message)
        {
            UIManager.ShowWaitProgress(message);
        }

        /// <summary>
        /// Empty body: this overload displays nothing.
        /// </summary>
        public void ShowWaitProgress(string message, int delay)
        {
        }

        /// <summary>
        /// Runs the action synchronously on the calling thread with no progress window, so
        /// exceptions from the action reach the caller directly.
        /// </summary>
        public void ShowWaitProgress(string message, Action action, Core.IWindow window = null)
        {
            action();
        }

        /// <summary>
        /// The callback receives a FakeProgressWindow, so calls to SetMessage or SetProgress are
        /// accepted and ignored; maxProgress is not used.
        /// </summary>
        public void ShowWaitProgress(string message, int maxProgress, Action<Core.IWaitProgressWindow> action, Core.IWindow window = null)
        {
            action.Invoke(new FakeProgressWindow());
        }

        /// <summary>
        /// Forwards to the (message, delay) overload with zero delay, whose body is empty, so no
        /// progress is displayed in any mode.
        /// </summary>
        public void ShowWaitProgress(string message, WaitProgressMode progressMode)
        {
            ShowWaitProgress(message, 0);
        }

        public void ShowWarningMessage(string message, bool forceModal = false)
        {
            UIManager.ShowWarningMessage(message);
        }

        private class RepositoryAccessRequestEntityResult : IRepositoryAccessRequestEntityResult
        {
            public RepositoryAccessRequestEntity Request { get; set; }

            public PamRoleType PamRoleToGrant { get; set; }
        }

        /// <summary>
        /// One object implements both the check-out and the approval result interfaces, so the same
        /// instance can be returned wherever either is expected.
        /// </summary>
        private class PamCheckOutResult : Core.IPamCheckOutResult, Core.IPamCheckOutApprovalResult
        {
            public PamCheckoutDurationMode DurationMode { get; set; }
            public DateTime? EndTimeDuration { get; set; }
            public PamUserSummary PamUserAccountApprover { get; set; }
            public string Reason { get; set; }
            public int Duration { get; set; }
            public PamCredentialSettingsDto JitSettings { get; set; }
            public DateTime? StartTimeDuration { get; set; }
            public string ApproverMessage { get; set; }

            public DialogResult Result { get; set; }
            public string TicketNumber { get; set; }
            public PamCredentialSettingsDto JitElevationSettings { get; set; }
        }

        private class PamCheckOutApprovalResult : Core.IPamCheckOutApprovalResult
        {
            public string ApproverMessage { get; set; }
            public int Duration { get; set; }
            public PamCheckoutDurationMode DurationMode { get; set; }
            public DateTime? EndTimeDuration { get; set; }
            public PamCredentialSettingsDto JitSettings { get; set; }
            public DialogResult Result { get; set; }
            public DateTime? StartTimeDuration { get; set; }
        }

        private class PasscodeResult : Core.IPasscodeResult
        {
            public bool Canceled { get; set; }
            public string Result { get; set; }
            public bool Remember { get; set; }
        }

        private class PromptCyberArkAIMResult : IPromptCyberArkAIMResult
        {
            public bool Canceled { get; set; }
            public string Result { get; set; }
        }

        private class AuthAnvilEntryResult : IAuthAnvilEntryResult
        {
            public CredentialDynamicParameterBrowseResult CredentialDynamicParameter { get; set; }
            public bool IsConnected { get; set; }
        }

        private class ConnectionLogResult : IConnectionLogResult
        {
            public bool Canceled { get; set; }
            public string Message { get; set; }
            public string TicketNumber { get; set; }
        }

        private class CredentialTypeResult : ICredentialTypeResult
        {
            public bool Canceled { get; set; }
            public string ConnectionSubType { get; set; }
            public CredentialResolverConnectionType CredentialType { get; set; }
        }

        private class CyberArkAskOptionResult : Core.ICyberArkAskOptionResult
        {
            public bool Canceled { get; set; }
            public string TicketNumber { get; set; }
            public string TicketingSystem { get; set; }
            public string Reason { get; set; }
        }

        private class CyberArkHost : ICyberArkHostResult
        {
            public bool Canceled { get; set; }
            public Connection SelectedConnection { get; set; }
            public string SelectedHost { get; set; }
        }

        private class DashlaneLoginResult : Core.IDashlaneLoginResult
        {
            public bool Canceled { get; set; }
            public string Result { get; set; }
            public bool Remember { get; set; }
            public bool Retry { get; set; }
        }

        private class PromptInMemoryFieldsResult : Core.IPromptInMemoryFieldsResult
        {
            public Dictionary<Guid, InMemoryCredentialField> Fields { get; set; }
            public DialogResult Result { get; set; }
        }

        private class SelectLastPassResult : Core.ISelectLastPassResult
        {
            public bool Canceled { get; set; }
            public string Name { get; set; }
            public string UuId { get; set; }
        }

        private class SelectOnePasswordWebEntryResult : Core.ISelectOnePasswordWebEntryResult
        {
            public PasswordManagerAccess.OnePassword.Account Account { get; set; }
            public PasswordManagerAccess.OnePassword.VaultItem Item { get; }
            public string VaultID { get; set; }
            public bool Canceled { get; set; }
        }

        private class SelectPassPortalEntryResult : Core.ISelectPassPortalEntryResult
        {
            public bool Canceled { get; set; }
            public string ClientID { get; set; }
            public string ClientName { get; set; }
            public string CredentialName { get; set; }
            public string Description { get; set; }
            public string ID { get; set; }
            public string Username { get; set; }
        }

        private class ZohoLoginResult : IZohoLoginResult
        {
            public bool Cancel { get; set; }
            public string Password { get; set; }
        }

        public IXmlMasterKeyResult ShowXmlMasteyKeyLogin(string title = null)
        {
            return UIManager.ShowXmlDataSourceMasterKey(title);
        }

        public (bool, int) ShowXYZCancelMessage(Daldevel.Drawing.Image largeImage, string message, string cancelText, params string[] buttons)
        {
            // The cancel text is appended as the last button. Example: buttons {"Open", "Copy"}
            // become {"Open", "Copy", "Cancel"}, and picking Cancel returns index 2.
            var index = UIManager.ShowActionsMessage(largeImage, message, buttons.Concat(new[] { cancelText }).ToArray());
            // The flag is true exactly when the index equals buttons.Length, the position of the
            // appended cancel button. In the example above, 2 == 2 gives (true, 2), while "Copy"
            // gives (false, 1).
            return (index == buttons.Length, index);
        }

        public DialogResult ShowYesNoCancelErrorMessage(string message)
        {
            // Uses the large error icon in the error palette and the localized Yes, No and Cancel
            // labels.
            return UIManager.ShowYesNoCancelMessage(ImageResources.GetSvgLargeImage(SvgNames.Error, ImagePaletteType.BaseError), message, UIResources.lblYes, UIResources.lblNo, UIResources.lblCancel);
        }

        public DialogResult ShowYesNoCancelMessage(string message)
        {
            return UIManager.ShowYesNoCancelMessage(message);
        }

        /// <summary>
        /// The image is converted to a GTK pixbuf before forwarding, and the cancel label falls
        /// back to the localized resource.
        /// </summary>
        public DialogResult ShowYesNoCancelMessage(Daldevel.Drawing.Image largeImage, string message, string yesText, string noText)
        {
            return UIManager.ShowYesNoCancelMessage(largeImage.ToPixbuf(), message, yesText, noText, UIResources.lblCancel);
        }

        public DialogResult ShowYesNoCancelMessage(Daldevel.Drawing.Image largeImage, string message, string yesText, string noText, string cancelText)
        {
            return UIManager.ShowYesNoCancelMessage(largeImage.ToPixbuf(), message, yesText, noText, cancelText);
        }

        public DialogResult ShowYesNoCancelMessage(Daldevel.Drawing.Image largeImage, string message, string yesText, string noText, string cancelText, string informativeText)
        {
            return UIManager.ShowYesNoCancelMessage(largeImage.ToPixbuf(), message, yesText, noText, cancelText, informativeText);
        }

        public DialogResult ShowYesNoCancelMessage(Daldevel.Drawing.Image largeImage, string message, string yesText, string noText, string cancelText, string informativeText, Core.IWindow window)
        {
            return UIManager.ShowYesNoCancelMessage(largeImage.ToPixbuf(), message, yesText, noText, cancelText, informativeText);
        }

        /// <summary>
        /// UIManager answers with a bool; true maps to Yes and false to No, so Cancel is never
        /// returned.
        /// </summary>
        public DialogResult ShowYesNoQuestionMessage(Daldevel.Drawing.Image image, string message, string yesText, string noText)
        {
            return UIManager.ShowYesNoQuestionMessage(image, message, yesText, noText) ? DialogResult.Yes : DialogResult.No;
        }

        public DialogResult ShowYesNoQuestionMessage(string message)
        {
            return UIManager.ShowYesNoQuestionMessage(message) ? DialogResult.Yes : DialogResult.No;
        }

        public DialogResult ShowYesNoWarningMessage(string message)
        {
            return UIManager.ShowYesNoWarningMessage(message);
        }

        public ISharePasswordResult ShowYubikeyLogin(ConnectionEngine engine)
        {
            return UIManager.ShowYubikeyLogin();
        }

        /// <summary>
        /// Holds the secret client that listed the entries next to the chosen secret's properties;
        /// the properties hold metadata, not the secret value.
        /// </summary>
        private class SelectedAzureKeyVaultEntry : ISelectAzureKeyVaultResult
        {
            public bool Canceled { get; set; }

            /// <summary>
            /// Kept with the selection so the chosen secret can later be read through the same
            /// vault client.
            /// </summary>
            public Azure.Security.KeyVault.Secrets.SecretClient Client { get; set; }

            public Azure.Security.KeyVault.Secrets.SecretProperties SelectedItem { get; set; }
        }
        private class SelectedBitWardenEntry : ISelectBitwardenPasswordEntryResult
        {
            public PasswordManagerAccess.Bitwarden.Account SelectedAccount { get; set; }
            public bool Canceled { get; set; }
        }
        private partial class SelectedKasperskyEntry : Core.ISelectKasperskyPasswordManagerEntryResult
        {
            public PasswordManagerAccess.Kaspersky.Account SelectedAccount { get; set; }
        }


        /// <summary>
        /// Same shape as the other login prompts: any response but Ok gives Cancel = true with no
        /// password, and the window is disposed on both paths.
        /// </summary>
        public IZohoLoginResult ShowZohoLogin(ConnectionEngine engine)
        {
            var window = new ZohoLoginWindow();

            if (window.Run() != (int)ResponseType.Ok)
            {
                window.Dispose();
                return new ZohoLoginResult
                {
                    Cancel = true
                };
            }

            // The password is copied out before Dispose so the result holds it after the window is
            // destroyed.
            var password = window.Password;
            window.Dispose();
            return new ZohoLoginResult
            {
                Cancel = false,
                Password = password
            };
        }

        public void Sleep(int sleepTime)
        {
            UIManager.Sleep(sleepTime);
        }

        public void TryClose(ConnectionEngine engine, Guid connectionID)
        {
            // Finds the first embedded view whose connection ID matches; if no view has that
            // connection, the method does nothing.
            var embeddedView = EmbeddedViewManager.Children.FirstOrDefault(t => t.Connection.ID == connectionID);
            if (embeddedView == null)
                return;
            EmbeddedViewManager.Close(embeddedView);
        }

        public void TryFocus(Connection connection)
        {
            // The view must have a non-null connection with the same ID and be connected; a
            // matching tab that is no longer connected is not focused.
            EmbeddedViewManager.FocusEmbeddedView(containerView => containerView.EmbeddedView.Connection is not null && containerView.EmbeddedView.Connection.ID == connection.ID && containerView.IsConnected);
        }

        /// <summary>
        /// Returns whatever the main form's Unlock reports, so callers can tell whether the UI was
        /// actually unlocked.
        /// </summary>
        public bool UnlockUI()
        {
            return UIManager.FrmMain.Unlock();
        }

        public void ShowProxyPreAuthenticationWaitingPanel(CancellationTokenSource cancellationTokenSource, CancellationToken cancellationToken)
        {
            UIManager.ShowProxyPreAuthenticationWaitingPanel(cancellationTokenSource, cancellationToken);
        }

        public IDaldevelSendResult ShowDaldevelSend(bool sendByEmailEnabled)
        {
            return UIManager.ShowDaldevelSend(sendByEmailEnabled);
        }

        public IDaldevelSendSecureMessageResult DaldevelSendSecureMessage(ConnectionEngine engine, string password, Connection connection)
        {
            return UIManager.DaldevelSendSecureMessage(engine, password);
        }

        public bool DaldevelSendEmail(ConnectionEngine engine, string password, Connection connection)
        {
            return UIManager.DaldevelSendEmail(engine, password, connection);
        }

        public void DaldevelSendShareableLink(ConnectionEngine engine, string password, Connection connection)
        {
            UIManager.DaldevelSendShareableLink(engine, password, connection);
        }

        /// <summary>
        /// Static, so the log viewer can be opened without a UIService instance; all arguments pass
        /// straight to UIManager.
        /// </summary>
        public static void ShowLogFile(string text, string fileName, bool scrollToEnd, bool canClear)
        {
            UIManager.ShowLogFile(text, fileName, scrollToEnd, canClear);
        }
    }
}
