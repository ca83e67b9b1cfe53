/*
 * Puts the macOS user-interface service behind IUIService, mostly by forwarding to the shared
 * GlobalManager, its main form, ActionManager and MessageBox. Most prompts build a view controller
 * and run it as a sheet through DialogHelper.RunSheetForController; only an OK result copies the
 * controller's values into the caller's object or return value, and any other result yields false,
 * null, -1 or a cancel result. The two-factor methods come in pairs: the full variant resets the
 * TwoFactorInfo and then either marks it pre-configured or stores the new key, while the
 * Preconfigured variant fills in the credential fields without calling Reset. The static
 * beginUpdateCount, shared by every instance, counts BeginUpdate calls and lets only the matching
 * outermost EndUpdate call RefreshView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using AppKit;
using Client;
using Core;
using Foundation;
using RemoteDesktopManager.AddOn;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Decorators.TreeListDecorator;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenters;
using Daldevel.RemoteDesktopManager.Privilege;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Server.ApiWrapper.Models;
using Daldevel.Utils;
using MessageBox = Client.MessageBox;
using TwoFactorAuthenticationType = Daldevel.Hub.Interoperability.Common.TwoFactorAuthenticationType;

namespace Daldevel.RemoteDesktopManager.Services
{
	public partial class UIService : IUIService
	{
		#region IService Implementation

		public string ServiceName
		{
			get { return "UIService"; }
		}

		#endregion

		#region Properties

		public bool AllPhasesInitialized => GlobalManager.AllPhasesInitialized;

		/// <summary>
		/// Masks the current modifier flags down to the Control bit, so Control counts as pressed
		/// even when Shift, Option or Command are also held.
		/// </summary>
		public bool ControlPressed => (NSEvent.CurrentModifierFlags & NSEventModifierMask.ControlKeyMask) == NSEventModifierMask.ControlKeyMask;

		/// <summary>
		/// Reads MainForm without a null check, so it needs the main form to exist; CurrentTreeView
		/// below returns null instead when the form or its tree source is missing.
		/// </summary>
		public Connection[] CurrentConnections => GlobalManager.MainForm.CurrentConnections;

		public ITreeList CurrentTreeView => GlobalManager.MainForm?.TreeSource?.TreeView;

		public bool DisablePromptGoOffline
		{
			get => GlobalManager.DisablePromptGoOffline;
			set => GlobalManager.DisablePromptGoOffline = value;
		}

		public IMainForm FrmMain => GlobalManager.MainForm;

		public bool HasMainForm => GlobalManager.MainForm != null;

		public bool Initialized => GlobalManager.MainFormReady;

		public bool IsMinimized => GlobalManager.MainForm.IsMiniaturized;

		/// <summary>
		/// Fixed at true here; group details are always reported as shown.
		/// </summary>
		public bool IsShowGroupDetails => true;

		public bool MainFormCreated
		{
			get => GlobalManager.MainFormCreated;
			set => GlobalManager.MainFormCreated = value;
		}

		public bool MainFormReady
		{
			get => GlobalManager.MainFormReady;
			set => GlobalManager.MainFormReady = value;
		}

		public IBaseMenuManager MainMenuEditMenuManager => GlobalManager.MainMenuManager.EditMenuManager;

		public bool MessageShown { get; set; }

		public nint ModalSession => DialogHelper.ModalSession;

		public Theme Theme => GlobalManager.CurrentTheme;

		public ViewMode ViewMode
		{
			get => GlobalManager.CurrentViewMode;
			set => GlobalManager.CurrentViewMode = value;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Nesting depth of BeginUpdate calls. Being static, it is shared by every UIService
		/// instance and is not reset anywhere in this class.
		/// </summary>
		private static int beginUpdateCount;

		/// <summary>
		/// Builds a five-column table (Group, Id, Name, Username, Domain) listing only the
		/// Credential entries; other connection types are skipped.
		/// </summary>
		public static DataTable GetDataTableCredentialsFromList(IEnumerable<Connection> connections, string group)
		{
			DataTable dataTable = new DataTable();
			dataTable.Columns.Add(new DataColumn("Group"));
			dataTable.Columns.Add(new DataColumn("Id"));
			dataTable.Columns.Add(new DataColumn("Name"));
			dataTable.Columns.Add(new DataColumn("Username"));
			dataTable.Columns.Add(new DataColumn("Domain"));

			foreach (var connection in connections)
			{
				if (connection.ConnectionType != ConnectionType.Credential) continue;
				// A null or empty group keeps every credential entry; otherwise the entry's group
				// must start with the given text, a plain string-prefix test.
				if (!string.IsNullOrEmpty(@group))
				{
					if (!StringUtils.NullToEmpty(connection.Group).StartsWith(@group)) continue;
				}

				// Strips the filter prefix and re-roots the remainder under one backslash.
				// Example: filter "Servers" and entry group "Servers\Linux" give "\Linux"; with no
				// filter, group "Ops" gives "\Ops" and a null group gives "\".
				var displayGroup = StringUtils.NullToEmpty(connection.Group).Substring((group ?? "").Length);
				displayGroup = "\\" + displayGroup.TrimStart('\\');
				dataTable.Rows.Add(displayGroup, connection.ID, connection.NameFormatted, connection.Credentials.UserName, connection.Credentials.Domain);
			}

			return dataTable;
		}

		public void ActivateApp(string application)
		{
			// Looks up running apps by bundle identifier and activates only the first match; a
			// null or empty result does nothing.
			NSRunningApplication[] apps = NSRunningApplication.GetRunningApplications(application);
			if (!ArrayUtils.IsNullOrEmpty(apps))
			{
				apps[0].Activate(NSApplicationActivationOptions.ActivateAllWindows);
			}
		}

		public void ApplyFilter()
		{
			if (HasMainForm)
			{
				FrmMain.ApplyFilter();
			}
		}

		public void BeginUpdate()
		{
			// Only counts; nothing refreshes until the matching EndUpdate brings the count back to
			// zero.
			beginUpdateCount++;
		}

		public void CheckForUpdate()
		{
			// Calls through FrmMain with no HasMainForm guard, unlike ApplyFilter and
			// RefreshAllConnectionView.
			FrmMain.CheckForUpdate();
		}

		public bool ConfigureAzureMFA(TwoFactorInfo userTwoFactorInfo, bool canConfigureLater)
		{
			var controller = new AzureMFAConfigurationViewController(canConfigureLater);

			if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
			{
				// The account name is captured before Reset and written back after it, so it
				// survives the reset.
				var accountName = userTwoFactorInfo.AccountName;
				userTwoFactorInfo.Reset();
				userTwoFactorInfo.AccountName = accountName;

				// The checkbox state is read from the controller after the sheet closes. Choosing
				// "later" stores no phone data and only marks the info pre-configured; otherwise
				// the phone, extension, country code and mode are stored and the info is marked
				// configured.
				if (controller.CanConfigureLater)
				{
					userTwoFactorInfo.IsPreConfigured = true;
					userTwoFactorInfo.IsConfigured = false;
				}
				else
				{
					userTwoFactorInfo.Phone = controller.Phone;
					userTwoFactorInfo.PhoneExt = controller.Extension;
					userTwoFactorInfo.CountryCode = controller.CountryCode;
					userTwoFactorInfo.MfaMode = controller.AzureMFAMode;
					userTwoFactorInfo.IsConfigured = true;
					userTwoFactorInfo.IsPreConfigured = false;
				}

				userTwoFactorInfo.AuthenticationType = TwoFactorAuthenticationType.AzureMFA;
				return true;
			}

			return false;
		}

		public bool ConfigureAzureMFAPreconfigured(TwoFactorInfo info)
		{
			// Runs with configure-later disabled and does not reset the info, so only the
			// phone-related fields are overwritten.
			var controller = new AzureMFAConfigurationViewController(false);

			if (DialogHelper.RunSheetForController(controller) != DialogResult.OK) return false;
			info.Phone = controller.Phone;
			info.PhoneExt = controller.Extension;
			info.CountryCode = controller.CountryCode;
			info.MfaMode = controller.AzureMFAMode;
			return true;
		}

		public bool ConfigureDuo(TwoFactorInfo info, bool canConfigureLater, BaseConnectionDataSource dataSource, TwoFactorUsageMode twoFactorUsageMode, ISecurityManager manager, string userName)
		{
			var controller = new DuoConfigurationViewController(canConfigureLater, dataSource, twoFactorUsageMode, manager);

			// In Wak usage mode the account comes from the userName argument; in every other mode
			// it comes from the data source's Duo user name. Either way it seeds the controller,
			// and after OK the value read back from the controller is what gets stored.
			if (twoFactorUsageMode == TwoFactorUsageMode.Wak)
			{
				info.AccountName = userName;
			}
			else
			{
				info.AccountName = dataSource.DuoUsername;
			}
			controller.AccountName = info.AccountName;

			if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
			{
				info.Reset();
				info.AccountName = controller.AccountName;

				if (controller.CanConfigureLater)
				{
					info.IsPreConfigured = true;
					info.IsConfigured = false;
				}
				else
				{
					// Only the configured path stores a key; the pre-configured path leaves the
					// key as Reset left it.
					info.Key = controller.Key;
					info.IsConfigured = true;
					info.IsPreConfigured = false;
				}

				info.AuthenticationType = TwoFactorAuthenticationType.Duo;
				return true;
			}

			return false;
		}

		public bool ConfigureDuoPreconfigured(TwoFactorInfo userTwoFactorInfo, BaseConnectionDataSource dataSource, TwoFactorUsageMode twoFactorUsageMode, ISecurityManager manager)
		{
			var controller = new DuoConfigurationViewController(false, dataSource, twoFactorUsageMode, manager);
			// Reuses the account name already on the info and, on OK, overwrites only the key.
			controller.AccountName = userTwoFactorInfo.AccountName;

			if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
			{
				return false;
			}

			userTwoFactorInfo.Key = controller.Key;

			return true;
		}

		public bool ConfigureGoogleAuthenticator(TwoFactorInfo info, bool canConfigureLater)
		{
			var controller = new GoogleAuthenticatorConfigurationViewController(canConfigureLater);
			controller.AccountName = info.AccountName;

			if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
			{
				info.Reset();
				info.AccountName = controller.AccountName;

				if (controller.CanConfigureLater)
				{
					info.IsPreConfigured = true;
					info.IsConfigured = false;
				}
				else
				{
					// Stores RawKey from the controller as the secret for the authenticator.
					info.Key = controller.RawKey;
					info.IsConfigured = true;
					info.IsPreConfigured = false;
				}
				info.AuthenticationType = TwoFactorAuthenticationType.GoogleAuthenticator;
				return true;
			}

			return false;
		}

		public bool ConfigureGoogleAuthenticatorPreconfigured(TwoFactorInfo userTwoFactorInfo, string accountName = null)
		{
			var controller = new GoogleAuthenticatorConfigurationViewController(false);

			// A null accountName leaves the controller's own default in place; after OK the
			// controller's account name replaces the one on the info.
			if (accountName != null)
			{
				controller.AccountName = accountName;
			}

			if (DialogHelper.RunSheetForController(controller) != DialogResult.OK) return false;

			userTwoFactorInfo.AccountName = controller.AccountName;
			userTwoFactorInfo.Key = controller.RawKey;
			userTwoFactorInfo.AuthenticationType = TwoFactorAuthenticationType.GoogleAuthenticator;
			userTwoFactorInfo.IsConfigured = true;
			return true;
		}

		public bool ConfigureYubikey(TwoFactorInfo info, bool canConfigureLater)
		{
			var controller = new YubikeyConfigurationViewController(canConfigureLater);
			// Seeds the dialog with the current key. Unlike the other full variants, no account
			// name is restored after Reset.
			controller.Yubikey = info.Key;

			if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
			{
				info.Reset();

				if (controller.CanConfigureLater)
				{
					info.IsPreConfigured = true;
					info.IsConfigured = false;
				}
				else
				{
					info.Key = controller.Yubikey;
					info.IsConfigured = true;
					info.IsPreConfigured = false;
				}

				info.AuthenticationType = TwoFactorAuthenticationType.Yubikey;
				return true;
			}

			return false;
		}

		public bool ConfigureYubikeyPreconfigured(TwoFactorInfo userTwoFactorInfo)
		{
			var controller = new YubikeyConfigurationViewController(false);
			if (DialogHelper.RunSheetForController(controller) != DialogResult.OK) return false;
			userTwoFactorInfo.Key = controller.Yubikey;
			userTwoFactorInfo.IsConfigured = true;
			userTwoFactorInfo.AuthenticationType = TwoFactorAuthenticationType.Yubikey;
			return true;
		}

		public void DisableSetControlStates()
		{
			GlobalManager.DisableSetControlStates();
		}

		public void DoPromptRefreshAllVaults()
		{
			ActionManager.DoPromptRefreshAllVaults();
		}

		public void EditContactCredentials(CredentialInfo credentialInfo, bool isViewMode)
		{
			var result = DialogHelper.RunSheetForController(new ContactCredentialsViewController(credentialInfo, isViewMode));
		}

		public void EnableSetControlStates(bool shouldSetControlStates = true)
		{
			GlobalManager.EnableSetControlStates(shouldSetControlStates);
		}

		public void EndUpdate(bool checkOnline = false)
		{
			// Only the outermost EndUpdate refreshes; an extra one never takes the count below zero.
			if (beginUpdateCount > 0)
			{
				beginUpdateCount--;
			}

			if (beginUpdateCount == 0)
			{
				RefreshView(checkOnline);
			}
		}

		public void ExecuteEntry(Connection currentConnection, OpenConnectionMode openConnectionMode, OpenConnectionParameter parameter = null)
		{
			ActionManager.ExecuteEntry(currentConnection, openConnectionMode, parameter);
		}

		public void ExecuteMacroScript(Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode)
		{
			ActionManager.ExecuteMacroScript(currentConnection, sessionTool, mode);
		}

		public void ExitApplication()
		{
			ActionManager.ExitApplication(true);
		}

		public void ExportToUserFiles(Connection[] connections, string fileName, SecureString masterKey)
		{
			//Do nothing OSX only reads the old RemoteDesktopManager files
		}

		public ITreeListNode FindTreeNodeGroup(ITreeListNode treeNode, string groupName)
		{
			// Walks the tree one group level at a time from the given node; a null start returns
			// null at once.
			if (treeNode == null) return null;

			if (string.IsNullOrEmpty(groupName))
			{
				// An empty group name is looked up as "Group".
				groupName = @"Group";
			}

			// Trailing separators are trimmed before splitting so that no empty last segment is
			// produced.
			groupName = groupName.TrimEnd(BaseModel.GroupSeparator);

			var splittedGroupName = groupName.Split(BaseModel.GroupSeparator);

			var groupNameAccumulator = string.Empty;

			foreach (var currentGroupName in splittedGroupName)
			{
				// Builds each level's full path joined with a backslash. Example: "A\B\C" looks up
				// "A", then "A\B", then "A\B\C", each search starting from the node the previous
				// level returned.
				if (!string.IsNullOrEmpty(groupNameAccumulator))
				{
					groupNameAccumulator += @"\" + currentGroupName;
				}
				else
				{
					groupNameAccumulator = currentGroupName;
				}

				treeNode = FindTreeNodeFromGroupName(treeNode, groupNameAccumulator, currentGroupName);

			}

			return treeNode;
		}

		public int GeneratePort(int[] excludedPorts = null, IWindow window = null)
		{
			var controller = new PortGeneratorViewController();

			// An optional owner window becomes the sheet's parent; without one, DialogHelper picks
			// the parent.
			var parentWindow = window is null ? null : window.ToNSWindow();

			controller.ExcludedPorts = excludedPorts;
			// -1 means the user cancelled; otherwise the port chosen in the dialog is returned.
			if (DialogHelper.RunSheetForController(controller, parentWindow) != DialogResult.OK) return -1;
			return controller.GeneratedPort;
		}

		public string GetAccessDeniedMessage(CanSaveResult result, bool includeMissingGroups = true)
		{
			// A null result gets the generic denial text, and a successful result gets null (no
			// message).
			if (result == null)
			{
				return MsgResources.ShowAccessDenied;
			}

			if (result.Result)
			{
				return null;
			}

			string message;
			switch (result.Error)
			{
				case CanSaveResult.ValidationError.EntryDepartment:
					message = MsgResources.AddingEntryToADifferentDepartmentIsNotAllowed;
					break;

				case CanSaveResult.ValidationError.EntryCollectionInRoot:
					message = MsgResources.ShowAccessDeniedInRoot;
					break;

				case CanSaveResult.ValidationError.EntryCollectionInEmptyGroup:
					message = MsgResources.AddingEntryIsNotAllowedInThisGroup;
					break;

				default:
					// Errors with no specific message of their own fall back to a message keyed on
					// the save mode; any mode other than Add or Delete is treated as an edit.
					message = result.Mode switch
					{
						SaveMode.Add => MsgResources.ShowAccessDeniedAdd,
						SaveMode.Delete => MsgResources.ShowAccessDeniedDelete,
						_ => MsgResources.ShowAccessDeniedEdit
					};

					// When no specific validation error is set, a hint pointing at user security
					// is appended. Example: Delete with Error None and denied group "Ops" gives
					// the delete text, a blank line, the hint and a line break, then one more line
					// break and the "Ops" line.
					if (result.Error == CanSaveResult.ValidationError.None)
					{
						message += "\r\n\r\n" + MsgResources.YouDontHaveTheRightInUserSecurity + "\r\n";
					}

					break;
			}

			// The denied group is appended on its own line.
			if (includeMissingGroups && !string.IsNullOrEmpty(result.DeniedGroupName))
			{
				message += "\r\n" + string.Format(MsgResources.UnableToSaveInGroup, result.DeniedGroupName);
			}

			return message;
		}

		public string GetBatchActionCustomAppleScript()
		{
			var controller = new BatchActionCustomAppleScriptViewController();

			// A cancelled sheet gives null, not an empty script.
			if (DialogHelper.RunSheetForController(controller) != DialogResult.OK) return null;
			return controller.Script;
		}

		public ColorWrapper GetColorFromRGBA(float red, float blue, float green, float alpha)
		{
			return new NSColorWrapper(red, blue, green, alpha);
		}

		public string GetSecretServerCommentary()
		{
			// The using block disposes the controller only after Comment has been read on the OK
			// path.
			using (var controller = new PromptCommentViewController(UIResources.gbPromptCommentSecretServer, ImageResources.DashboardSecretServerLarge.ToNSImage()))
			{
				if (DialogHelper.RunSheetForController(controller) != DialogResult.OK) return null;
				return controller.Comment;
			}
		}

		public void HideWaitProgress()
		{
			MessageBox.HideWaitProgress();
		}

		public void Initialize()
		{
			// The macOS start (AppDelegate, GlobalManager) sets up the main form; nothing is left to do here.
		}

		public void Invoke(Action action)
		{
			ThreadManager.Invoke(action, false, false);
		}

		public void LoadAllConnectionView(bool saveStates)
		{
			FrmMain.LoadAllConnectionView(saveStates);
		}

		public void LockUI()
		{
			FrmMain.Lock();
		}

		/// <returns>true if user click yes</returns>
		public bool PromptBeforeConnectionMessage(ConnectionEvents connectionEvent)
		{
			// The sheet counts as agreement only when it ends with OK; any other result returns
			// false.
			return DialogHelper.RunSheetForController(new BeforeConnectionPromptMessageViewController(connectionEvent)) == DialogResult.OK;
		}

		public IPromptCyberArkAIMResult PromptCyberArkAIMReason()
		{
			var viewController = new CyberArkAimReasonViewController();
			// Never returns null: OK carries the entered reason, and any other result returns a
			// result flagged Canceled.
			if (DialogHelper.RunSheetForController(viewController) == DialogResult.OK)
			{
				return new PromptCyberArkAIMResult
				{
					Result = viewController.Reason
				};
			}
			return new PromptCyberArkAIMResult
			{
				Canceled = true
			};
		}

		public bool PromptForCertificate(System.Security.Cryptography.X509Certificates.X509Certificate certificate, string host)
		{
			var valid = false;
			// Builds an SSL server policy for the host and evaluates the certificate against the
			// system trust settings.
			var policy = global::Security.SecPolicy.CreateSslPolicy(true, host);
			var secTrust = new global::Security.SecTrust(certificate, policy);

			var result = secTrust.Evaluate();

			// trust the certificate if it's valid
			if ((result == global::Security.SecTrustResult.Proceed) || (result == global::Security.SecTrustResult.Unspecified))
			{
				valid = true;
			}
			else
			{
				// something failed in the validation
				// so we must ask the user about the certificate
				valid = false;
				ThreadManager.Invoke(() =>
				{
				}, false, false);
			}

			return valid;
		}

		public IPamCheckOutApprovalResult PromptPamCheckoutApproval(PamCheckout pamCheckout, bool isCheckIn, PamSubDataSource pamDatasource)
		{
			var checkoutApprovalViewController = new PromptPAMCheckoutApprovalViewController(pamCheckout, isCheckIn);
			// A non-OK close becomes an explicit Cancel result; only OK carries the approver
			// message and duration.
			if (DialogHelper.RunSheetForController(checkoutApprovalViewController) != DialogResult.OK)
			{
				return new PamCheckOutApprovalResult { Result = DialogResult.Cancel };
			}

			return new PamCheckOutApprovalResult
			{
				Result = DialogResult.OK,
				ApproverMessage = checkoutApprovalViewController.ApproverMessage,
				Duration = checkoutApprovalViewController.Duration
			};
		}

		public AccessRequestEntity PromptTemporaryAccessRequestDialog(Guid connectionID, AccessRequestAction action)
		{
			var controller = new TemporaryAccessRequestViewController(connectionID, action);
			try
			{
				// The return value, controller.Request, is read before the finally block runs, so
				// Release happens after the request has been taken on every path.
				if (DialogHelper.RunSheetForController(controller) != DialogResult.OK) return null;
				return controller.Request;
			}
			finally
			{
				controller.Release();
			}
		}

		public AccessRequestEntity PromptTemporaryAccessResponseDialog(AccessRequestEntity request, AccessRequestStatus action, ConnectionEngine engine)
		{
			// Uses the same try/finally pattern as the request dialog, so the controller is
			// released after the sheet, whatever the outcome.
			var controller = new TemporaryAccessResponseViewController(request, AccessRequestStatus.DecisionMade);
			try
			{
				if (DialogHelper.RunSheetForController(controller) != DialogResult.OK) return null;
				return controller.Request;
			}
			finally
			{
				controller.Release();
			}
		}

		public void RefreshAllConnectionView(bool saveState, bool checkOnline)
		{
			// Skipped silently when no main form exists, so callers may run it before the form is
			// created.
			if (HasMainForm)
			{
				FrmMain.RefreshAllConnectionView(saveState, checkOnline, true);
			}
		}

		public void RefreshDataSources()
		{
			FrmMain.RefreshDataSources();
		}

		public void RefreshNavigationToolbar()
		{
			// Acts only when the navigation view disagrees with whether private vaults are
			// supported. A change in either direction triggers the same tab-location update and
			// toolbar visibility refresh, and when the two already agree the call does nothing.
			if (PrivateConnectionService.IsSupported())
			{
				if (DecoratorManager.NavBarControlDecorator.NavigationViewController.ContainsPrivateVault() == false)
				{
					// We need to update the tab location only when we changed the number of datasource.
					// At this moment we change from two to three.
					UpdateNavigationTabLocation();
					SetToolbarItemsVisibility();
				}
			}
			else
			{
				if (DecoratorManager.NavBarControlDecorator.NavigationViewController.ContainsPrivateVault() == true)
				{
					// We need to update the tab location only when we changed the number of datasource.
					// At this moment we change from three to two.
					UpdateNavigationTabLocation();
					SetToolbarItemsVisibility();
				}
			}
		}

		#endregion
	}
}
