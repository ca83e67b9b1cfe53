using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppKit;
using Client;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Business.Models.DPS;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Image = Daldevel.Drawing.Image;

namespace Daldevel.RemoteDesktopManager.Services
{
	/// <summary>
	/// The IUIService members in the core's form whose macOS dialog already stands in a sibling
	/// piece under an older form: each hands its arguments on to that piece's dialog.
	/// </summary>
	public partial class UIService
	{
		public void HideBackgroundWaitProgress()
		{
			HideWaitProgress(WaitProgressMode.WaitingBackground);
		}

		public void HideWaitProgress(WaitProgressMode progressMode)
		{
			HideWaitProgress();
		}

		public void ShowWaitProgress(string message, WaitProgressMode progressMode)
		{
			ShowWaitProgress(message);
		}

		public ISelectPamEntry SelectPamEntry(BrokeringTreeItem pamCredentials, ConnectionEngine engine)
		{
			return SelectPamEntry(pamCredentials);
		}

		public EntrySummary SelectDpsEntry(RDMSConnectionDataSource datasource, Guid? repositoryId, Connection connection, ConnectionEngine engine = null)
		{
			return SelectDpsEntry((IRDMSConnectionDataSource)datasource, repositoryId ?? Guid.Empty);
		}

		public void SelectImportSessionList(RDMImport rdmImport, CsvPasswordImporter importer = null)
		{
			SelectImportSessionList(rdmImport.Connections, importer);
		}

		public bool ShowConnectionAlreadyOpenedConfirmation(Connection connection, string userName, string databaseUsername, string connectionUser, string computerName, string openedSince, string comment, string session, ConnectionEngine connectionEngine)
		{
			return ShowConnectionAlreadyOpenedConfirmation(connection, userName, databaseUsername, connectionUser, computerName, openedSince, comment, session);
		}

		public bool ShowFeatureNotSupported(string message, bool downloadPreviousVersion)
		{
			return ShowFeatureNotSupported(message);
		}

		public IGoogleDriveAuthenticationResult ShowGoogleDriveAuthentication(GoogleDriveConnectionDataSource dataSource)
		{
			return ShowGoogleDriveAuthentication();
		}

		public string ShowLoginUsername(string title, Image icon)
		{
			return ShowLoginUsername(title, (IImage)icon);
		}

		public IUserLoginResult ShowLoginUsernamePassword(string username, string password, string title, Image icon, bool hideClearButton, bool validate)
		{
			return ShowLoginUsernamePassword(username, password, title, (IImage)icon);
		}

		/// <summary>
		/// Runs the open panel modally and returns the chosen paths, or null when it is cancelled.
		/// </summary>
		public string[] ShowOpenPanel(string[] extensions, bool multipleSelection, bool resolveAlias = true)
		{
			string[] files = null;
			ShowOpenPanel(extensions, multipleSelection, selected => files = selected, false, resolveAlias);
			return files;
		}

		/// <summary>
		/// Runs the save panel modally (a path can only be returned once it is chosen) and returns it,
		/// or null when it is cancelled.
		/// </summary>
		public string ShowSavePanel(string[] extensions, string defaultFileName, bool allowOtherExtensions, bool canCreateDirectories, bool asynchronous = true)
		{
			string file = null;
			ShowSavePanel(extensions, defaultFileName, allowOtherExtensions, canCreateDirectories, selected => file = selected, false);
			return file;
		}

		public void ShowPasswordHistory(Connection connection, bool isEdit)
		{
			ShowPasswordHistory(connection);
		}

		public ISharePasswordResult ShowPrivateKeyPassphrase(string privateKey, string host = null)
		{
			return ShowPrivateKeyPassphrase();
		}

		public void ShowRequiredInstall(string message, string url, Image image)
		{
			ShowRequiredInstall(message, url, (IImage)image);
		}

		public Connection ShowSelectEntry(Connection[] connections, bool disableLoadSubConnectionInTreeView, string title)
		{
			return ShowSelectEntry(connections, disableLoadSubConnectionInTreeView);
		}

