using RemoteDesktopManager.AddOn;
using VaultSharp.V1.SystemBackend;
using PasswordManagerAccess.Bitwarden.Ui;
using Google.Apis.Drive.v3;
using PasswordManagerAccess.OnePassword.Ui;
using PasswordManagerAccess.Dashlane;
using PasswordManagerAccess.Duo;
using PasswordManagerAccess.Common;
using PasswordManagerAccess.StickyPassword;
using PasswordManagerAccess.LastPass;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Server.ApiWrapper;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using ProductLicense = Daldevel.RemoteDesktopManager.Business.ProductLicense;
using KeeperSecurity.Authentication;
using KeeperSecurity.Vault;
using Newtonsoft.Json;
using Client;
using Core;
using Daldevel.Drawing;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Threading;
using System.Windows.Forms;

#if NETFRAMEWORK
using System.Web;
#else
using System.Net;
#endif

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IUIService : IService
    {
        bool AllPhasesInitialized { get; }

        bool ControlPressed { get; }
        Connection[] CurrentConnections { get; }

        ITreeList CurrentTreeView { get; }

        IMainForm FrmMain { get; }
        bool HasMainForm { get; }
        bool Initialized { get; }
        bool IsShowGroupDetails { get; }

        bool MainFormCreated { get; set; }

        bool MainFormReady { get; set; }

        bool MessageShown { get; set; }
        IntPtr ModalSession { get; }
        Theme Theme { get; }
        ViewMode ViewMode { get; set; }

        bool DisablePromptGoOffline { get; set; }
        bool WillPromptForCertificate { get; set; }


        void ActivateApp(string application);
        void ApplyFilter();


        void BeginUpdate();


        IChangeVaultPasswordResult ShowChangeVaultMasterPassword();

        void CheckForUpdate();
        void CheckRegistration();
        bool ConfigureDuo(TwoFactorInfo info, bool canConfigureLater, TwoFactorUsageMode twoFactorUsageMode);

        DialogResult ConfigureDuo(TwoFactorInfo twoFactorInfo, TwoFactorUsageMode twoFactorUsageMode, bool enrollOnlyMode);

        bool ConfigureGoogleAuthenticator(TwoFactorInfo info, bool canConfigureLater);
        bool ConfigureYubikey(TwoFactorInfo info, bool canConfigureLater);

        bool DaldevelSendEmail(string password, Connection connection);

        IDaldevelSendSecureMessageResult DaldevelSendSecureMessage(string password);

        void DaldevelSendShareableLink(string password, Connection connection);
        void DisableSetControlStates();
        void DoPromptRefreshAllVaults();

        void EditContactCredentials(CredentialInfo credentialInfo, bool isViewMode);

        void EnableSetControlStates(bool shouldSetControlStates = true);

        void EndUpdate(bool checkOnline = false);

        void ExecuteEntry(Connection currentConnection, OpenConnectionMode openConnectionMode, OpenConnectionParameter parameter = null);

        void ExitApplication();

        void ExportToUserFiles(Connection[] connections, string fileName, SecureString masterKey);

        ITreeListNode FindTreeNodeGroup(ITreeListNode treeNode, string groupName);

        int GeneratePort(int[] excludedPorts = null, IWindow window = null);
        
        string GetAccessDeniedMessage(CanSaveResult result, bool includeMissingGroups = true);

        string GetBatchActionCustomAppleScript();

        ColorWrapper GetColorFromRGBA(float red, float blue, float green, float alpha);

        string GetSecretServerCommentary();

        void HideBackgroundWaitProgress();

        void HideWaitProgress();

        void HideWaitProgress(WaitProgressMode progressMode);
        void Initialize();
        
        void Invoke(System.Action action);


        void LoadAllConnectionView(bool saveStates);

        void LoadRootDashboardOverView();

        void LockUI();

        void PromptVersionMismatchMessage();

        bool PromptBeforeConnectionMessage(ConnectionEvents connectionEvents);

        IBeforeConnectionPromptResult PromptBeforeConnectionMessageWithVariable(ConnectionEvents connectionEvents, EventMessagePromptMode prompt);

        IPromptCyberArkAIMResult PromptCyberArkAIMReason();

        IPromptGrantTemporaryAccessResult PromptGrantTemporaryAccess(Connection connection, Connection[] linkedConnections, ConnectionEngine engine);

        IPromptInMemoryFieldsResult PromptInMemoryFields(BaseInMemoryCredentials inMemoryCredentials);

        IPamCheckOutResult PromptPamCheckoutSetting(PamEntryNextAction entryNextAction, Guid? userID, DataSourceSettings settings, PamSubDataSource pamSubDataSource, bool isForGrantCheckout = false);

        IPamCheckOutApprovalResult PromptPamCheckoutApproval(PamCheckout pamCheckout, bool isCheckIn, PamSubDataSource pamDatasource);

        (AccessRequestEntity, AccessRequestEntity[]) PromptTemporaryAccessRequestDialog(Guid connectionID, AccessRequestAction action, bool readOnlyPermission, ConnectionEngine engine);
        AccessRequestEntity PromptTemporaryAccessResponseDialog(AccessRequestEntity request, AccessRequestStatus action, ConnectionEngine engine);

        RepositoryAccessRequestEntity ShowRepositoryAccessRequest(RepositoryEntity vault, RepositoryAccessRequestType accessRequestType);

        IRepositoryAccessRequestEntityResult ShowRepositoryAccessResponse(RepositoryAccessRequestEntity request, AccessRequestStatus status);

        void RefreshAllConnectionView(bool saveState, bool checkOnline = false);

        void RefreshDataSources();

        void RefreshNavigationToolbar();

        void RefreshPamVaultAccount(IPamAccountViewModel account);

        void RefreshSelectedDataSource();

        void RefreshSyncVaultsIcon(int count = 0);
        void RefreshView();
        void RefreshView(bool checkOnline);
        
        bool RestoreApplication(IMainForm mainForm, bool forceMaximize);

        Connection SelectCredential(Connection[] credentialsList = null, Connection[] privateCredentialList = null, string groupName = null, bool hideSharedCredentials = false, bool hideUseMyPersonalCredentials = false, bool hideUseMyPrivilegedAccountCredentials = false, bool hideUseSessionCredentials = true, bool hideUseDefaultCredentials = true, bool hideCustom = false, bool hidePrivateVault = false);

        ICredentialTypeResult SelectCredentialType();

        PasswordManagerAccess.Dashlane.Account SelectDashlaneEntry(PasswordManagerAccess.Dashlane.Vault vault);

        BaseConnectionDataSource SelectDataSource();

        string SelectDaldevelHubBusinessUrl(string[] urls);

        Business.DuoDevice SelectDuoDevice(Business.DuoDevice[] duoDevices);

        PasswordManagerAccess.Bitwarden.Ui.MfaMethod SelectBitwardenMfaMethod(PasswordManagerAccess.Bitwarden.Ui.MfaMethod[] availableMethods);

        DialogResult ShowCancellableWaitProgress(string message, Action action, Action cancelAction);

        (DialogResult, int) ShowGenericCommandLinkPrompt(Image image, string caption, params string[] messages);

        IHashiCorpVaultUnsealResult ShowHashiCorpVaultUnseal(SealStatus sealStatus);

        DialogResult ShowHelpYesNoMessage(string message, string helpUrl);

        bool ShowMyAccountSettings(MyAccountSettingsType myAccountSettingsType, ConnectionEngine engine);


        IDashlaneLoginResult ShowDashlaneTwoFactorLogin(DashlanePasscodeType passcodeType);

        IDaldevelSendResult ShowDaldevelSend(bool sendByEmailEnabled);

        IGoogleDriveAuthenticationResult ShowGoogleDriveAuthentication(GoogleDriveConnectionDataSource dataSource = null);

        PasswordManagerAccess.OnePassword.Ui.Passcode ShowOnePasswordTwoFactorLogin();

        bool ShowCentrifyMultiFactorAuthentication(object challengeCollection, string password);

        ISelectBeyondTrustSafePasswordResult SelectBeyondTrustSafePassword(BeyondTrustPasswordSafeConsoleReader reader);

        Business.Models.DPS.EntrySummary SelectDpsEntry(RDMSConnectionDataSource datasource, Guid? repositoryId, Connection connection, ConnectionEngine engine=null);

        string SelectGoToAssistComputer(string companyId, string acessToken);

        string SelectGroup(string title, string group, Connection[] connections, bool showSessionGroupOnly, bool showCredentialGroupOnly, bool showCurrentGroupButton = true, ConnectionViewMode viewMode = ConnectionViewMode.FilteredView);

        string SelectHost(IWindow window = null);

        void SelectImportSessionList(RDMImport rdmImport, CsvPasswordImporter importer = null);

        ISelectPamEntry SelectPamEntry(BrokeringTreeItem pamCredentials, ConnectionEngine engine);

        ISelectPamEntry SelectPamHubEntry(List<Connection> connections, RepositoryEntity repositoryEntity);

        IRebexTargetTypeResult SelectRebexTargetType();

        ISelectRoboFormPasswordEntryResult SelectRoboFormPassword();

        ISelectRoboFormPasswordEntryResult SelectRoboFormTwoFactorPassword();

        ITerminalTargetTypeResult SelectTerminalTargetType();

        string SelectVariable(SelectVariableParameter parameter);

        void SetPlaylistLaunchSessionName(string str);

        void SetToolbarItemsVisibility();

        void ShowAccessDenied(CanSaveResult result);

        void ShowAsteriskMessage(string message, IWindow inWindow = null);

        DialogResult ShowAttachment(AttachmentItem attachment, bool isNew, string filename = "");

        IAwsCreateConnectionOptionsResult ShowAwsCreateConnectionOptions(List<KeyValuePair<AwsHostType, string>> availableHostTypes);

        DialogResult ShowAwsQuickConnect(Business.Aws.AwsInstance awsInstance, Connection connection);

        IDuo2FAResult ShowPasswordManagerAccessDuo2FA(PasswordManagerAccess.Duo.DuoDevice[] devices, bool showUsePasscode, bool showRememberMe, bool showPhone = true);

        void ShowBatchActionResults(BatchActionResults batchActionResults);

        string ShowSecretServerSSOLogin(Uri url);

        (bool, BackupCleanUpOptions) ShowSelectBackupCleanUpOption();

        ISelectBitwardenPasswordEntryResult ShowSelectBitwardenEntry();

        Business.Connectors.Results.SelectHuduEntryResult ShowSelectHuduEntry(string server, string apiKey, string companyID, string companyName);

        ISelectITGlueEntryResult ShowSelectITGlueEntry(string apiKey, ITGlueRegion region, string organizationID, string organizationName);

        ISelectITGlueOrganizationResult ShowSelectITGlueOrganization(string apiKey, ITGlueRegion region);

        ISelectITPortalEntryResult ShowSelectITPortalEntry(string apiKey = null, string host = null);

        ISelectKasperskyPasswordManagerEntryResult ShowSelectKasperskyPasswordManagerEntry();

        void ShowCanEditResult(CanEditResult canEditResult);

        bool ShowChangePassword(SecuritySubDataSource securitySubDataSource, UserEntity user = null, bool isCustomUser = false, bool canCancel = true);

        DialogResult ShowCertificatePrompt(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate);

        DialogResult ShowCompareView(string html);

        bool ShowConfirmationMessage(string message, bool defaultYesButton = false, MessageBoxIcon messageBoxIcon = MessageBoxIcon.Question);

        bool ShowConfirmationMessage(string message, IWindow inWindow, bool defaultYesButton = false);

        bool ShowConfirmationMessage(string message, string informativeText, IWindow inWindow, bool defaultYesButton = false);

        DialogResult ShowConfirmationMessageWithButtonYesAll(string message);

        bool ShowConnectionAlreadyOpenedConfirmation(Connection connection, string userName, string databaseUsername, string connectionUser, string computerName, string openedSince, string comment, string session, ConnectionEngine connectionEngine);

        IConnectionEditorResult ShowConnectionEditor(IConnectionEditorParameters connectionEditorParameters);

        (string, string) ShowConnectionLogCloseConnectionCommentView(string connectionName, DateTime startDate, string logTicketNumber, bool commentIsRequired, bool ticketNumberIsRequired);

        void ShowConnectionLogClosePrompt(ConnectionLogEntity connectionLog);

        void ShowConnectionLogEntryView(ConnectionLogEntity connectionLogRow);

        ILogOpenConnectionComment ShowConnectionLogOpenConnectionCommentView(string connectionName, bool commentIsRequired, bool ticketNumberIsRequired, bool isOpenCredentialComment = false, string comment = null, string ticketNumber = null);

        void ShowConnectionLogOpenPrompt(ConnectionLogEntity connectionLog);

        bool ShowConnectionApprovalConfirmationPrompt(ConnectionApprovalConfirmationType approvalType, Connection connection);

        BaseConnectionOverride ShowConnectionOverrideView(Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode, bool supportPamCredentials);

        IStatusMessageResult ShowConnectionStatusMessage(Connection connection, string message);

        BaseConnectionOverride ShowCredentialOverrideView(Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode);
        (string, string, System.Net.CookieCollection) ShowCyberArkSSOLogin(string idpSignInURL);
        BaseConnectionOverride ShowDataEntryOverrideView(Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode);

        void ShowDiagnoseMCDFOfflineCache(BaseConnectionDataSource dataSource);

        void ShowDiagnoseSQLiteOfflineCache(BaseConnectionDataSource dataSource, bool cache);
        bool ShowDownloadProgress(string sourceUrl, string destinationPath);
        IDropboxWaitingResult ShowWaitingForDropBox(Dropbox.Api.PKCEOAuthFlow oAuthFlow, bool redirect);

        DialogResult ShowWaitingForLucid();

        IDuoAuthenticationResult ShowDuoAuthenticationLogin(Business.DuoDevice device, string accountName, Func<DuoCapability, string, string, CancellationToken?, RDMSLoginInfo> getDuoAuthenticationChoice = null);

        bool ShowBRAROVANOauthAuthentication(RDMSWebClient webClient, ref string refreshToken, string loginHint = null, bool isWindowsAuth = false);

        DuplicateAction ShowDuplicateActionMessage(string message, bool addAllOptions);

        IConnectionLogResult ShowEditConnectionLogCloseConnectionCommentView(ConnectionLogEntity connectionLog);

        IConnectionLogResult ShowEditConnectionLogNote(ConnectionLogEntity connectionLog);

        IConnectionLogResult ShowEditConnectionLogOpenConnectionComment(ConnectionLogEntity connectionLog);

        ConnectionPlayList ShowEditPlayList(ConnectionPlayList playList);

        void ShowEmbeddedPing(string address, int port, int pingTimeout, bool pingUntilClosed, PingMode pingMode, Connection connection);
        void ShowEmbeddedTerminalSessions(Connection connection, string host, string domain, string username, string password);

        bool ShowErrorDetailMessage(Exception exception);

        bool ShowErrorMessage(string message, string informativeText, bool direct = false);

        bool ShowErrorMessage(string message, bool direct = false);

        bool ShowErrorMessage(string message, IWindow inWindow, bool direct = false);

        bool ShowErrorMessage(string message, string informativeText, IWindow inWindow, bool direct = false);

        bool ShowExpiredSubscriptionMessage();

        void ShowModuleNotLicensed(ProductLicense.ProductTypes productType, ConnectionEngine engine);

        bool ShowFeatureNotSupported();

        bool ShowFeatureNotSupported(string message);
        bool ShowFeatureNotSupported(string message, bool downloadPreviousVersion);

        /// <summary>
        /// Says that the free upgrade period of the registered licence is over.
        /// </summary>
        void ShowFreeUpgradePeriodOver();

        ISharePasswordResult ShowGoogleAuthenticatorLogin(string account);

        string ShowGoToAssistLogin(string username, string password, bool autoLogin, string redirectUrl, string authenticationUrl);
        
        BaseConnectionOverride ShowGroupOverrideView(Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode);

        IHubOfflinePasswordResult ShowHubOfflinePassword(EncryptionContext lucidEncryptionContext);

        (DialogResult, VaultOnline, Exception) ShowKeeperResolving(KeeperLoginType loginType, string protectionName, string encryptionKey, string username, string password, bool useAlternatePassword, Connection connection);
        ConnectionPlayList ShowLastOpenPlayList(Connection[] connections);

        ISharePasswordResult ShowLastPassLogin(string accountName);

        IPasscodeResult ShowPasswordManagementTwoFactorLogin(PasswordManagerAccessTwoFactorMode? mode, bool rememberMeVisible = true);

        IPasscodeResult ShowPasswordManagerAccessOOB2FA(string title);

        string ShowLoginPassword(string title = null, Image icon = null, string passwordLabel = null, string host = null, bool isHideResponse = true, bool isMasterPassword = false, bool silentOnStartup = false, bool promptForSecurityToken = false, bool enableDontAskAgain = false);

        void ShowUserSpecificSettingsList();

        void ShowLocalSpecificSettingsList();

        (DialogResult, string[]) ShowPromptCmdParameter(CustomParameters customParameters);
        
        (DialogResult, SoftwareContactItem) ShowAssignLicense(string[] globalLicense, string id = "", string name = "", string license = "", string description = "");

        IDontAskAgainYesNoQuestionResult ShowDontAskAgainYesNoQuestion(string title, Image icon, string message);
        void ShowMigrateDODtoHubPersonnal(DaldevelOnlineDriveConnectionDataSource source);
        string ShowLoginUsername(string title = null, Image icon = null);

        IUserLoginResult ShowLoginUsernamePassword(string username = null, string password = null, string title = null, Image icon = null, bool hideClearButton = true, bool validate = false);

        void ShowMessage(string message);

        void ShowMessage(string message, IWindow window);

        void ShowMessage(string message, string informativeText);

        ISelectedImagesToMigrateResult ShowMigrateVaultCustomImages();
        ISelectedImagesToMigrateResult ShowMigrateCertainCustomImages(IReadOnlyCollection<byte[]> imageList);
        ISelectedDuplicateImageResult ShowMigrateDuplicateCustomImages(Image image, string destionationFolder);
        void ShowMessageWithAction(string message, string informationText, string actionButtonText, EventHandler action);

        IOffboardingResult ShowOffBoardingPrompt(UserEntity userEntity, bool isOffboardingSupported);

        IOfflinePasswordResult ShowOfflinePassword(string password, bool isForceClearVisible);

        bool ShowOKCancelConfirmationMessage(string message);

        DialogResult ShowOKCancelWarningMessage(string message);

        IOneDriveAuthenticationResult ShowWaitingForOneDrive();

        ISharePasswordResult ShowOnePasswordLogin(string database);

        void ShowOpenPanel(string[] extensions, bool mutipleSelection, Action<string[]> action, bool asynchronous = true, bool resolveAliases = true);

        string[] ShowOpenPanel(string[] extensions, bool multipleSelection, bool resolveAlias = true);

        bool ShowPackDataSource();
        
        string ShowPassPortalOrganizationPassphrase();

        string ShowPassPortalTwoFactorLogin(string twoFactorType);
        
        string ShowPasswordGenerator(bool withSelectButton);

        string ShowPasswordGenerator(bool withSelectButton, object security);        

        void ShowPasswordHistory(Connection connection, bool isEdit = false);

        bool ShowPleasantPasswordServerMyAccountSettings(Connection connection, ConnectionEngine engine);

        /// <summary>
        /// The AuthAnvil Password Server credential's my account settings; null when cancelled.
        /// </summary>
        Business.CredentialResolverTypeDescriptors.Resolvers.AuthAnvilPasswordServerCredential ShowAuthAnvilPasswordServerMyAccountSettings(CredentialsConnection connection);

        PMProToken ShowPMProAccountEditor(PMProToken[] tokens, PMProToken currentToken, bool isNew, bool tokenOnly = false);

        ISharePasswordResult ShowPrivateKeyPassphrase(string privateKey, string host = null);
        
        System.Threading.Tasks.Task<string> ShowPrivateKeyPassword();

        System.Threading.Tasks.Task<string> ShowProxyPassword();
        
        DialogResult ShowQuestionMessage(string message, string defaultButtonText, string alternateButtonText);

        string ShowRecordingFileNamePrompt(string customFileName);

        void ShowRDMOMessage(string message);

        EmailInfo ShowRDMOSendDBSchemaMessageView(EmailInfo emailInfo, string body = null, IWindow window = null);

        EmailInfo ShowRDMOSendErrorMessageView(EmailInfo emailInfo, IWindow window = null);

        ISupportMessageResult ShowRDMOSendSupportMessageView(EmailInfo emailInfo, bool includeInfo, IWindow window = null);

        IRefactoringConvertToResult ShowRefactoringConvertToCredential(string connectionName);

        IRefactoringConvertToResult ShowRefactoringConvertToDataEntry(string connectionName);

        IRefactoringConvertToResult ShowRefactoringConvertToWebEntry(string connectionName);

        IConvertWithTemplateResult ShowRefactoringConvertWithTemplate();

        IConvertWithTypeResult ShowRefactoringConvertWithType();

        IExtractCredentialResult ShowRefactoringExtractCredentialEntry(Connection connection);

        IExtractHostResult ShowRefactoringExtractHostEntry(Connection connection);

        void ShowSecureMessage(DataSourceMessage message, ConnectionEngine engine, bool isOnBoarding = false);
        
        Connection[] SelectConnectionsWithCheckBox(Connection[] matchingConnections);

        Connection[] ShowRefactoringMatchingEntryList(Connection[] matchingConnections);

        string ShowRefactoringNewVPNEntry(Connection connection);

        IRefactoringSelectParentResult ShowRefactoringSelectConnectionForParent(Connection[] availableParents);
        
        void ShowRequiredInstall(string message, string url, Image image);

        IResetPasswordResult ShowResetPassword();

        bool ShowRetryMessage(string message);

        bool ShowRetryMessage(string message, bool defaultRetryButton);

        string ShowRoyalTSPasswordDialog();
        IRSASecurIDOTPResult ShowRSASecurIDPrompt();

        IS3LoginResult ShowS3Login(string email, string password);

        void ShowSavePanel(string[] extensions, string defaultFileName, bool allowOtherExtensions, bool canCreateDirectories, Action<string> fileSelected, bool asynchronous = true);

        string ShowSavePanel(string[] extensions, string defaultFileName, bool allowOtherExtensions, bool canCreateDirectories, bool asynchronous = true);

        string ShowSelectFolder(string initialDirectory = null);

        DialogResult ShowSchemaError(Exception ex);

        string ShowSecretServerTwoFactorLogin();

        Connection ShowSelectCredentialsFromList(Connection[] connections, string groupName, bool promptFromPrivateVault, bool isPrivateVaultSearch);

        Connection ShowSelectCredentialsFromListReturnConnection(string group, bool showCredentialsFromPrivateVault = false, bool isPrivateVaultSearch = false);
        
        CyberArkAccountV10 ShowSelectCyberArkAccount(CyberArkContext context);

        string ShowSelectCyberArkComponent((string, string)[] components, string defaultComponentID);

        ICyberArkAskOptionResult ShowCyberArkAskOptions(CyberArkPrerequisites prerequisites);

        Connection ShowSelectEntry(Connection[] connections, bool disableLoadSubConnectionInTreeView = false, string title = null);

        Connection ShowSelectEntry(Dictionary<string, Connection[]> entrySets, bool disableLoadSubConnectionInTreeView = false);

        ICyberArkHostResult ShowCyberArkSelectHost(Connection[] connections, string[] remoteMachines = null, bool accessRestrictedToRemoteMachines = false);

        void ShowSelectExportMode(SerializationFormat serializationFormat, string fileName, Action<IExportModeResult> processResult, bool canExcludeShortcuts = false, bool isAllVaultExport = false);

        ISecretServerSecurityPromptResult ShowSecretServerSecurityPrompt(SecretServerAPICode apiCode);

        void ShowSelectExportMode(SerializationFormat serializationFormat, string fileName, Action<IExportModeResult> processResult, IWindow window, bool canExcludeShortcuts = false, bool isAllVaultExport = false);

        string ShowSelectFromAlternateHostList(string[] alternateHosts, bool alternateHostAllowCustomHost);

        string ShowSelectFromSerialList(string[] serials);
        
        void ShowSelectFromObjectList(string title, IEnumerable<object> list, Action<object> result);

        ISelectAzureKeyVaultResult ShowSelectAzureKeyVaultEntry(string url, string tenantID, string clientID, string clientSecret);

        ISelectCentrifyPasswordEntryResult ShowSelectCentrifyPasswordEntry(Dictionary<string, object> accounts);

        (bool cancel, Cytenia.SDK.DTOs.Account account) ShowSelectCyteniaEntry();

        ISelectLastPassResult ShowSelectLastPassEntry(IEnumerable<PasswordManagerAccess.LastPass.Account> accountList, string accountName);

        ISelectLastPassResult ShowSelectLastPassEntry(CredentialsConnection credentialsConnection);
        
        ISelectOnePasswordEntryResult ShowSelectOnePasswordEntry(CredentialsConnection credentialsConnection);

        ISelectOnePasswordEntryResult ShowSelectOnePasswordEntry(string database, OnePasswordManagement.Keychain keyChain);

        ISelectOnePasswordWebEntryResult ShowSelectOnePasswordWebEntry(PasswordManagerAccess.OnePassword.VaultInfo[] vaults, PasswordManagerAccess.OnePassword.Session session);

        ISelectPassPortalEntryResult ShowSelectPassPortalEntry(string url, string username, string password, string passphrase, string mfaBypassCode, PassPortalRequestUserResult requestUserResult);

        ISelectPasswordListEntryResult ShowSelectPasswordListEntry(IEnumerable<PasswordListItem> passwords, Connection owner, Connection credential);

        ISelectPasswordSafeEntryResult SelectPasswordSafeEntry(CredentialsConnection credentialsConnection);

        int ShowSelectPasswordstatePasswordEntry(CredentialsConnection credentialsConnection, bool showClear = false);

        int ShowSelectPasswordstatePasswordListEntry(CredentialsConnection credentialsConnection, bool showClear = false);

        ISelectPleasantPasswordServerEntry ShowSelectPleasantPasswordServerEntry(Connection connection);

        PMProToken ShowSelectPMProAccount();

        ISelectPMProEntry ShowSelectPMProEntry(CredentialsConnection connection);

        ReportDescriptor ShowSelectReport(ConnectionEngine engine = null);
        void ShowBRAROVANWebBasedReport(string url, bool undocked = false);


        ISelectRepositoryResult ShowSelectRepository(IEnumerable<RepositoryEntity> repositories);

        ISelectRoboFormPasswordEntryResult ShowSelectRobotoRepository(string roboFormEmail, string password, string roboFormUsernameKey);

        int ShowSelectScreenDisplay(DataTable dataTable);

        ISelectDisplayMonitorResult ShowSelectDisplayMonitor(string headerTitle, string labelText, DisplayMonitor defaultValue, DisplayMonitor[] excluded = null);

        ISelectSecretServerRestEntryResult ShowSelectSecretServerRestEntry(ISecretServerReader reader, Business.SecretServer.SecretSummary[] secrets = null);

        ISelectStickyPasswordEntryResult ShowSelectStickyPasswordEntry(string username, string password, IEnumerable<PasswordManagerAccess.StickyPassword.Account> accountList, string accountName);

        ISelectTemplateResult ShowSelectTemplate(Connection[] templates, bool addBlankTemplateButton = false, bool multiSelect = false, bool isOpenWithParameters = false);

        ISelectTrueKeyEntryResult ShowSelectTrueKeyEntry(CredentialsConnection credentialsConnection);

        ISelectBitwardenPasswordEntryResult ShowSelectBitwardenEntry(string userName, string password, string customUrl);

        ISelectHashiCorpVaultEntryResult ShowSelectHashiCorpVaultEntry(HashiCorpVaultAuthenticationMethod authenticationMethod, string server, string vaultNamespace, string username, string password, string token, string mountPoint);

        ISelectedZohoVaultEntry ShowSelectZohoVaulEntry(string userName, string password, string passphrase);

        ISelectKeePassEntry ShowSelectKeePassEntry(KeePassSettings settings);

        ISelectKeeperEntry ShowSelectKeeperEntry(VaultOnline vault, IKeeperRecord[] records, KeeperLoginType loginType, string userName, string password, bool useAlternatePassword, Connection credConnection);

        ISelectDaldevelHubEntry ShowSelectDaldevelHubEntry(string server, string username, Daldevel.Hub.Clients.Vault vault, bool isHubPersonal, bool isPam, bool isHubPersonalV2 = false);
        
        ISharePasswordResult ShowSharePasswordPrompt(string sourceName = null);

        ISQLiteLoginResult ShowSQLiteChangePassword(bool hideNoPassword = false);

        ISQLiteLoginResult ShowSQLiteLogin();

        ISQLServerLoginResult ShowSQLServerLogin(string userName, bool userNameEditable, string database, string domain, bool integratedSecurity, bool isOfflinePrompt = false, bool isUnlockMode = false, bool rememberCredentialsVisible = true);

        ISSHLoginResult ShowSshLogin(string userName);

        int ShowSSHServerAuthenticationDialog(int code, string fingerprint);

        IStickyPasswordLoginResult ShowStickyPasswordLogin();

        bool ShowSyncOfflineChanges(List<OfflineChange> changes, bool showGoOffline);

        void ShowSyncResult(string message);

        ISystemMessageResult ShowSystemMessage(string message);

        ITeamPassCredentialSelectionResult ShowTeamPassCredentialsSelection(string host, string apikey, string username, bool usePersonal);

        string ShowTextFieldDialog(string title, string defaultValue = null, string label = null, IWindow window = null, bool hideCancelButton = false, string[] existingNames = null);

        ITwoFactorConfigurationResult ShowTwoFactorConfiguration(TwoFactorAuthenticationType defaultAuthenticationType, BaseConnectionDataSource dataSource = null);

        string ShowZohoVaultTwoFactorAuthentification();

        bool ShowTimedMessage(string message, int seconds);

        IOpenTrueKeyResult ShowTrueKeyUI(CredentialsConnection credentialsConnection);

        DialogResult ShowUnableToConnectToDataSource(BaseConnectionDataSource connectionDataSource, string message, bool offlineModeAvailable = true);

        DialogResult ShowUnableToConnectToDataSource(BaseConnectionDataSource connectionDataSource, Exception ex, string message, bool offlineModeAvailable = true, bool largeMode = false);

        DialogResult ShowUpgradeNotAvailable(IDatabaseConnectionDataSource dataSource, IWindow parentWindow, Dictionary<string, int> values, bool showUpgrade, bool useSchema = true);

        LogFilter ShowUserActivityReportOptions(string loggedUserName);

        IUserLoginResult ShowSecretServerLogin(string userName, string domain, string password);
        IUserLoginResult ShowUserLogin(string userName, string domain, string password);

        IUserLoginResult ShowUserLogin(string password);

        void ShowValidationMessage(string message);

        string ShowVaultLogin(string vaultName, Image vaultImage);

        IUserLoginResult ShowVNCLogin(string host, bool allowSetUser, string user = null, bool isARD = false);

        void ShowViewPamCertificate(IPamAccountViewModel account, PamCertificateInfo certificateInfo);
        
        void ShowViewPamOTPPassword(Connection connection, OTPInfo otpInfo);

        void ShowViewPamPassword(Connection connection, CredentialInfo credentialInfo);

        DialogResult ShowVPNAutocloseConfirmation(Connection connection);

        IWaitingForAgent ShowWaitingForAgent(int delay);

        void ShowWaitingForPortKnock();

        void ShowWaitingForVPN(int waitTime, string customMessage = null);

        void ShowWaitProgress(string message);

        void ShowWaitProgress(string message, int delay);
        
        [System.Reflection.Obfuscation(Exclude=true)]
        void ShowWaitProgress(string message, Action action, IWindow window = null);

        void ShowWaitProgress(string message, int maxProgress, Action<IWaitProgressWindow> action, IWindow window = null);

        void ShowWaitProgress(string message, WaitProgressMode progressMode);

        void ShowWarningMessage(string message, bool forceModal = false);

        void ShowWarningMessage(string message, string additionalInformation);

        void ShowWarningMessage(string message, IWindow window);

        WebCustomAutoFillHtmlItem[] ShowWebCustomAutoFillPrompt(WebCustomAutoFillHtmlItem[] items);

        IXmlMasterKeyResult ShowXmlMasteyKeyLogin();

        (bool, int) ShowXYZCancelMessage(Image largeImage, string message, string cancelText, params string[] buttons);

        DialogResult ShowYesNoCancelErrorMessage(string message);
        DialogResult ShowYesNoCancelMessage(string message);

        DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText);

        DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText, string cancelText);

        DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText, string cancelText, string informativeText);

        DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText, string cancelText, string informativeText, IWindow window);

        DialogResult ShowYesNoCancelWarningMessage(string message);

        DialogResult ShowYesNoQuestionMessage(Image image, string message, string yesText, string noText);


        DialogResult ShowYesNoQuestionMessage(string message);


        DialogResult ShowYesNoWarningMessage(string message);

        ISharePasswordResult ShowYubikeyLogin();

        IZohoLoginResult ShowZohoLogin();

        void Sleep(int sleepTime);
        void TryFocus(Connection connection);

        bool UnlockUI();

        void UpdateNavigationTabLocation();

        void SetCurrentConnectionTreeLabel(string label, bool clearTree);

        void ShowProxyPreAuthenticationWaitingPanel(System.Threading.CancellationTokenSource cancellationTokenSource1, System.Threading.CancellationToken cancellationToken1);
        
        bool IsMinimized { get; }
        IBaseMenuManager MainMenuEditMenuManager { get; }

        bool IsPromptingForCertificateAction { get; set; }

        bool PromptForCertificate(System.Security.Cryptography.X509Certificates.X509Certificate certificate, string host);

        string PromptForHostName();

        (uint contextID, uint notificationID) PushStatusNotification(string message);

        void RemoveStatusNotification(uint contextID, uint notificationID);

        void ResetAdvancedSearchCombobox();

        Connection SelectSessionGlobal();

        int ShowActionsMessage(Image image, string message, params string[] buttons);

        int ShowActionsMessageWithInformativeText(Image image, string message, string informativeText, params string[] buttons);

        DialogResult ShowCertificatePrompt(System.Security.Cryptography.X509Certificates.X509Certificate2 cert, System.Security.Cryptography.X509Certificates.X509Chain chain);

        DialogResult ShowCertificatePrompt(System.Security.Cryptography.X509Certificates.X509Certificate2Collection certificate2Collection, System.Security.Cryptography.X509Certificates.X509Chain chain);

        FileExistsResult ShowFileExists(string filename, params FileExistsResult[] exclude);

        (DialogResult, string) ShowKeeperSSOLogin(string actionInfoSsoLoginUrl);

        void ShowSilentErrorMessage(string message);

        void ShowUpdateAvailable(Version version, string versionHistoryUrl, bool isBeta);

        (DialogResult, string) ShowWaitingForKeeperCodeOrPush(bool isPush, bool invalidCode = false, IDataKeyChannelInfo dataKeyChannelInfo = null, IDeviceApprovalChannelInfo deviceApprovalChannelInfo = null, ITwoFactorChannelInfo twoFactorChannelInfo = null);

        (DialogResult, IDataKeyChannelInfo) ShowWaitingForKeeperDataKeyChannelInfo(IDataKeyChannelInfo[] channels);

        (DialogResult, IDeviceApprovalChannelInfo) ShowWaitingForKeeperDeviceApprovalChannelInfo(IDeviceApprovalChannelInfo[] channels);

        IKeeperTwoFactorResult ShowWaitingForKeeperTwoFactor(bool invalidCode, ITwoFactorChannelInfo[] channels);

        void ShowKeyAgentManager();

        void SavePamStates();
        void ShowProfiler();
        Guid[] SelectHostEntryTemplates(Guid[] selectedTemplates);
    }
}
