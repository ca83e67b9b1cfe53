/*
 * Exposes user-interface operations to the rest of the application by passing each call on to a
 * static manager (mostly UIManager and ActionManager) or by opening a Gtk modal window.
 * Window-backed methods follow one pattern: they create the window in a using declaration, call
 * Run, read the window's properties, and translate the Gtk.ResponseType into a return value, often
 * a System.Windows.Forms.DialogResult. Most properties read and write UIManager state directly, so
 * a change made through this service is seen by UIManager and the other way round. Several methods
 * take a ConnectionEngine parameter but never use it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Core;
using Daldevel.Cloud.ApiWrapper.Models;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.PasswordGenerator;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Accounts.PasswordGenerator;
using Daldevel.RemoteDesktopManager.Plugins;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.SettingsData;
using GLib;
using Newtonsoft.Json;
using Client.Managers;
using Client.Windows;
using Client.Windows.ContactCredentials;
using Client.Windows.Export;
using Client.Windows.Import;
using Client.Windows.Log;
using Client.Windows.PAM;
using Client.Windows.SecretProvider;
using Client.Windows.SecretServer;
using Client.Windows.Select;
using Client.Windows.Server;
using Client.Windows.PasswordGenerator;
using Client.Windows.RepositoryAccess;
using Client.Windows.TemporaryAccess;
using Client.Windows.WakeOnLan;
using Client.Windows.Windows;
using Daldevel.RemoteDesktopManager.HttpServer;
using Daldevel.RemoteDesktopManager.SettingsData.AzureMFA;
using Daldevel.RemoteDesktopManager.SettingsData.Duo;
using Daldevel.RemoteDesktopManager.Utils;

namespace Daldevel.RemoteDesktopManager.Services
{
	public partial class UIService: IUIService, IService
	{
		/// <summary>
		/// Each read goes straight to the manager with no caching, so the value reflects the
		/// manager's state at the moment of the call.
		/// </summary>
		public bool AllPhasesInitialized => UIManager.AllPhasesInitialized;
		public bool ControlPressed => KeyboardManager.ControlPressed;

		/// <summary>
		/// Reads through UIManager.FrmMain with no null check, so this needs the main form to
		/// exist; HasMainForm tells whether it does.
		/// </summary>
		public Connection[] CurrentConnections => UIManager.FrmMain.CurrentConnections;

		/// <summary>
		/// The null-conditional covers only TreeSource, so the result is null when the main form
		/// has no tree source, but the main form itself must exist.
		/// </summary>
		public Client.ITreeList CurrentTreeView => UIManager.FrmMain.TreeSource?.TreeView;
		
		public IMainForm FrmMain => UIManager.FrmMain;

        public bool HasMainForm => UIManager.FrmMain != null;
		public bool Initialized { get => false; }
        public bool IsWaitProgressVisible => true;
		public bool IsShowGroupDetails => UIManager.IsShowGroupDetails;

		/// <summary>
		/// The getter and setter both go through UIManager, so this flag is shared with any code
		/// that uses UIManager directly.
		/// </summary>
		public bool IsPromptingForCertificateAction
        {
            get => UIManager.IsPromptingForCertificateAction;
            set => UIManager.IsPromptingForCertificateAction = value;
        }

        public bool WillPromptForCertificate
		{
			get => UIManager.WillPromptForCertificate;
			set => UIManager.WillPromptForCertificate = value;
        }
        /// <summary>
        /// Unlike the surrounding properties, these three are auto-properties stored on this
        /// service instance and do not touch UIManager.
        /// </summary>
        public bool MainFormCreated { get; set; }

        public bool MainFormReady { get; set; }

        public bool MessageShown { get; set; }
        public bool DisablePromptGoOffline { get => UIManager.DisablePromptGoOffline; set => UIManager.DisablePromptGoOffline = value; }

		/// <summary>
		/// The wait progress is hidden before the modal Run so the indicator does not stay up
		/// behind the hub selection window.
		/// </summary>
		public string SelectHubHost(ConnectionEngine engine, UserService[] userServices)
		{
			using var window = new SelectHubDataSourceWindow(userServices);
			UIManager.HideWaitProgress();
			
			// Any response other than Ok, including closing the window, returns an empty string
			// rather than null.
			if (window.Run() != (int)Gtk.ResponseType.Ok)
			{
				return string.Empty;
			}
			
			string url = window.SelectedHub.Url;
			return url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ? url : "https://" + url;
		}

		/// <summary>
		/// Returns true only when the window ends with Ok; every other response gives false.
		/// </summary>
		public bool ShowForbiddenPasswords(ConnectionEngine engine)
		{
			using var window = new PasswordGeneratorForbiddenWindow();
			
			return window.Run() == (int)Gtk.ResponseType.Ok;
		}

        public bool IsMinimized { get => UIManager.IsMinimized; }
        public bool StartMinimized { get => UIManager.StartMinimized; set => UIManager.StartMinimized = value; }
        public Theme Theme { get => UIManager.Theme; }
        public ViewMode ViewMode { get => UIManager.ViewMode; set => UIManager.ViewMode = value; }

        /// <summary>
        /// When the caller passes null templates, the list falls back to the engine's templates
        /// that are marked for host entry and pass the session-type check.
        /// </summary>
        public (System.Windows.Forms.DialogResult, Connection[]) ShowSelectHostTemplate(ConnectionEngine engine, Connection[] templates, bool addBlankTemplateButton = false, bool multiSelect = false)
		{
			templates ??= TemplateManager.Templates(engine).Where(t => t.Template.UseInHostEntry && ConnectionDefinitionManager.IsSessionType(t, false)).ToArray();
            using var window = new SelectTemplateWindow(engine, templates) {MultiSelect = multiSelect, AllowBlankTemplate = addBlankTemplateButton};
			
			// Ok returns the templates chosen in the window, and Cancel returns null; any other
			// response code maps to DialogResult.Yes with null templates.
			return (Gtk.ResponseType)window.Run() switch
			{
				Gtk.ResponseType.Ok => (System.Windows.Forms.DialogResult.OK, window.CurrentTemplates),
				Gtk.ResponseType.Cancel => (System.Windows.Forms.DialogResult.Cancel, null),
				_ => (System.Windows.Forms.DialogResult.Yes, null)
			};
		}

        public System.Windows.Forms.DialogResult AddEntryAsChild(ConnectionEngine engine, Connection connection)
        {
	        // The engine argument is not passed on; UIManager works from the connection alone.
	        return UIManager.ShowAddEntryAsChild(connection);
        }

        public void BeginUpdate()
        {
	        UIManager.BeginUpdate();
        }

        public void CheckForUpdate()
        {
	        ActionManager.CheckForUpdate();
        }
        public void CheckRegistration(ConnectionEngine engine)
        {
            MainFormManager.CheckRegistration(engine);
        }

        /// <summary>
        /// Same pattern as the other two-factor methods below: the engine is dropped and UIManager
        /// does the configuration and returns its result.
        /// </summary>
        public bool ConfigureDuo(ConnectionEngine engine, TwoFactorInfo info, bool canConfigureLater, TwoFactorUsageMode twoFactorUsageMode)
        {
	        return UIManager.ConfigureDuo(info, canConfigureLater, twoFactorUsageMode);
        }

        /// <summary>
        /// This overload returns a DialogResult rather than a bool and passes on the enrollOnlyMode
        /// flag.
        /// </summary>
        public System.Windows.Forms.DialogResult ConfigureDuo(ConnectionEngine engine, TwoFactorInfo twoFactorInfo, TwoFactorUsageMode twoFactorUsageMode, bool enrollOnlyMode)
        {
	        return UIManager.ConfigureDuo(twoFactorInfo, twoFactorUsageMode, enrollOnlyMode);
        }

        public bool ConfigureGoogleAuthenticator(ConnectionEngine engine, TwoFactorInfo info, bool canConfigureLater)
        {
	        return UIManager.ConfigureGoogleAuthenticator(info, canConfigureLater);
        }

        public bool ConfigureGoogleAuthenticatorPreconfigured(ConnectionEngine engine, TwoFactorInfo userTwoFactorInfo, String accountName = null)
        {
	        return UIManager.ConfigureGoogleAuthenticatorPreconfigured(userTwoFactorInfo, accountName);
        }

        public bool ConfigureYubikey(ConnectionEngine engine, TwoFactorInfo info, bool canConfigureLater)
        {
	        return UIManager.ConfigureYubikey(info, canConfigureLater);
        }

        public bool ConfigureYubikeyPreconfigured(ConnectionEngine engine, TwoFactorInfo userTwoFactorInfo)
        {
	        return UIManager.ConfigureYubikeyPreconfigured(userTwoFactorInfo);
        }

        public void DisableSetControlStates()
        {
	        UIManager.DisableSetControlStates();
        }

        public void DoPromptRefreshAllVaults(ConnectionEngine engine)
        {
	        ActionManager.DoPromptRefreshAllVaults(engine);
        }
        
        /// <summary>
        /// Run's return value is ignored; the window is expected to do its own saving, and this
        /// method reports nothing back.
        /// </summary>
        public void EditContactCredentials(ConnectionEngine engine, Connection connection, CredentialInfo credentialInfo, bool isViewMode)
        {
            using var window = new ContactCredentialsWindow(engine, connection, credentialInfo, isViewMode);
            window.Run();
        }
        
        public void EnableSetControlStates(bool shouldSetControlStates = true)
        {
	        UIManager.EnableSetControlStates();
        }

        public void EndUpdate(bool checkOnline = false)
        {
	        UIManager.EndUpdate(checkOnline);
        }

        public void ExecuteEntry(ConnectionEngine engine, Connection currentConnection, OpenConnectionMode openConnectionMode, OpenConnectionParameter parameter = null)
        {
	        ActionManager.ExecuteEntry(engine, currentConnection, openConnectionMode, parameter);
	        
        }

        public void ExecuteMacroScript(ConnectionEngine engine, Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode)
        {
	        ActionManager.ExecuteMacroScriptTool(engine, currentConnection, sessionTool, mode);
        }

        public void ExitApplication()
        {
	        ActionManager.QuitApplication();
        }
 
        public int GeneratePort(ConnectionEngine engine, int[] excludedPorts = null, IWindow window = null)
        {
	        return UIManager.GeneratePort(engine, excludedPorts);
        }

        public string GetAccessDeniedMessage(CanSaveResult result, bool includeMissingGroups = true)
		{
			return UIManager.GetAccessDeniedMessage(result, includeMissingGroups);
		}
		
		public string GetDropboxAccessToken(ConnectionEngine engine, string appKey)
		{
			return UIManager.ShowDropboxAuthenticator(appKey);
		}

        /// <summary>
        /// Hides the wait progress the same way as the parameterless HideWaitProgress.
        /// </summary>
        public void HideBackgroundWaitProgress()
        {
            HideWaitProgress();
        }

        public void HideWaitProgress()
        {
	        UIManager.HideWaitProgress();
        }

        public void HideWaitProgress(WaitProgressMode progressMode)
        {
	        UIManager.HideWaitProgress(progressMode);
        }

        /// <summary>
        /// Runs the action through ThreadManager with both of its flags set to false.
        /// </summary>
        public void Invoke(System.Action action)
        {
	        ThreadManager.Invoke(action, false, false);

        }

        /// <summary>
        /// The file path is captured by the callback, and newFile is read right after ShowOpenPanel
        /// returns, so a file is picked up only if the callback has run by then.
        /// </summary>
        public SortableBindingList<BaseConnectionDataSource> LoadRDDDatasources()
        {
	        string newFile = string.Empty;
	        Kernel.UIService.ShowOpenPanel(FilterConsts.RDD_FILTER, false, new Action<string[]>(files =>
	        {
		        // When several files come back, only the first is used; a null or empty array
		        // leaves newFile empty.
		        if (files != null && files.Any())
		        {
			        newFile = files[0];
		        }
	        }), false, true);

	        // Returns null when no file was chosen, so callers must handle null as well as an
	        // empty list.
	        if (string.IsNullOrEmpty(newFile)) return null;
	        // The cast assumes the loaded object is a DataSourceExporter; a file holding another
	        // type would fail the cast here.
	        var exporter = (DataSourceExporter)SerializationManager.LoadObjectFromFile(newFile, typeof(DataSourceExporter));
	        return exporter.DataSourceList;
        }

        public void LoadRootDashboardOverView()
        {
	        UIManager.LoadRootDashboardOverView();
        }

        public void LockUI()
        {
	        // Needs the main form to exist, because FrmMain is used without a null check.
	        UIManager.FrmMain.Lock();
        }
        
        /// <summary>
        /// The caller's details are extended with a stack trace, logged silently, and shown in a
        /// warning. The same text is sent to support only if the user picks OK. The method returns
        /// true whichever button is pressed.
        /// </summary>
        public bool PromptForVM2276(ConnectionEngine engine, string details)
		{
			StringBuilder sb = new StringBuilder(details);
			// The stack trace is appended to the same builder, so the logged text and the support
			// message both start with the caller's details.
			LogManager.ExtendedStackTrace(sb);
			string stackTrace = sb.ToString();
			LogManager.LogSilentError(stackTrace);
			
			const string message = "A potentially unsafe scenario was detected that may compromise data integrity. The operation was aborted to prevent corruption.\n\nPlease submit an error report with relevant context so we can analyze the issue.";
			if (UIManager.ShowOkCancelWarningMessage($"Action canceled to prevent potential data corruption (VM-2276)\n\n{message}") == System.Windows.Forms.DialogResult.OK)
			{
				CloudManager.SendSupportMessage(engine, "Action canceled to prevent potential data corruption (VM-2276)", stackTrace);
			}

			return true;
		}

		public bool PromptBeforeConnectionMessage(ConnectionEngine engine, ConnectionEvents connectionEvents)
        {
            return UIManager.ShowBeforeConnectionPromptMessage(connectionEvents);
        }

        public IBeforeConnectionPromptResult PromptBeforeConnectionMessageWithVariable(ConnectionEngine engine, ConnectionEvents connectionEvents, EventMessagePromptMode prompt)
        {
            return UIManager.PromptBeforeConnectionMessageWithVariable(connectionEvents, prompt);
        }

        public IPromptCyberArkAIMResult PromptCyberArkAIMReason(ConnectionEngine engine)
        {
            using var frm = new CyberArkAimReasonWindow();
            if (frm.Run() != (int)Gtk.ResponseType.Ok)
            {
                return new PromptCyberArkAIMResult { Canceled = true };
            }

            return new PromptCyberArkAIMResult { Result = frm.Reason };
        }

        /// <summary>
        /// Both branches return the window's Fields; only Result differs, so callers must check
        /// Result before trusting the fields.
        /// </summary>
        public IPromptInMemoryFieldsResult PromptInMemoryFields(ConnectionEngine engine, BaseInMemoryCredentials inMemoryCredentials)
        {
            using var frm = new InMemoryCredentialWindow(inMemoryCredentials);
            if (frm.Run() != (int)Gtk.ResponseType.Ok)
            {
                return new PromptInMemoryFieldsResult { Result = System.Windows.Forms.DialogResult.Cancel, Fields = frm.Fields };
            }

            return new PromptInMemoryFieldsResult { Result = System.Windows.Forms.DialogResult.OK, Fields = frm.Fields };
        }

        public Connection[] PromptImportWithNetworkScan(ConnectionEngine engine)
        {
	        using var win = new ImportNetworkScanWindow();
            // Cancel gives an empty array rather than null, so callers can enumerate the result
            // without a null check.
            return win.Run() == (int)Gtk.ResponseType.Ok ? win.SelectedConnections.ToArray() : Array.Empty<Connection>();
        }

        public BaseConnectionDataSource PromptOtherDatasourceOnboarding()
        {
	        // The new data source dialog is limited to data sources whose category is File.
	        return ActionManager.NewDataSource(d => d.DataSourceCategory == DataSourceCategory.File);
        }

        /// <summary>
        /// On any response other than Ok, only Result is set to Cancel; every other field of the
        /// result is left at its default.
        /// </summary>
        public IPamCheckOutResult PromptPamCheckoutSetting(ConnectionEngine engine, PamEntryNextAction entryNextAction, Guid? userID, PamSubDataSource pamSubDataSource, bool isForGrantCheckout = false)
		{
			IPamCheckOutResult result;
			using var checkout = new PromptPAMCheckOutSettingsWindow(engine, entryNextAction, userID, pamSubDataSource, isForGrantCheckout);
			var responseType = (Gtk.ResponseType)checkout.Run();
			
			if (responseType != Gtk.ResponseType.Ok)
			{
				result = new PamCheckOutResult { Result = System.Windows.Forms.DialogResult.Cancel };
			}
			else
			{
				// JIT elevation settings are built only when the window returned groups for the
				// matching account type. For example, an ActiveDirectoryAccount with AdGroups set
				// gives AD settings, an AzureAccount with null AzureGroups gives null, and any
				// other credential type gives null.
				PamCredentialSettingsDto jitSettings = entryNextAction.CredentialType switch
				{
					PamConnectionType.ActiveDirectoryAccount when checkout.AdGroups != null => new PamAdCheckoutJitElevationSettings
					{
						GroupsRequested = checkout.AdGroups
					},
					PamConnectionType.AzureAccount when checkout.AzureGroups != null => new PamAzureCheckoutJitElevationSettings
					{
						GroupsRequested = checkout.AzureGroups
					},
					_ => null,
				};
				
				// All checkout details are copied from the window after Run and before the using
				// declaration disposes it at the end of the method.
				result = new PamCheckOutResult
				{
					Result = System.Windows.Forms.DialogResult.OK,
					PamUserAccountApprover = checkout.PamUserAccountApprover,
					Reason = checkout.Reason,
					TicketNumber = checkout.TicketNumber,
					Duration = checkout.Duration,
					DurationMode = checkout.DurationMode,
					EndTimeDuration = checkout.EndTimeDuration,
					StartTimeDuration = checkout.StartTimeDuration,
					JitSettings = jitSettings
				};
			}

			return result;
		}

        /// <summary>
        /// Three outcomes: Cancel returns only a Cancel result, Ok maps to Yes, and any other
        /// response maps to No. In the Yes and No cases the approver message, timing and JIT
        /// settings are copied from the window.
        /// </summary>
        public IPamCheckOutApprovalResult PromptPamCheckoutApproval(PamCheckout pamCheckout, bool isCheckIn, PamSubDataSource pamDatasource)
        {
            using var frm = new PromptPAMCheckOutApprovalWindow(pamCheckout, isCheckIn);
            var reponse = (Gtk.ResponseType)frm.Run();
            if (reponse == Gtk.ResponseType.Cancel)
            {
                return new PamCheckOutApprovalResult { Result = System.Windows.Forms.DialogResult.Cancel };
            }

            return new PamCheckOutApprovalResult
            {
	            Result = reponse == Gtk.ResponseType.Ok ? System.Windows.Forms.DialogResult.Yes : System.Windows.Forms.DialogResult.No,
	            ApproverMessage = frm.ApproverMessage,
	            Duration = frm.Duration,
	            DurationMode = frm.DurationMode,
	            StartTimeDuration = frm.StartTimeDuration,
	            EndTimeDuration = frm.EndTimeDuration,
	            JitSettings = frm.JitElevationSettings
            };
        }

        /// <summary>
        /// Dereferences connection.ID, so connection must not be null. Returns null unless the
        /// window ends with Ok.
        /// </summary>
        public AccessRequestEntity PromptTemporaryAccessRequestDialog(ConnectionEngine engine, Connection connection, AccessRequestAction action)
        {
            using var window = new TemporaryAccessRequestWindow(engine, connection.ID, action);
            return window.Run() == (int)Gtk.ResponseType.Ok ? window.Request : null;
        }

        public string PromptForHostName()
        {
	        return UIManager.PromptForHostName();
        }

        /// <summary>
        /// The returned pair of IDs identifies the notification; RemoveStatusNotification takes a
        /// context ID and a notification ID to remove it.
        /// </summary>
        public (uint, uint) PushStatusNotification(string message)
        {
	        return UIManager.PushStatusNotification(message);
        }

        public void RemoveStatusNotification(uint contextID, uint notificationID)
        {
	        UIManager.RemoveStatusNotification(contextID, notificationID);
        }

        public void ResetAdvancedSearchCombobox()
        {
	        UIManager.ResetAdvancedSearchCombobox();
        }
        
        /// <summary>
        /// Returns null unless the window ends with Ok; on Ok it returns the window's Request
        /// object.
        /// </summary>
        public AccessRequestEntity PromptTemporaryAccessResponseDialog(ConnectionEngine engine, AccessRequestEntity request, AccessRequestStatus action)
        {
            using var window = new TemporaryAccessResponseWindow(engine, request, action);
            return window.Run() == (int)Gtk.ResponseType.Ok ? window.Request : null;
		}
		
        public void ShowBackgroundWaitProgress(int value, int maxValue, string text)
        {
        }
        
        /// <summary>
        /// Returns the access request built in the window on Ok, and null for every other response.
        /// </summary>
        public RepositoryAccessRequestEntity ShowRepositoryAccessRequest(ConnectionEngine engine, RepositoryEntity vault, RepositoryAccessRequestType accessRequestType)
        {
            using var window = new RepositoryAccessRequestWindow(vault, accessRequestType);
            return window.Run() == (int)Gtk.ResponseType.Ok ? window.VaultAccessRequest : null;
        }

        /// <summary>
        /// On Ok, both the updated request and the PAM role to grant are read from the window and
        /// wrapped in one result; any other response returns null rather than a result with a
        /// cancel flag.
        /// </summary>
        public IRepositoryAccessRequestEntityResult ShowRepositoryAccessResponse(ConnectionEngine engine, RepositoryAccessRequestEntity request, AccessRequestStatus status)
        {
	        using var window = new RepositoryAccessResponseWindow(request, status);
	        if (window.Run() == (int)Gtk.ResponseType.Ok)
	        {
		        return new RepositoryAccessRequestEntityResult
		        {
			        Request = window.Request,
			        PamRoleToGrant = window.PamRoleToGrant
		        };
	        }

	        return null;
        }

		/// <summary>
		/// Unlike the repository methods, cancellation is reported through a Canceled flag on a
		/// non-null result, so callers check Canceled instead of checking for null.
		/// </summary>
		public IPromptGrantTemporaryAccessResult PromptGrantTemporaryAccess(ConnectionEngine engine, Connection connection)
		{
            using var window = new GrantTemporaryAccessWindow(engine, connection);
            if (window.Run() != (int)Gtk.ResponseType.Ok)
            {
                return new PromptGrantTemporaryAccessResult { Canceled = true };
            }

            return new PromptGrantTemporaryAccessResult { Request = window.Request };
		}

		/// <summary>
		/// Both refresh methods need the main form to exist, because FrmMain is used without a null
		/// check.
		/// </summary>
		public void RefreshDataSources()
		{
			UIManager.FrmMain.RefreshDataSources();
		}

        public void RefreshPamVaultAccount(IPamAccountViewModel account)
        {
	        UIManager.FrmMain.RefreshPamAccount(account);
        }
	}
}