		public string ShowSelectFromAlternateHostList(string[] alternateHosts, bool alternateHostAllowCustomHost)
		{
			return ShowSelectFromAlternateHostList(alternateHosts);
		}

		public ReportDescriptor ShowSelectReport(ConnectionEngine engine)
		{
			return ShowSelectReport();
		}

		public ISharePasswordResult ShowSharePasswordPrompt(string sourceName)
		{
			return ShowSharePasswordPrompt();
		}

		public ISelectDaldevelHubEntry ShowSelectDaldevelHubEntry(string server, string username, Daldevel.Hub.Clients.Vault vault, bool isHubPersonal, bool isPam, bool isHubPersonalV2 = false)
		{
			return ShowSelectDaldevelHubEntry(server, username, vault);
		}

		public void ShowSelectExportMode(SerializationFormat serializationFormat, string fileName, Action<IExportModeResult> processResult, bool canExcludeShortcuts = false, bool isAllVaultExport = false)
		{
			ShowSelectExportMode(serializationFormat == SerializationFormat.Xml, fileName, processResult);
		}

		public void ShowSelectExportMode(SerializationFormat serializationFormat, string fileName, Action<IExportModeResult> processResult, IWindow window, bool canExcludeShortcuts = false, bool isAllVaultExport = false)
		{
			ShowSelectExportMode(serializationFormat == SerializationFormat.Xml, fileName, processResult, window);
		}

		public string ShowTextFieldDialog(string title, string defaultValue, string label, IWindow window = null, bool hideCancelButton = false, string[] existingNames = null)
		{
			return ShowTextFieldDialog(title, defaultValue, window);
		}

		public string ShowVaultLogin(string vaultName, Image vaultImage)
		{
			return ShowVaultLogin(vaultName, (IImage)vaultImage);
		}

		public DialogResult ShowYesNoCancelMessage(string message)
		{
			return ShowYesNoCancelMessage((IImage)null, message, UIResources.butYes, UIResources.butNo);
		}

		public DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText)
		{
			return ShowYesNoCancelMessage((IImage)largeImage, message, yesText, noText);
		}

