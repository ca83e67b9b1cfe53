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
using System.Web;
using System.Net;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Services
{
	/// <summary>
	/// The IUIService members that the macOS front end has no screen for. Each one answers the way the
	/// dismissed dialog would: cancelled, nothing chosen, nothing shown. The few that the macOS front end
	/// has in an older form hand on to that form, and those whose screen stands among the built view
	/// controllers run it in the dialog sheet and read its choice back.
	/// </summary>
	public partial class UIService
	{
		public DialogResult ConfigureDuo(TwoFactorInfo twoFactorInfo, TwoFactorUsageMode twoFactorUsageMode, bool enrollOnlyMode)
		{
			return DialogResult.Cancel;
		}

		public bool ConfigureDuo(TwoFactorInfo info, bool canConfigureLater, TwoFactorUsageMode twoFactorUsageMode)
		{
			return false;
		}

		public bool DaldevelSendEmail(string password, Connection connection)
		{
			return false;
		}

		public IDaldevelSendSecureMessageResult DaldevelSendSecureMessage(string password)
		{
			return default;
		}

		public void DaldevelSendShareableLink(string password, Connection connection)
		{
		}

		public void LoadRootDashboardOverView()
		{
		}

		public IBeforeConnectionPromptResult PromptBeforeConnectionMessageWithVariable(ConnectionEvents connectionEvents, EventMessagePromptMode prompt)
		{
			return default;
		}

		public string PromptForHostName()
		{
			return default;
		}

		public IPromptGrantTemporaryAccessResult PromptGrantTemporaryAccess(Connection connection, Connection[] linkedConnections, ConnectionEngine engine)
		{
			return default;
		}

		public IPromptInMemoryFieldsResult PromptInMemoryFields(BaseInMemoryCredentials inMemoryCredentials)
		{
			return default;
		}

		public IPamCheckOutResult PromptPamCheckoutSetting(PamEntryNextAction entryNextAction, Guid? userID, DataSourceSettings settings, PamSubDataSource pamSubDataSource, bool isForGrantCheckout = false)
		{
			return default;
		}

		public (AccessRequestEntity, AccessRequestEntity[]) PromptTemporaryAccessRequestDialog(Guid connectionID, AccessRequestAction action, bool readOnlyPermission, ConnectionEngine engine)
		{
			return (PromptTemporaryAccessRequestDialog(connectionID, action), null);
		}

		public (uint contextID, uint notificationID) PushStatusNotification(string message)
		{
			return default;
		}

		public void RefreshPamVaultAccount(IPamAccountViewModel account)
		{
		}

		public void RefreshSyncVaultsIcon(int count = 0)
		{
		}

		public void RemoveStatusNotification(uint contextID, uint notificationID)
		{
		}

		public void ResetAdvancedSearchCombobox()
		{
		}

		public void SavePamStates()
		{
		}

		public ISelectBeyondTrustSafePasswordResult SelectBeyondTrustSafePassword(BeyondTrustPasswordSafeConsoleReader reader)
		{
			return default;
		}

		public string SelectGroup(string title, string group, Connection[] connections, bool showSessionGroupOnly, bool showCredentialGroupOnly, bool showCurrentGroupButton = true, ConnectionViewMode viewMode = ConnectionViewMode.FilteredView)
		{
			return default;
		}

		public Guid[] SelectHostEntryTemplates(Guid[] selectedTemplates)
		{
			return default;
		}

		public ISelectPamEntry SelectPamHubEntry(List<Connection> connections, RepositoryEntity repositoryEntity)
		{
			return default;
		}

		public Connection SelectSessionGlobal()
		{
			return default;
		}

		public void SetCurrentConnectionTreeLabel(string label, bool clearTree)
		{
		}

		public void SetPlaylistLaunchSessionName(string str)
		{
		}

		public (DialogResult, SoftwareContactItem) ShowAssignLicense(string[] globalLicense, string id = "", string name = "", string license = "", string description = "")
		{
			return (DialogResult.Cancel, default);
		}

		/// <summary>
		/// Signs in through the server's OAuth route (mode 3, with the last refresh token) on a worker task while the waiting
		/// view is shown, the main run loop turning until the task ends (the user signs in in the browser); its button
		/// cancels the sign-in. The refresh token is updated only when the sign-in succeeds; a refused sign-in leaves the
		/// server's message in the view, whose button then closes it.
		/// </summary>
		public bool ShowBRAROVANOauthAuthentication(RDMSWebClient webClient, ref string refreshToken, string loginHint = null, bool isWindowsAuth = false)
		{
			var source = new CancellationTokenSource();
			var oldRefreshToken = refreshToken;
			var waitingView = new BRAROVANAuthenticationWaitingViewController();
			waitingView.OnCancel += () =>
			{
				source.Cancel();
				webClient.UserCanceled = true;
			};
			DialogHelper.RunNonModalSheetForController(waitingView, null, null);

			var task = System.Threading.Tasks.Task.Run(() => webClient.LoginOAuth(source.Token, 3, new Daldevel.Server.ApiWrapper.Models.OAuthTokens { RefreshToken = oldRefreshToken }, loginHint, isWindowsAuth), source.Token);
			while (!task.IsCompleted)
			{
				Foundation.NSRunLoop.Main.RunUntil(Foundation.NSDate.FromTimeIntervalSinceNow(0.1));
			}

			if (task.IsCompletedSuccessfully && task.Result != null)
			{
				waitingView.Close(DialogResult.OK);
				refreshToken = task.Result.RefreshToken;
				return true;
			}

			if (task.Exception?.InnerException is System.Security.Authentication.InvalidCredentialException e)
			{
				waitingView.Exception = e;
				waitingView.ProcessError(e.Message);
			}
			else
			{
				LogManager.LogError(task.Exception);
				waitingView.Close(DialogResult.Cancel);
			}

			return false;
		}

		public void ShowBRAROVANWebBasedReport(string url, bool undocked = false)
		{
		}

		/// <summary>
		/// Runs the action under the wait window, as the GTK edition's cancellable window does; the macOS wait window has no
		/// Cancel button, so the action always ends on its own (OK) and cancelAction is never needed.
		/// </summary>
		public DialogResult ShowCancellableWaitProgress(string message, Action action, Action cancelAction)
		{
			MessageBox.ShowWaitProgress(message, action, null);
			return DialogResult.OK;
		}

		public bool ShowCentrifyMultiFactorAuthentication(object challengeCollection, string password)
		{
			return false;
		}

		public DialogResult ShowCertificatePrompt(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
		{
			return DialogResult.Cancel;
		}

		public DialogResult ShowCertificatePrompt(System.Security.Cryptography.X509Certificates.X509Certificate2 cert, System.Security.Cryptography.X509Certificates.X509Chain chain)
		{
			return DialogResult.Cancel;
		}

		public DialogResult ShowCertificatePrompt(System.Security.Cryptography.X509Certificates.X509Certificate2Collection certificate2Collection, System.Security.Cryptography.X509Certificates.X509Chain chain)
		{
			return DialogResult.Cancel;
		}

		public bool ShowConnectionApprovalConfirmationPrompt(ConnectionApprovalConfirmationType approvalType, Connection connection)
		{
			return false;
		}

		public ICyberArkAskOptionResult ShowCyberArkAskOptions(CyberArkPrerequisites prerequisites)
		{
			var vc = new CyberArkAskOptionsViewController(prerequisites);
			if (DialogHelper.RunSheetForController(vc) != DialogResult.OK)
			{
				return new CyberArkAskOptionResult { Canceled = true };
			}

			return new CyberArkAskOptionResult { Reason = vc.Reason, TicketingSystem = vc.TicketingSystem, TicketNumber = vc.TicketNumber };
		}

		/// <summary>
		/// The identity provider's page in a web view: the SAML response it posts (the dialog closes on it), the access
		/// token and the cookies of a cloud sign-in, as the caller tells a cloud address (".cyberark.cloud").
		/// </summary>
		public (string, string, System.Net.CookieCollection) ShowCyberArkSSOLogin(string idpSignInURL)
		{
			var vc = new CyberArkSSOLoginViewController(EngineCurrencyManager.CurrentUIEngine, idpSignInURL, idpSignInURL.Contains(".cyberark.cloud"));
			DialogHelper.RunSheetForController(vc);
			return (vc.SAMLResponse, vc.AccessToken, vc.Cookies);
		}

		public IDaldevelSendResult ShowDaldevelSend(bool sendByEmailEnabled)
		{
			return default;
		}

		public IDontAskAgainYesNoQuestionResult ShowDontAskAgainYesNoQuestion(string title, Image icon, string message)
		{
			return default;
		}

		public void ShowEmbeddedPing(string address, int port, int pingTimeout, bool pingUntilClosed, PingMode pingMode, Connection connection)
		{
			var controller = new EmbeddedPingViewController(address, port, pingTimeout, pingUntilClosed, pingMode, connection);
			EmbeddedViewManager.Open(connection, controller);
		}

		public FileExistsResult ShowFileExists(string filename, params FileExistsResult[] exclude)
		{
			return default;
		}

		public (DialogResult, int) ShowGenericCommandLinkPrompt(Image image, string caption, params string[] messages)
		{
			return (DialogResult.Cancel, default);
		}

		public IHashiCorpVaultUnsealResult ShowHashiCorpVaultUnseal(SealStatus sealStatus)
		{
			var vc = new HashiCorpVaultUnsealViewController(EngineCurrencyManager.CurrentUIEngine, sealStatus);
			return DialogHelper.RunSheetForController(vc) == DialogResult.OK ? new HashiCorpVaultUnsealResult { Key = vc.Key } : new HashiCorpVaultUnsealResult { Canceled = true };
		}

		public DialogResult ShowHelpYesNoMessage(string message, string helpUrl)
		{
			return DialogResult.Cancel;
		}

		public (DialogResult, VaultOnline, Exception) ShowKeeperResolving(KeeperLoginType loginType, string protectionName, string encryptionKey, string username, string password, bool useAlternatePassword, Connection connection)
		{
			return (DialogResult.Cancel, null, null);
		}

		public (DialogResult, string) ShowKeeperSSOLogin(string actionInfoSsoLoginUrl)
		{
			return (DialogResult.Cancel, default);
		}

		public ISelectedImagesToMigrateResult ShowMigrateCertainCustomImages(IReadOnlyCollection<byte[]> imageList)
		{
			return default;
		}

		public void ShowMigrateDODtoHubPersonnal(DaldevelOnlineDriveConnectionDataSource source)
		{
		}

		public ISelectedDuplicateImageResult ShowMigrateDuplicateCustomImages(Image image, string destionationFolder)
		{
			return default;
		}

		public ISelectedImagesToMigrateResult ShowMigrateVaultCustomImages()
		{
			return default;
		}

		public void ShowModuleNotLicensed(ProductLicense.ProductTypes productType, ConnectionEngine engine)
		{
		}

		public bool ShowMyAccountSettings(MyAccountSettingsType myAccountSettingsType, ConnectionEngine engine)
		{
			return false;
		}

		public bool ShowPleasantPasswordServerMyAccountSettings(Connection connection, ConnectionEngine engine)
		{
			return false;
		}

		public (DialogResult, string[]) ShowPromptCmdParameter(CustomParameters customParameters)
		{
			return (DialogResult.Cancel, default);
		}

		public void ShowProxyPreAuthenticationWaitingPanel(System.Threading.CancellationTokenSource cancellationTokenSource1, System.Threading.CancellationToken cancellationToken1)
		{
		}

		public IExtractHostResult ShowRefactoringExtractHostEntry(Connection connection)
		{
			return default;
		}

		public RepositoryAccessRequestEntity ShowRepositoryAccessRequest(RepositoryEntity vault, RepositoryAccessRequestType accessRequestType)
		{
			var vc = new RepositoryAccessRequestViewController(EngineCurrencyManager.CurrentUIEngine, vault, accessRequestType);
			return DialogHelper.RunSheetForController(vc) == DialogResult.OK ? vc.VaultAccessRequest : null;
		}

		public IRepositoryAccessRequestEntityResult ShowRepositoryAccessResponse(RepositoryAccessRequestEntity request, AccessRequestStatus status)
		{
			return default;
		}

		public IUserLoginResult ShowSecretServerLogin(string userName, string domain, string password)
		{
			return default;
		}

		public string ShowSecretServerSSOLogin(Uri url)
		{
			var vc = new SecretServerSSOLoginViewController(url);
			return DialogHelper.RunSheetForController(vc) == DialogResult.OK ? vc.AccessTokenInfo?.AccessToken : null;
		}

		public ISecretServerSecurityPromptResult ShowSecretServerSecurityPrompt(SecretServerAPICode apiCode)
		{
			return default;
		}

		public string ShowSecretServerTwoFactorLogin()
		{
			return default;
		}

		public void ShowSecureMessage(DataSourceMessage message, ConnectionEngine engine, bool isOnBoarding = false)
		{
		}

		public (bool, BackupCleanUpOptions) ShowSelectBackupCleanUpOption()
		{
			return (true, default);
		}

		public ISelectBitwardenPasswordEntryResult ShowSelectBitwardenEntry(string userName, string password, string customUrl)
		{
			return default;
		}

		/// <summary>
		/// The account picker over the vault's safes, as the CyberArk credential page opens it.
		/// </summary>
		public CyberArkAccountV10 ShowSelectCyberArkAccount(CyberArkContext context)
		{
			var (safes, _) = CyberArkManager.GetSafes(context, 4000, 0);
			using (var vc = new SelectCyberArkAccountViewController(safes, context.Url, context.VirtualAppName, context))
			{
				return vc.ShowDialog() == DialogResult.OK ? vc.SelectedAccount : null;
			}
		}

		public ISelectDisplayMonitorResult ShowSelectDisplayMonitor(string headerTitle, string labelText, DisplayMonitor defaultValue, DisplayMonitor[] excluded = null)
		{
			return default;
		}

		public string ShowSelectFromSerialList(string[] serials)
		{
			return default;
		}

		public ISelectHashiCorpVaultEntryResult ShowSelectHashiCorpVaultEntry(HashiCorpVaultAuthenticationMethod authenticationMethod, string server, string vaultNamespace, string username, string password, string token, string mountPoint)
		{
			var vc = new SelectHashiCorpVaultEntryViewController(EngineCurrencyManager.CurrentUIEngine, authenticationMethod, server, vaultNamespace, username, password, token, mountPoint);
			if (DialogHelper.RunSheetForController(vc) != DialogResult.OK)
			{
				return new SelectHashiCorpVaultEntryResult { Canceled = true };
			}

			return new SelectHashiCorpVaultEntryResult { EngineType = vc.SelectedEngineType, Key = vc.SelectedKey, MountPoint = vc.SelectedEnginePath, Path = vc.SelectedVersionPath, Value = vc.SelectedValue };
		}

		public ISelectITGlueEntryResult ShowSelectITGlueEntry(string apiKey, ITGlueRegion region, string organizationID, string organizationName)
		{
			var vc = new SelectITGlueEntryViewController(EngineCurrencyManager.CurrentUIEngine, apiKey, region, organizationID, organizationName);
			return DialogHelper.RunSheetForController(vc) == DialogResult.OK ? new SelectITGlueEntryResult { ITGlueCredential = vc.SelectedCredential } : new SelectITGlueEntryResult { Canceled = true };
		}

		public ISelectITGlueOrganizationResult ShowSelectITGlueOrganization(string apiKey, ITGlueRegion region)
		{
			return default;
		}

		public ISelectITPortalEntryResult ShowSelectITPortalEntry(string apiKey = null, string host = null)
		{
			return default;
		}

		public ISelectKasperskyPasswordManagerEntryResult ShowSelectKasperskyPasswordManagerEntry()
		{
			return default;
		}

		public ISelectKeePassEntry ShowSelectKeePassEntry(KeePassSettings settings)
		{
			var vc = new SelectKeePassCredentialsViewController(settings);
			if (DialogHelper.RunSheetForController(vc) != DialogResult.OK)
			{
				return new SelectKeePassEntryResult { Canceled = true };
			}

			return new SelectKeePassEntryResult { KeePassAccount = vc.SelectedAccount, IsCustomCredentials = vc.IsCustomCredentials, CustomCredentials = vc.CustomCredentials };
		}

		public ISelectKeeperEntry ShowSelectKeeperEntry(VaultOnline vault, IKeeperRecord[] records, KeeperLoginType loginType, string userName, string password, bool useAlternatePassword, Connection credConnection)
		{
			return ShowSelectKeeperEntry(userName, password);
		}

		public ISelectPassPortalEntryResult ShowSelectPassPortalEntry(string url, string username, string password, string passphrase, string mfaBypassCode, PassPortalRequestUserResult requestUserResult)
		{
			return ShowSelectPassPortalEntry(url, username, password, passphrase, requestUserResult);
		}

		public ISelectPleasantPasswordServerEntry ShowSelectPleasantPasswordServerEntry(Connection connection)
		{
			return ShowSelectPleasantPasswordServerEntry(connection.Credentials);
		}

		public ISelectSecretServerRestEntryResult ShowSelectSecretServerRestEntry(ISecretServerReader reader, Business.SecretServer.SecretSummary[] secrets = null)
		{
			return default;
		}

		public ITwoFactorConfigurationResult ShowTwoFactorConfiguration(Daldevel.Hub.Interoperability.Common.TwoFactorAuthenticationType defaultAuthenticationType, BaseConnectionDataSource dataSource = null)
		{
			return default;
		}

		public void ShowUpdateAvailable(Version version, string versionHistoryUrl, bool isBeta)
		{
		}

		public LogFilter ShowUserActivityReportOptions(string loggedUserName)
		{
			return default;
		}

		public void ShowViewPamCertificate(IPamAccountViewModel account, PamCertificateInfo certificateInfo)
		{
		}

		public void ShowViewPamOTPPassword(Connection connection, OTPInfo otpInfo)
		{
		}

		public void ShowViewPamPassword(Connection connection, CredentialInfo credentialInfo)
		{
		}

		public IDropboxWaitingResult ShowWaitingForDropBox(Dropbox.Api.PKCEOAuthFlow oAuthFlow, bool redirect)
		{
			return default;
		}

		public (DialogResult, string) ShowWaitingForKeeperCodeOrPush(bool isPush, bool invalidCode = false, IDataKeyChannelInfo dataKeyChannelInfo = null, IDeviceApprovalChannelInfo deviceApprovalChannelInfo = null, ITwoFactorChannelInfo twoFactorChannelInfo = null)
		{
			return (DialogResult.Cancel, default);
		}

		public (DialogResult, IDataKeyChannelInfo) ShowWaitingForKeeperDataKeyChannelInfo(IDataKeyChannelInfo[] channels)
		{
			return (DialogResult.Cancel, default);
		}

		public (DialogResult, IDeviceApprovalChannelInfo) ShowWaitingForKeeperDeviceApprovalChannelInfo(IDeviceApprovalChannelInfo[] channels)
		{
			return (DialogResult.Cancel, default);
		}

		public IKeeperTwoFactorResult ShowWaitingForKeeperTwoFactor(bool invalidCode, ITwoFactorChannelInfo[] channels)
		{
			return default;
		}

		public DialogResult ShowWaitingForLucid()
		{
			return DialogResult.Cancel;
		}

		public (bool, int) ShowXYZCancelMessage(Image largeImage, string message, string cancelText, params string[] buttons)
		{
			return (false, default);
		}

		public IDuoAuthenticationResult ShowDuoAuthenticationLogin(Business.DuoDevice device, string accountName, Func<DuoCapability, string, string, CancellationToken?, RDMSLoginInfo> getDuoAuthenticationChoice = null)
		{
			return default;
		}

		public ISelectCentrifyPasswordEntryResult ShowSelectCentrifyPasswordEntry(Dictionary<string, object> accounts)
		{
			var vc = new SelectCentrifyEntryViewController(EngineCurrencyManager.CurrentUIEngine, accounts);
			if (DialogHelper.RunSheetForController(vc) != DialogResult.OK)
			{
				return new SelectCentrifyPasswordEntryResult { Canceled = true };
			}

			return new SelectCentrifyPasswordEntryResult { CentrifyCredential = vc.SelectedCredential, CredentialID = vc.SelectedCredential?.Id, CredentialName = vc.SelectedCredential?.Name };
		}

		public (bool cancel, Cytenia.SDK.DTOs.Account account) ShowSelectCyteniaEntry()
		{
			return (true, null);
		}

		public string ShowSelectCyberArkComponent((string, string)[] components, string defaultComponentID)
		{
			return default;
		}

		public Connection ShowSelectEntry(Dictionary<string, Connection[]> entrySets, bool disableLoadSubConnectionInTreeView = false)
		{
			return ShowSelectEntry(entrySets?.Values.SelectMany(c => c).ToArray() ?? new Connection[0], disableLoadSubConnectionInTreeView);
		}
		private class CyberArkAskOptionResult : ICyberArkAskOptionResult
		{
			public bool Canceled { get; set; }
			public string TicketNumber { get; set; }
			public string TicketingSystem { get; set; }
			public string Reason { get; set; }
		}

		private class HashiCorpVaultUnsealResult : IHashiCorpVaultUnsealResult
		{
			public bool Canceled { get; set; }
			public string Key { get; set; }
		}

		private class SelectHashiCorpVaultEntryResult : ISelectHashiCorpVaultEntryResult
		{
			public bool Canceled { get; set; }
			public HashiCorpVaultEngineType? EngineType { get; set; }
			public string Key { get; set; }
			public string MountPoint { get; set; }
			public string Path { get; set; }
			public string Value { get; set; }
		}

		private class SelectITGlueEntryResult : ISelectITGlueEntryResult
		{
			public bool Canceled { get; set; }
			public ITGlueCredential ITGlueCredential { get; set; }
		}

		private class SelectKeePassEntryResult : ISelectKeePassEntry
		{
			public CredentialInfo CustomCredentials { get; set; }
			public bool IsCustomCredentials { get; set; }
			public KeePassAccount KeePassAccount { get; set; }
			public bool Canceled { get; set; }
		}

		private class SelectCentrifyPasswordEntryResult : ISelectCentrifyPasswordEntryResult
		{
			public bool Canceled { get; set; }
			public string CredentialID { get; set; }
			public string CredentialName { get; set; }
			public CentrifyCredential CentrifyCredential { get; set; }
		}
	}
}
