using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Forms;
using Client;
using Client.Windows;
using Client.Windows.Result;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using PasswordManagerAccess.OnePassword.Ui;
using Connection = Daldevel.RemoteDesktopManager.Business.Connection;
using Image = Daldevel.Drawing.Image;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The IUIService members the GTK front end answers beyond UIService.8's own: messages through
    /// UIManager's GTK dialogs, the main window's refreshes through FrmMain, and the GTK windows that exist
    /// for a request. A request with no GTK window here (a macOS or Windows dialog of another version)
    /// gets the plain result of a dialog the user closed: null, false or Cancel.
    /// </summary>
    public partial class UIService
    {
        public string ServiceName => nameof(UIService);

        public IntPtr ModalSession => IntPtr.Zero;

        public bool WillPromptForCertificate
        {
            get => UIManager.WillPromptForCertificate;
            set => UIManager.WillPromptForCertificate = value;
        }

        public bool IsPromptingForCertificateAction
        {
            get => UIManager.IsPromptingForCertificateAction;
            set => UIManager.IsPromptingForCertificateAction = value;
        }

        public IBaseMenuManager MainMenuEditMenuManager => null;

        /// <summary>
        /// Other applications are brought forward by the desktop, not by GTK: nothing to do here.
        /// </summary>
        public void ActivateApp(string application)
        {
        }

        public void ApplyFilter()
        {
            if (HasMainForm)
            {
                FrmMain.ApplyFilter();
            }
        }

        public IChangeVaultPasswordResult ShowChangeVaultMasterPassword()
        {
            return null;
        }

        /// <summary>
        /// The user files of the Windows version are not written on Linux.
        /// </summary>
        public void ExportToUserFiles(Connection[] connections, string fileName, SecureString masterKey)
        {
        }

        /// <summary>
        /// Walks down the tree one group level at a time and returns the deepest node found, or null when
        /// the start node is null.
        /// </summary>
        public ITreeListNode FindTreeNodeGroup(ITreeListNode treeNode, string groupName)
        {
            if (treeNode == null) return null;

            if (string.IsNullOrEmpty(groupName))
            {
                groupName = @"Group";
            }

            groupName = groupName.TrimEnd('\\');

            var groupNameAccumulator = string.Empty;

            foreach (var currentGroupName in groupName.Split('\\'))
            {
                groupNameAccumulator = string.IsNullOrEmpty(groupNameAccumulator) ? currentGroupName : groupNameAccumulator + @"\" + currentGroupName;

                ITreeListNode found = null;
                foreach (ITreeListNode child in treeNode.Nodes)
                {
                    if (child.Tag is Connection connection && connection.ConnectionType == ConnectionType.Group &&
                        (connection.Group == groupNameAccumulator || connection.Name == currentGroupName))
                    {
                        found = child;
                        break;
                    }
                }

                if (found == null)
                {
                    break;
                }

                treeNode = found;
            }

            return treeNode;
        }

        /// <summary>
        /// The batch action script is AppleScript, which only the macOS version runs.
        /// </summary>
        public string GetBatchActionCustomAppleScript()
        {
            return null;
        }

        public ColorWrapper GetColorFromRGBA(float red, float blue, float green, float alpha)
        {
            return null;
        }

        public string GetSecretServerCommentary()
        {
            return null;
        }

        /// <summary>
        /// The Linux start (LinuxClient.Main) creates the main window; nothing is left to do here.
        /// </summary>
        public void Initialize()
        {
        }

        public void LoadAllConnectionView(bool saveStates)
        {
            if (HasMainForm)
            {
                FrmMain.LoadAllConnectionView(saveStates);
            }
        }

        public void RefreshAllConnectionView(bool saveState, bool checkOnline = false)
        {
            if (HasMainForm)
            {
                FrmMain.RefreshAllConnectionView(saveState, checkOnline, true);
            }
        }

        public void RefreshNavigationToolbar()
        {
        }

        public void RefreshSelectedDataSource()
        {
            if (HasMainForm)
            {
                FrmMain.RefreshSelectedDataSource();
            }
        }

        public void RefreshSyncVaultsIcon(int count = 0)
        {
        }

        public Passcode ShowOnePasswordTwoFactorLogin()
        {
            return null;
        }

        public bool ShowCentrifyMultiFactorAuthentication(object challengeCollection, string password)
        {
            return false;
        }

        public string SelectGoToAssistComputer(string companyId, string acessToken)
        {
            return null;
        }

        public ISelectPamEntry SelectPamHubEntry(List<Connection> connections, RepositoryEntity repositoryEntity)
        {
            return null;
        }

        public IRebexTargetTypeResult SelectRebexTargetType()
        {
            return null;
        }

        public ISelectRoboFormPasswordEntryResult SelectRoboFormPassword()
        {
            return null;
        }

        public ISelectRoboFormPasswordEntryResult SelectRoboFormTwoFactorPassword()
        {
            return null;
        }

        public ITerminalTargetTypeResult SelectTerminalTargetType()
        {
            return null;
        }

        public void SetPlaylistLaunchSessionName(string str)
        {
        }

        public void SetToolbarItemsVisibility()
        {
        }

        public void ShowAccessDenied(CanSaveResult result)
        {
            UIManager.ShowAccessDenied(result);
        }

        public void ShowAsteriskMessage(string message, IWindow inWindow = null)
        {
            UIManager.ShowMessage(message);
        }

        public DialogResult ShowAttachment(AttachmentItem attachment, bool isNew, string filename = "")
        {
            using var window = new AttachmentWindow(attachment, isNew, UIManager.FrmMain?.TreeSource?.CurrentConnection, filename);
            return window.Run() == (int)Gtk.ResponseType.Ok ? DialogResult.OK : DialogResult.Cancel;
        }

        public IAwsCreateConnectionOptionsResult ShowAwsCreateConnectionOptions(List<KeyValuePair<AwsHostType, string>> availableHostTypes)
        {
            return null;
        }

        public DialogResult ShowAwsQuickConnect(AwsInstance awsInstance, Connection connection)
        {
            return DialogResult.Cancel;
        }

        public IDuo2FAResult ShowPasswordManagerAccessDuo2FA(PasswordManagerAccess.Duo.DuoDevice[] devices, bool showUsePasscode, bool showRememberMe, bool showPhone = true)
        {
            return null;
        }

        public void ShowBatchActionResults(BatchActionResults batchActionResults)
        {
            using var window = new BatchActionResultWindow(batchActionResults);
            window.Run();
        }

        public string ShowSecretServerSSOLogin(Uri url)
        {
            return null;
        }

        public Business.Connectors.Results.SelectHuduEntryResult ShowSelectHuduEntry(string server, string apiKey, string companyID, string companyName)
        {
            return null;
        }

        public ISelectITGlueEntryResult ShowSelectITGlueEntry(string apiKey, ITGlueRegion region, string organizationID, string organizationName)
        {
            return null;
        }

        public ISelectITGlueOrganizationResult ShowSelectITGlueOrganization(string apiKey, ITGlueRegion region)
        {
            return null;
        }

        public ISelectKasperskyPasswordManagerEntryResult ShowSelectKasperskyPasswordManagerEntry()
        {
            return null;
        }

        public bool ShowConfirmationMessage(string message, IWindow inWindow, bool defaultYesButton = false)
        {
            return UIManager.ShowConfirmationMessage(message, defaultYesButton);
        }

        public bool ShowConfirmationMessage(string message, string informativeText, IWindow inWindow, bool defaultYesButton = false)
        {
            return UIManager.ShowConfirmationMessage(string.IsNullOrEmpty(informativeText) ? message : message + Environment.NewLine + Environment.NewLine + informativeText, defaultYesButton);
        }

        public DialogResult ShowConfirmationMessageWithButtonYesAll(string message)
        {
            return UIManager.ShowYesNoCancelMessage(message);
        }

        public BaseConnectionOverride ShowCredentialOverrideView(Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode)
        {
            return ShowConnectionOverrideView(currentConnection, connectionOverride, connectionOverrideMode, true);
        }

        public bool ShowDownloadProgress(string sourceUrl, string destinationPath)
        {
            return false;
        }

        public ConnectionPlayList ShowEditPlayList(ConnectionPlayList playList)
        {
            return null;
        }

        public void ShowEmbeddedTerminalSessions(Connection connection, string host, string domain, string username, string password)
        {
        }

        public void ShowFreeUpgradePeriodOver()
        {
        }

        public string ShowGoToAssistLogin(string username, string password, bool autoLogin, string redirectUrl, string authenticationUrl)
        {
            return null;
        }

        public ConnectionPlayList ShowLastOpenPlayList(Connection[] connections)
        {
            return null;
        }

        public IPasscodeResult ShowPasswordManagerAccessOOB2FA(string title)
        {
            return null;
        }

        public void ShowUserSpecificSettingsList()
        {
        }

        public void ShowLocalSpecificSettingsList()
        {
        }

        public void ShowMessage(string message, IWindow window)
        {
            UIManager.ShowMessage(message);
        }

        public void ShowMessage(string message, string informativeText)
        {
            UIManager.ShowMessage(string.IsNullOrEmpty(informativeText) ? message : message + Environment.NewLine + Environment.NewLine + informativeText);
        }

        /// <summary>
        /// The action runs when the user picks its button.
        /// </summary>
        public void ShowMessageWithAction(string message, string informationText, string actionButtonText, EventHandler action)
        {
            if (UIManager.ShowActionsMessageWithInformativeText(null, message, informationText, UIResources.butOk, actionButtonText) == 1)
            {
                action?.Invoke(this, EventArgs.Empty);
            }
        }

        public IOfflinePasswordResult ShowOfflinePassword(string password, bool isForceClearVisible)
        {
            return null;
        }

        public IOneDriveAuthenticationResult ShowWaitingForOneDrive()
        {
            return null;
        }

        public bool ShowPackDataSource()
        {
            return false;
        }

        public string ShowPassPortalTwoFactorLogin(string twoFactorType)
        {
            return null;
        }

        public string ShowPasswordGenerator(bool withSelectButton)
        {
            return UIManager.ShowPasswordGenerator(EngineCurrencyManager.CurrentUIEngine, withSelectButton);
        }

        public string ShowPasswordGenerator(bool withSelectButton, object security)
        {
            return UIManager.ShowPasswordGenerator(EngineCurrencyManager.CurrentUIEngine, withSelectButton, security as PasswordComplexity);
        }

        public Business.CredentialResolverTypeDescriptors.Resolvers.AuthAnvilPasswordServerCredential ShowAuthAnvilPasswordServerMyAccountSettings(CredentialsConnection connection)
        {
            return null;
        }

        public Task<string> ShowPrivateKeyPassword()
        {
            return Task.FromResult<string>(null);
        }

        public Task<string> ShowProxyPassword()
        {
            return Task.FromResult<string>(null);
        }

        public void ShowRDMOMessage(string message)
        {
            UIManager.ShowMessage(message);
        }

        public IRefactoringConvertToResult ShowRefactoringConvertToCredential(string connectionName)
        {
            return null;
        }

        public IRefactoringConvertToResult ShowRefactoringConvertToDataEntry(string connectionName)
        {
            return null;
        }

        public IRefactoringConvertToResult ShowRefactoringConvertToWebEntry(string connectionName)
        {
            return null;
        }

        public IConvertWithTemplateResult ShowRefactoringConvertWithTemplate()
        {
            return null;
        }

        public IConvertWithTypeResult ShowRefactoringConvertWithType()
        {
            return null;
        }

        public IExtractCredentialResult ShowRefactoringExtractCredentialEntry(Connection connection)
        {
            return null;
        }

        public IExtractHostResult ShowRefactoringExtractHostEntry(Connection connection)
        {
            return null;
        }

        public Connection[] SelectConnectionsWithCheckBox(Connection[] matchingConnections)
        {
            return null;
        }

        public Connection[] ShowRefactoringMatchingEntryList(Connection[] matchingConnections)
        {
            return null;
        }

        public string ShowRefactoringNewVPNEntry(Connection connection)
        {
            return null;
        }

        public void ShowRequiredInstall(string message, string url, Image image)
        {
            UIManager.ShowMessage(message);
        }

        /// <summary>
        /// The new password, asked as the macOS program asks it (not a custom user's, so without the data source's
        /// complexity rules).
        /// </summary>
        public IResetPasswordResult ShowResetPassword()
        {
            using var secondWindow = new ResetPasswordWindow(false);
            if (secondWindow.Run() == (int)Gtk.ResponseType.Ok)
            {
                return new ResetPasswordResult { Password = secondWindow.NewPassword };
            }

            return new ResetPasswordResult { Canceled = true };
        }

        public bool ShowRetryMessage(string message)
        {
            return ShowRetryMessage(message, true);
        }

        /// <summary>
        /// True when the user picks Retry.
        /// </summary>
        public bool ShowRetryMessage(string message, bool defaultRetryButton)
        {
            return UIManager.ShowActionsMessage(null, message, UIResources.butRetry, UIResources.butCancel) == 0;
        }

        public string ShowRoyalTSPasswordDialog()
        {
            return null;
        }

        public IS3LoginResult ShowS3Login(string email, string password)
        {
            return null;
        }

        public DialogResult ShowSchemaError(Exception ex)
        {
            UIManager.ShowErrorDetailMessage(ex);
            return DialogResult.Cancel;
        }

        public Connection ShowSelectCredentialsFromListReturnConnection(string group, bool showCredentialsFromPrivateVault = false, bool isPrivateVaultSearch = false)
        {
            return null;
        }

        /// <summary>
        /// The entries of every set in one list.
        /// </summary>
        public Connection ShowSelectEntry(Dictionary<string, Connection[]> entrySets, bool disableLoadSubConnectionInTreeView = false)
        {
            var connections = new List<Connection>();
            foreach (var entrySet in entrySets)
            {
                connections.AddRange(entrySet.Value);
            }

            return UIManager.ShowSelectEntry(EngineCurrencyManager.CurrentUIEngine, connections.ToArray());
        }

        public string ShowSelectFromSerialList(string[] serials)
        {
            return null;
        }

        public void ShowSelectFromObjectList(string title, IEnumerable<object> list, Action<object> result)
        {
        }

        public ISelectCentrifyPasswordEntryResult ShowSelectCentrifyPasswordEntry(Dictionary<string, object> accounts)
        {
            return null;
        }

        public (bool cancel, Cytenia.SDK.DTOs.Account account) ShowSelectCyteniaEntry()
        {
            return (true, null);
        }

        public ISelectOnePasswordEntryResult ShowSelectOnePasswordEntry(CredentialsConnection credentialsConnection)
        {
            return null;
        }

        public ISelectOnePasswordEntryResult ShowSelectOnePasswordEntry(string database, OnePasswordManagement.Keychain keyChain)
        {
            return null;
        }

        public int ShowSelectPasswordstatePasswordEntry(CredentialsConnection credentialsConnection, bool showClear = false)
        {
            return 0;
        }

        public int ShowSelectPasswordstatePasswordListEntry(CredentialsConnection credentialsConnection, bool showClear = false)
        {
            return 0;
        }

        public ISelectPleasantPasswordServerEntry ShowSelectPleasantPasswordServerEntry(Connection connection)
        {
            using var secondWindow = new Client.Windows.Select.SelectPleasantPasswordServerEntryWindow(connection);
            if (secondWindow.Run() == (int)Gtk.ResponseType.Ok)
            {
                return new SelectPleasantPasswordServerEntry
                {
                    ID = secondWindow.SelectedPleasantPasswordServerEntry?.Id.ToString(),
                    Name = secondWindow.SelectedPleasantPasswordServerEntry?.Name
                };
            }

            return new SelectPleasantPasswordServerEntry { Canceled = true };
        }

        public PMProToken ShowSelectPMProAccount()
        {
            return null;
        }

        public ISelectRoboFormPasswordEntryResult ShowSelectRobotoRepository(string roboFormEmail, string password, string roboFormUsernameKey)
        {
            return null;
        }

        public ISelectStickyPasswordEntryResult ShowSelectStickyPasswordEntry(string username, string password, IEnumerable<PasswordManagerAccess.StickyPassword.Account> accountList, string accountName)
        {
            return null;
        }

        public ISelectBitwardenPasswordEntryResult ShowSelectBitwardenEntry(string userName, string password, string customUrl)
        {
            return null;
        }

        public ISQLiteLoginResult ShowSQLiteLogin()
        {
            return UIManager.ShowSQLiteChangePassword(false);
        }

        public ISSHLoginResult ShowSshLogin(string userName)
        {
            return null;
        }

        public int ShowSSHServerAuthenticationDialog(int code, string fingerprint)
        {
            return 0;
        }

        public IStickyPasswordLoginResult ShowStickyPasswordLogin()
        {
            return null;
        }

        public string ShowZohoVaultTwoFactorAuthentification()
        {
            return null;
        }

        public bool ShowTimedMessage(string message, int seconds)
        {
            return UIManager.ShowMessage(message);
        }

        public DialogResult ShowUpgradeNotAvailable(IDatabaseConnectionDataSource dataSource, IWindow parentWindow, Dictionary<string, int> values, bool showUpgrade, bool useSchema = true)
        {
            return DialogResult.Cancel;
        }

        public IUserLoginResult ShowUserLogin(string password)
        {
            return UIManager.ShowUserLogin(null, null, password);
        }

        public IUserLoginResult ShowVNCLogin(string host, bool allowSetUser, string user = null, bool isARD = false)
        {
            return UIManager.ShowUserLogin(user, null, null);
        }

        public DialogResult ShowVPNAutocloseConfirmation(Connection connection)
        {
            return DialogResult.OK;
        }

        public void ShowWarningMessage(string message, string additionalInformation)
        {
            UIManager.ShowWarningMessage(string.IsNullOrEmpty(additionalInformation) ? message : message + Environment.NewLine + Environment.NewLine + additionalInformation);
        }

        public void ShowWarningMessage(string message, IWindow window)
        {
            UIManager.ShowWarningMessage(message);
        }

        public WebCustomAutoFillHtmlItem[] ShowWebCustomAutoFillPrompt(WebCustomAutoFillHtmlItem[] items)
        {
            return null;
        }

        public DialogResult ShowYesNoCancelErrorMessage(string message)
        {
            return UIManager.ShowYesNoCancelMessage(message);
        }

        public DialogResult ShowYesNoCancelWarningMessage(string message)
        {
            return UIManager.ShowYesNoCancelMessage(message);
        }

        public void UpdateNavigationTabLocation()
        {
        }

        public bool PromptForCertificate(X509Certificate certificate, string host)
        {
            return UIManager.ShowCertificatePrompt(new X509Certificate2(certificate)) is DialogResult.OK or DialogResult.Yes;
        }

        public DialogResult ShowCertificatePrompt(X509Certificate2Collection certificate2Collection, X509Chain chain)
        {
            return UIManager.ShowCertificatePrompt(certificate2Collection, chain);
        }

        public Guid[] SelectHostEntryTemplates(Guid[] selectedTemplates)
        {
            return null;
        }

        private class ResetPasswordResult : IResetPasswordResult
        {
            public bool Canceled { get; set; }
            public string Password { get; set; }
        }
    }
}