		public DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText, string cancelText)
		{
			return ShowYesNoCancelMessage((IImage)largeImage, message, yesText, noText, cancelText);
		}

		public DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText, string cancelText, string informativeText)
		{
			return ShowYesNoCancelMessage((IImage)largeImage, message, yesText, noText, cancelText, informativeText);
		}

		public DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText, string cancelText, string informativeText, IWindow window)
		{
			return ShowYesNoCancelMessage((IImage)largeImage, message, yesText, noText, cancelText, informativeText, window);
		}
		public bool IsPromptingForCertificateAction { get; set; }

		public bool WillPromptForCertificate { get; set; }

		public void CheckRegistration()
		{
			MainFormManager.CheckRegistration();
		}

		public void ShowSyncResult(string message)
		{
			ShowMessage(message);
		}

		/// <summary>
		/// One button per text, in order; the index of the button pressed is returned.
		/// </summary>
		public int ShowActionsMessage(Image image, string message, params string[] buttons)
		{
			return ShowActionsMessageWithInformativeText(image, message, null, buttons);
		}

		public int ShowActionsMessageWithInformativeText(Image image, string message, string informativeText, params string[] buttons)
		{
			var alert = new NSAlert { MessageText = message ?? string.Empty, InformativeText = (informativeText ?? string.Empty).Replace("%", "%%") };
			if (image != null)
			{
				alert.Icon = image.ToNSImage();
			}

			foreach (var button in buttons)
			{
				alert.AddButton(button);
			}

			return (int)alert.RunModal() - (int)NSAlertButtonReturn.First;
		}

		public DialogResult ShowYesNoQuestionMessage(Image image, string message, string yesText, string noText)
		{
			return ShowActionsMessage(image, message, yesText, noText) == 0 ? DialogResult.Yes : DialogResult.No;
		}

		/// <summary>
		/// Returns the chosen folder, or null when the panel is cancelled.
		/// </summary>
		public string ShowSelectFolder(string initialDirectory = null)
		{
			var panel = new NSOpenPanel { CanChooseFiles = false, CanChooseDirectories = true, AllowsMultipleSelection = false, CanCreateDirectories = true };
			if (!string.IsNullOrEmpty(initialDirectory))
			{
				panel.Directory = initialDirectory;
			}

			return panel.RunModal() == (nint)NSModalResponse.OK ? panel.Url?.Path : null;
		}
		public Connection SelectCredential(Connection[] credentialsList = null, Connection[] privateCredentialList = null, string groupName = null, bool hideSharedCredentials = false, bool hideUseMyPersonalCredentials = false, bool hideUseMyPrivilegedAccountCredentials = false, bool hideUseSessionCredentials = true, bool hideUseDefaultCredentials = true, bool hideCustom = false, bool hidePrivateVault = false)
		{
			var vc = new SelectCredentialViewController(credentialsList ?? EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries, hidePrivateVault ? null : privateCredentialList, groupName, hideSharedCredentials, hideUseMyPersonalCredentials, hideUseSessionCredentials, hideUseDefaultCredentials, hideCustom);
			return DialogHelper.RunSheetForController(vc) == DialogResult.OK ? vc.SelectedConnection : null;
		}
		public void ShowKeyAgentManager()
		{
			DialogHelper.RunSheetForController(new KeyAgentManagerViewController(EngineCurrencyManager.CurrentUIEngine));
		}

		public void ShowLocalSpecificSettingsList()
		{
			DialogHelper.RunSheetForController(new LocalSpecificSettingsViewController(EngineCurrencyManager.CurrentUIEngine));
		}

		public void ShowUserSpecificSettingsList()
		{
			DialogHelper.RunSheetForController(new UserSpecificSettingsViewController(EngineCurrencyManager.CurrentUIEngine));
		}

		public void ShowProfiler()
		{
			DialogHelper.RunSheetForController(new ProfilerLevelViewController());
		}

		public void PromptVersionMismatchMessage()
		{
			DialogHelper.RunSheetForController(new DataSourceVersionMismatchMessageViewController());
		}

		/// <summary>
		/// Returns the entries left checked, or null when the dialog is cancelled.
		/// </summary>
		public Connection[] SelectConnectionsWithCheckBox(Connection[] matchingConnections)
		{
			var controller = new SelectConnectionsWithCheckBoxViewController(matchingConnections);
			return DialogHelper.RunSheetForController(controller) == DialogResult.OK ? controller.CheckedConnections : null;
		}
		public ILogOpenConnectionComment ShowConnectionLogOpenConnectionCommentView(string connectionName, bool commentIsRequired, bool ticketNumberIsRequired, bool isOpenCredentialComment, string comment, string ticketNumber = null)
		{
			return ShowConnectionLogOpenConnectionCommentView(connectionName, commentIsRequired, ticketNumberIsRequired, isOpenCredentialComment);
		}

		public string ShowLoginPassword(string title, Image icon, string passwordLabel = null, string host = null, bool isHideResponse = true, bool isMasterPassword = false, bool silentOnStartup = false, bool promptForSecurityToken = false, bool enableDontAskAgain = false)
		{
			return ShowLoginPassword(title, (IImage)icon);
		}

		public ISelectPasswordListEntryResult ShowSelectPasswordListEntry(IEnumerable<PasswordListItem> passwords, Connection owner, Connection credential)
		{
			return ShowSelectPasswordListEntry(passwords, owner);
		}
		/// <summary>
		/// A refused edit shows the access-denied text and the entries that may not be edited, one
		/// a line.
		/// </summary>
		public void ShowCanEditResult(CanEditResult canEditResult)
		{
			if (canEditResult == null || canEditResult.Result)
			{
				return;
			}

			var message = MsgResources.ShowAccessDeniedEdit;
			if (canEditResult.CanEditList != null)
			{
				foreach (var connection in canEditResult.CanEditList)
				{
					message += Environment.NewLine + connection.Name;
				}
			}

			ShowWarningMessage(message);
		}
	}
}
