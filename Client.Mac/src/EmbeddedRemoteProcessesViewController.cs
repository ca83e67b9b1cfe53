/*
 * Shows the processes running on a connection's remote host and lets the user filter them by name,
 * terminate them, and open or close the connection. RefreshData prepares credentials, and
 * LoadProcessesInTask sets LoadingProcesses and starts the BackgroundWorker. DoWork stores the raw
 * result in _remoteProcesses, and RunWorkerCompleted turns the name-filtered subset into
 * RemoteProcessModel objects bound through acProcesses. _remoteProcesses keeps the unfiltered
 * list, while ProcessModels holds only what is visible. Exported properties raise key-value
 * notifications that drive the action-bar buttons bound in AwakeFromNib. Two 250 ms timers
 * debounce search typing and control-state updates.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using Rdm = Daldevel.RemoteDesktopManager.Business;
using RdmManagers = Daldevel.RemoteDesktopManager.Managers;
using RdmResources = Daldevel.RemoteDesktopManager.Properties.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Timers;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedRemoteProcessesViewController")]
	public class EmbeddedRemoteProcessesViewController : BaseEmbeddedViewController
	{
		#region Members

		/// <summary>
		/// Starts true. When set, a successful termination triggers a full refetch; when cleared,
		/// terminated entries are dropped locally in the finally block of TerminateProcesses.
		/// </summary>
		bool _autoRefresh = true;
		/// <summary>
		/// Only the Connection constructor attaches the DoWork and completion handlers, so a
		/// controller built from a native handle has a worker with no handlers.
		/// </summary>
		readonly BackgroundWorker _backgroundWorker = new BackgroundWorker();
		bool _canCloseConnection;
		bool _caseSensitive;
		/// <summary>
		/// Both Elapsed handlers stop their own timer, so each restart fires once, about 250 ms
		/// after the last trigger.
		/// </summary>
		readonly Timer _selectionChangedTimer = new Timer(250);
		readonly Timer _searchTimer = new Timer(250);
		bool _hasSelection;
		string _lastUpdatedTime;
		bool _loadingProcesses;
		/// <summary>
		/// Models for the visible, filtered subset, bound to the table through acProcesses.
		/// </summary>
		RemoteProcessModel[] _processModels;
		string _processesCount;
		string _searchValue;
		Foundation.NSIndexSet _selectedIndexes;
		bool _supportOpen;
		string _visiblesCount;
		string _host;
		string _symbolicName;
		/// <summary>
		/// Unfiltered result of the last fetch. It is null after a failed fetch, which the count
		/// and filter methods treat as an empty list.
		/// </summary>
		RemoteProcess[] _remoteProcesses;
		string _userName;
		string _domain;
		/// <summary>
		/// Kept as a SecureString and turned back into a plain string only when GetRemoteContext
		/// builds a request context.
		/// </summary>
		SecureString _password;
		

		#endregion

		#region Outlets

		[Outlet]
		Client.Controls.ActionBar abActions { get; set; }

		[Outlet]
		NSArrayController acProcesses { get; set; }

		[Outlet]
		NSTableView tvProcesses { get; set; }

		[Outlet]
		NSMenu tvProcessesMenu { get; set; }

		[Action("butTerminateProcessClick:")]
		void butTerminateProcessClick(NSObject sender)
		{
			TerminateProcesses();
		}

		[Action("mnuCaseSensitiveClick:")]
		void mnuCaseSensitiveClick(NSObject sender)
		{
			CaseSensitive = !CaseSensitive;
		}

		/// <summary>
		/// Each outlet is disposed and then set to null, so a second call finds nothing to release.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (acProcesses != null)
			{
				acProcesses.Dispose();
				acProcesses = null;
			}

			if (tvProcesses != null)
			{
				tvProcesses.Dispose();
				tvProcesses = null;
			}

			if (tvProcessesMenu != null)
			{
				tvProcessesMenu.Dispose();
				tvProcessesMenu = null;
			}

			if (abActions != null)
			{
				abActions.Dispose();
				abActions = null;
			}
		}

		#endregion

		#region Properties
		
		/// <summary>
		/// Computed anew on every access, so TerminateProcesses re-reads the selection each time it
		/// evaluates this property.
		/// </summary>
		IEnumerable<RemoteProcess> SelectedProcesses
		{
			get { return GetSelectedProcesses(); }
		}

		[Export("autoRefresh")]
		bool AutoRefresh
		{
			get
			{
				return _autoRefresh;
			}

		   set
			{
				// Wrapping the assignment in WillChangeValue and DidChangeValue raises the
				// key-value notification for bound controls. Every exported property below follows
				// the same pattern.
				WillChangeValue(nameof(AutoRefresh));
				_autoRefresh = value;
				DidChangeValue(nameof(AutoRefresh));
			}
		}

		[Export("canCloseConnection")]
		bool CanCloseConnection
		{
			get
			{
				return _canCloseConnection;
			}
			set
			{
				WillChangeValue(nameof(CanCloseConnection));
				_canCloseConnection = value;
				DidChangeValue(nameof(CanCloseConnection));
			}
		}

		[Export("caseSensitive")]
		bool CaseSensitive
		{
			get
			{
				return _caseSensitive;
			}
			set
			{
				WillChangeValue(nameof(CaseSensitive));
				_caseSensitive = value;
				
				// Re-filters at once unless a fetch is running. In that case RunWorkerCompleted
				// filters the fresh data with the new setting.
				if(!_backgroundWorker.IsBusy)
					LoadDataInControls(GetCurrentFilteredList());
				
				DidChangeValue(nameof(CaseSensitive));
			}
		}

		[Export("hasSelection")]
		bool HasSelection
		{
			get { return _hasSelection; }
			set
			{
				WillChangeValue(nameof(HasSelection));
				_hasSelection = value;
				DidChangeValue(nameof(HasSelection));
			}
		}
		
		[Export("lastUpdatedTime")]
		string LastUpdatedTime
		{
			get
			{
				return _lastUpdatedTime;
			}
			set
			{
				WillChangeValue(nameof(LastUpdatedTime));
				_lastUpdatedTime = value;
				DidChangeValue(nameof(LastUpdatedTime));
			}
		}

		[Export("loadingProcesses")]	
		bool LoadingProcesses
		{
			get
			{
				return _loadingProcesses;
			}
			set
			{
				WillChangeValue(nameof(LoadingProcesses));
				_loadingProcesses = value;
				DidChangeValue(nameof(LoadingProcesses));
			}
		}

		[Export("processModels")]	
		RemoteProcessModel[] ProcessModels
		{
			get
			{
				return _processModels;
			}
			set
			{
				WillChangeValue(nameof(ProcessModels));
				_processModels = value;
				DidChangeValue(nameof(ProcessModels));
			}
		}

		[Export("processesCount")]
		string ProcessesCount
		{
			get
			{
				return _processesCount;
			}
			set
			{
				WillChangeValue(nameof(ProcessesCount));
				_processesCount = value;
				DidChangeValue(nameof(ProcessesCount));
			}
		}

		[Export("searchValue")]
		string SearchValue
		{
			get
			{
				return _searchValue;
			}
			set
			{
				WillChangeValue(nameof(SearchValue));
				_searchValue = value;
				// Restarting on every change means filtering runs only once typing pauses. For
				// example, typing "sql" quickly leads to a single filter pass 250 ms after the
				// "l".
				_searchTimer.Stop();
				_searchTimer.Start();
				DidChangeValue(nameof(SearchValue));
			}
		}

		[Export("selectedProcessIndexes")]
		Foundation.NSIndexSet SelectedProcessIndexes
		{
			get
			{
				return _selectedIndexes;
			}
			set
			{
				WillChangeValue(nameof(SelectedProcessIndexes));
				_selectedIndexes = value;
				// A selection change immediately recomputes HasSelection, SupportOpen and
				// CanCloseConnection.
				SetControlStates(false);
				DidChangeValue(nameof(SelectedProcessIndexes));
			}
		}
		
		[Export("supportOpen")]
		bool SupportOpen
		{
			get
			{
				return _supportOpen;
			}
			set
			{
				WillChangeValue(nameof(SupportOpen));
				_supportOpen = value;
				DidChangeValue(nameof(SupportOpen));
			}
		}
		
		[Export("visiblesCount")]
		string VisiblesCount
		{
			get
			{
				return _visiblesCount;
			}
			set
			{
				WillChangeValue(nameof(VisiblesCount));
				_visiblesCount = value;
				DidChangeValue(nameof(VisiblesCount));
			}
		}

		/// <summary>
		/// Suppresses the error dialogs for failed fetches and terminations. The errors are still
		/// passed to LogManager.
		/// </summary>
		public bool IsSilent { get; set; }
		
		public EmbeddedRemoteProcessesView View { get { return (EmbeddedRemoteProcessesView)base.View; } }
		
		protected string Domain
		{
			get { return _domain; }
			set { _domain = value; }
		}

		protected SecureString Password
		{
			get { return _password; }
			set { _password = value; }
		}
		
		protected string UserName
		{
			get { return _userName; }
			set { _userName = value; }
		}

		#endregion

		/// <summary>
		/// Used when the controller is created from a native handle. It sets no connection and
		/// wires no worker events.
		/// </summary>
		public EmbeddedRemoteProcessesViewController(IntPtr handle)
			: base(handle)
		{
		}

		/// <summary>
		/// The worker handlers must be attached before RefreshData, because RefreshData starts the
		/// worker straight away. Initialize runs first so that Connection and the credentials are
		/// prepared.
		/// </summary>
		public EmbeddedRemoteProcessesViewController(Connection connection)
			: base(Daldevel.RemoteDesktopManager.Properties.UIResources.EmbeddedRemoteProcessesViewController)
		{
			Connection = connection;

			_backgroundWorker.WorkerSupportsCancellation = true;
			_backgroundWorker.DoWork += _backgroundWorker_DoWork;
			_backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
			
			Initialize(connection, connection.NameExpanded, connection.Host, false);
			RefreshData();
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			// Lets the action bar be positioned by Auto Layout constraints instead of its
			// autoresizing mask.
			abActions.TranslatesAutoresizingMaskIntoConstraints = false;

			var terminateButton = abActions.AddActionButton(butTerminateProcessClick, RdmResources.StopServiceTemplate, UIResources.butTerminateProcess);
			// AppKit ANDs multiple enabled bindings. With the negated loadingProcesses binding
			// plus hasSelection, Terminate is enabled only when no fetch is running and at least
			// one process is selected.
			terminateButton.Bind(new NSString(AppkitConstants.NSEnabled), this, "loadingProcesses", new NSDictionary(AppkitConstants.NSValueTransformerNameBindingOption, AppkitConstants.NSNegateBooleanTransformerName));
			terminateButton.Bind(new NSString(AppkitConstants.NSEnabled2), this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
			
			abActions.AddActionButton(mnuOpenConnectionClick, RdmResources.ConnectTemplate, UIResources.mnuOpenConnection).Bind(new NSString(AppkitConstants.NSEnabled), this, "supportOpen", ObjectHelper.NSDictionaryEmpty);
			abActions.AddActionButton(mnuCloseConnectionClick, RdmResources.DisconnectTemplate, UIResources.mnuClose).Bind(new NSString(AppkitConstants.NSEnabled), this, "canCloseConnection", ObjectHelper.NSDictionaryEmpty);

			abActions.AddActionButton(butRefreshClick, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh).Bind(new NSString(AppkitConstants.NSEnabled), this, "loadingProcesses", new NSDictionary(AppkitConstants.NSValueTransformerNameBindingOption, AppkitConstants.NSNegateBooleanTransformerName));

			
			// Adds the table's export commands to the row context menu.
			TableViewExportHelper.AddTableViewExportMenus(tvProcessesMenu, tvProcesses);
			
			// The timer handlers are attached only here, so a timer that elapses before the nib
			// has loaded does nothing.
			_selectionChangedTimer.Elapsed += _selectionChangedTimer_Elapsed;
			_searchTimer.Elapsed += _searchTimer_Elapsed;
		
			// The delegate recomputes control states when the context menu opens, and again after
			// it closes.
			tvProcessesMenu.Delegate = new MenuDelegate(this);
		}

		public override void Disconnecting()
		{
			base.Disconnecting();
			
			// This only sets a flag. DoWork checks CancellationPending after the remote call
			// returns, so a running call is not interrupted.
			if (_backgroundWorker.IsBusy)
			{
				_backgroundWorker.CancelAsync();
			}			
		}

		public void InitialLoadDataInControls(RemoteProcess[] listProcesses)
		{
			// Leaves the table untouched when either the given list or the fetched list is null.
			if (listProcesses == null || _remoteProcesses == null)
				return;
			
			ClearProcessList();
			
			// An empty fetch result is reported as a credentials problem. The check uses
			// _remoteProcesses, not the filtered argument, so a search that matches nothing shows
			// an empty table without the message.
			if (_remoteProcesses.Length == 0)
			{
				Kernel.UIService.ShowMessage(MsgResources.UnableToRetrieveProcessesCheckYourCredentials);
				SetControlStates(false);
				return;
			}

			// Sorts the table by ascending ProcessId before the models are assigned.
			acProcesses.SortDescriptors = new NSObject[] { new NSSortDescriptor(nameof(RemoteProcessModel.ProcessId), true) };

			List<RemoteProcessModel> tmpList = new List<RemoteProcessModel>();
			
			listProcesses.ForEach(rp => tmpList.Add(new RemoteProcessModel(rp)));

			ProcessModels = tmpList.ToArray();
		}

		public void Initialize(Connection connection, string connectionName, string host, bool enableServerTextBox = true)
		{
			EmbeddedRemoteProcessesView view = View;
			
			if (connection != null)
			{
				// A Copy() of the given connection is prepared and stored, and its host
				// credentials seed UserName, Domain and Password.
				Connection = SessionToolManager.PrepareConnection(connection.Copy(), true);
				UserName = Connection.HostUserName;
				Domain = Connection.HostDomain;
				Password = Connection.HostPassword.ToSecureString();
			}
			else
			{
				Connection = null;
			}

			_host = host;
			_symbolicName = connectionName;
			
			// Host and name fall back to each other. For example, host "" with name "srv01" leaves
			// both _host and _symbolicName as "srv01".
			if (string.IsNullOrEmpty(_host))
				_host = _symbolicName;
			
			if (string.IsNullOrEmpty(_symbolicName))
				_symbolicName = _host;

			Text = UIResources.FreEmbeddedRemoteProcessesTitle + _symbolicName;
			
			ClearProcessList();
			SetControlStates(false);
		}

		/// <summary>
		/// Unlike InitialLoadDataInControls, this always rebuilds the list, even from an empty
		/// array, and refreshes the counts itself.
		/// </summary>
		public void LoadDataInControls(RemoteProcess[] listProcesses)
		{
			ClearProcessList();

			List<RemoteProcessModel> tmpList = new List<RemoteProcessModel>();

			listProcesses.ForEach(rp => tmpList.Add(new RemoteProcessModel(rp)));
			ProcessModels = tmpList.ToArray();
			
			UpdateProcessTotalCount();

			SetControlStates(false);
		}

		/// <summary>
		/// Prepared credentials replace those from Initialize only when the prepared user name is
		/// non-empty. The fetch then runs asynchronously, so the timestamp records when the refresh
		/// started, not when it finished.
		/// </summary>
		public void RefreshData(bool async = true)
		{
			Connection = SessionToolManager.PrepareConnection(Connection, true);
			if (!string.IsNullOrEmpty(Connection.Tools.PreparedUserName))
			{
				UserName = Connection.Tools.PreparedUserName;
				Domain = Connection.Tools.PreparedDomain;
				Password = Connection.Tools.PreparedPassword.ToSecureString();
			}
			
			LoadProcessesInTask();			
			UpdateLastRefreshTime();

			SetControlStates(false);
		}

		/// <summary>
		/// Debounces control-state updates through _selectionChangedTimer.
		/// </summary>
		public void DelayedSetControlStates()
		{
			_selectionChangedTimer.Stop();
			_selectionChangedTimer.Start();
		}

		public override void SetControlStates()
		{
			SetControlStates(false);
		}

		/// <summary>
		/// Reads Connection.ConnectionType and CanCloseConnection(Connection), so a Connection must
		/// be set before calling this.
		/// </summary>
		public void SetControlStates(bool ignoreClickedRow = false)
		{
			var selectedProcs = GetSelectedProcesses(ignoreClickedRow);
			
			HasSelection = selectedProcs.Count() > 0;
			SupportOpen = Kernel.ConnectionTypeService.SupportOpen(Connection.ConnectionType, Connection.ConnectionSubType);
			CanCloseConnection = ConnectionManager.CanCloseConnection(Connection);
		}

		void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				// Runs on the worker thread and writes the shared field that RunWorkerCompleted
				// reads afterwards.
				_remoteProcesses = RemoteCommandManager.Execute<RemoteProcess[], object>(Connection, RemoteCommands.RemoteProcessGetList, GetRemoteContext());
			}
			catch (Exception ex)
			{
				_remoteProcesses = null;
				// A failed fetch leaves _remoteProcesses null, which the completion handler then
				// treats as "nothing to load".
				bool isErrorSilent = LogManager.LogSilentError(ex);

				if (!IsSilent)
					DialogHelper.ShowErrorMessage(string.Format(@MsgResources.UnableToConnectToHostX, _host) + @"       " + ex.Message);
			}

			// Cancellation is reported only after the remote call has finished or failed.
			if (_backgroundWorker.CancellationPending)
			{
				e.Cancel = true;
			}
		}

		void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// A cancelled run only clears LoadingProcesses, so the refresh and terminate buttons
			// are enabled again while the list stays untouched.
			LoadingProcesses = false;
			if (e.Cancelled == false)
			{
				// After a failed fetch, the previous table contents and counts stay as they were.
				if (_remoteProcesses == null)
					return;
			
				// Passes the filtered list so the current search text and case setting apply to
				// the fresh data.
				InitialLoadDataInControls(GetCurrentFilteredList());
				UpdateProcessTotalCount();
				SetControlStates(false);
			}
		}

		void ClearProcessList()
		{
			// An empty array rather than null keeps ProcessModels.Length valid for
			// UpdateProcessTotalCount.
			ProcessModels = new RemoteProcessModel[0];
		}

		ConnectionContext GetRemoteContext()
		{
			return new ConnectionContext
			{
				HostUsername = this.UserName,
				HostDomain = this.Domain,
				HostPassword = this.Password.FromSecureString(),
				Host = this._host
			};
		}
		
		IEnumerable<RemoteProcess> GetSelectedProcesses(bool ignoreClickedRow = false)
		{
			var resultList = new List<RemoteProcess>();
			// ArrangedObjects is in the table's sorted display order, which is why ClickedRow can
			// index into it directly.
			var processes = acProcesses.ArrangedObjects();

			if (processes == null || processes.Length == 0)
				return resultList;
			
			// A right-clicked row (ClickedRow > -1) wins when fewer than two rows are selected.
			// With two or more selected rows, the whole selection is used instead.
			if (!ignoreClickedRow && tvProcesses.ClickedRow > -1 && acProcesses.SelectedObjects.Length < 2)
			{
				var result = processes[tvProcesses.ClickedRow] as RemoteProcessModel;

				if (result == null)
					return resultList.ToArray();

				resultList.Add(result.RemoteProcess);
			}
			else
			{
				foreach (NSObject selectedProcess in acProcesses.SelectedObjects)
				{
					var result = selectedProcess as RemoteProcessModel;
					if (result != null)
						resultList.Add(result.RemoteProcess);
				}
			}

			return resultList.ToArray();
		}

		void LoadProcessesInTask()
		{
			LoadingProcesses = true;
			_backgroundWorker.RunWorkerAsync();
		}

		void UpdateProcessTotalCount()
		{
			if (_remoteProcesses == null)
			{
				// No fetched data yet, or a failed fetch, shows zero for both counts.
				ProcessesCount = 0 + " " + UIResources.lblProcesses;
				VisiblesCount = 0 + " " + UIResources.lblVisible;
				return;
			}

			// For example, 1 fetched process gives the singular label, and 57 gives "57" plus the
			// plural label. The visible count is the filtered model count.
			ProcessesCount = _remoteProcesses.Length + " " + (_remoteProcesses.Length == 1 ? UIResources.lblProcess : UIResources.lblProcesses);
			VisiblesCount = ProcessModels.Length + " " + UIResources.lblVisible;
		}

		void UpdateList()
		{
			LoadDataInControls(GetCurrentFilteredList());

			UpdateProcessTotalCount();
			SetControlStates(false);
		}		

		void UpdateLastRefreshTime()
		{
			LastUpdatedTime = DateTime.Now.ToString(FormatManager.GetTimeFormat(true));
		}

		RemoteProcess[] GetCurrentFilteredList()
		{
			if (_remoteProcesses == null)
				return new RemoteProcess[0];
			
			// A blank or whitespace-only search returns the unfiltered array itself.
			if(string.IsNullOrWhiteSpace(SearchValue))
				return _remoteProcesses;
		
			var resultList = new List<RemoteProcess>();

			foreach (var process in _remoteProcesses)
			{
				var name = process.Name;
			
					// Processes with an empty name never match a non-blank search.
					if(!string.IsNullOrEmpty(name))
					{
						var searchValue = SearchValue;
						// Case-insensitive matching lowercases both sides, so "Svc" matches
						// "mysvc.exe". With CaseSensitive on, it would not.
						if (!CaseSensitive)
						{
							name = name.ToLower();
							searchValue = searchValue.ToLower();
						}

						if(name.Contains(searchValue))
						{
							resultList.Add(process);
						}
					}
			}
			return resultList.ToArray();
		}

		void DisplayProcessManagementError(uint errorCode, string sProcessName, string sWindowMessage)
		{
			string strError = null;
			// A return value of 0 means success and shows nothing. 2 maps to access denied, and
			// any other code is shown as an unknown error with its number.
			if (errorCode != 0)
			{
				if (0x00000002 == errorCode)
				{
					strError = MsgResources.AccessDenied;
				}
				else
				{
					strError = MsgResources.UnknownError + " (ReturnValue = " + errorCode.ToString() + ")";
				}
			}

			if (null != strError)
			{
				// TerminateProcesses passes the failure text first and the process name second,
				// giving "failure text - process name: error".
				DialogHelper.ShowErrorMessage(sProcessName + " - " + sWindowMessage + ": " + strError);
			}
		}		

		void TerminateProcesses()
		{
			List<RemoteProcess> terminatedProcesses = new List<RemoteProcess>();
			try
			{
				// Starts at TerminateThis so the first process always gets a confirmation sheet.
				OverrideMessageAction action = OverrideMessageAction.TerminateThis;

				foreach (RemoteProcess proc in SelectedProcesses)
				{
					// After TerminateAll, the remaining processes are terminated without
					// prompting. CancelAll skips the rest, TerminateNext skips only this one, and
					// Cancel returns at once, though the finally block still runs.
					if (action != OverrideMessageAction.TerminateAll)
					{
						if (action == OverrideMessageAction.CancelAll)
							continue;

						var deleteForm = new ImportOverrideConfirmationMessageViewController(
							string.Format(MsgResources.DoYouReallyWantToTerminateTheProcessX, proc.Name),
							RdmManagers.ImageResources.RibbonRemoteProcessLarge,
							SelectedProcesses.Count() == 1);

						DialogHelper.RunSheetForController(deleteForm, View.Window);
						action = deleteForm.Action;

						if (action == OverrideMessageAction.TerminateNext)
							continue;
						if (action == OverrideMessageAction.Cancel)
							return;
					}

					uint res = RemoteCommandManager.Execute<uint, string>(Connection, RemoteCommands.RemoteProcessTerminate, GetRemoteContext(), proc.ProcessId.ToString(CultureInfo.InvariantCulture));
					DisplayProcessManagementError(res, MsgResources.UnableToTerminateProcess, proc.Name);

					// Only a zero result counts as terminated, for both the refresh decision and
					// local removal.
					if (res == 0)
						terminatedProcesses.Add(proc);
				}

				// Refetches only if at least one termination succeeded.
				if(AutoRefresh)
				{
					if (terminatedProcesses.Count > 0)
						RefreshData();
				}
			}
			catch(Exception ex)
			{
				LogManager.LogSilentError(ex);
				if (!IsSilent)
					DialogHelper.ShowErrorMessage(MsgResources.UnableToTerminateProcess + ": " + ex.Message);
			}
			finally
			{
				// Runs after completion, cancel or exception alike. With auto-refresh off, it
				// removes the successfully terminated processes from the cached list and rebuilds
				// the visible one.
				if(!AutoRefresh && _remoteProcesses != null)
				{
					_remoteProcesses = _remoteProcesses.Except(terminatedProcesses).ToArray();
					UpdateList();
				}
			}

			
		}
		
		#region Control Actions

		/// <summary>
		/// Every menu item validated here is disabled while loading. The case-sensitive item is
		/// found by its title and shows a checkmark matching CaseSensitive.
		/// </summary>
		[Export("validateMenuItem:")]
		bool ValidateMenuItem(NSMenuItem sender)
		{
			if(sender.Title == UIResources.mnuCaseSensitive)
 			   sender.State = CaseSensitive ? NSCellStateValue.On : NSCellStateValue.Off;

			return !LoadingProcesses;
		}
		
		void mnuCloseConnectionClick(object sender, EventArgs e)
		{
			if (ConnectionManager.CanCloseConnection(Connection))
				ConnectionManager.CloseConnection(Connection);
		}

		void mnuOpenConnectionClick(object sender, EventArgs e)
		{
			// Brings an already open session to the front when possible, and otherwise opens a new
			// one.
			if (ConnectionManager.CanFocusConnection(Connection))
				ConnectionManager.FocusConnection(Connection);
			else
				ConnectionManager.OpenConnection(Connection, OpenConnectionMode.Default);
		}

		void butRefreshClick(object sender, EventArgs e)
		{
			RefreshData();
		}

		void butTerminateProcessClick(object sender, EventArgs e)
		{
			TerminateProcesses();
		}

		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread, so the UI update is passed
		/// to Kernel.UIService.Invoke.
		/// </summary>
		void _selectionChangedTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			_selectionChangedTimer.Stop();
			
			Kernel.UIService.Invoke(() =>
			{
				SetControlStates(false);
			});
		}
		
		void _searchTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			_searchTimer.Stop();

			// Skips filtering while a fetch is running, because RunWorkerCompleted applies the
			// current search when it loads the results.
			if (!_backgroundWorker.IsBusy)
			{
				Kernel.UIService.Invoke(() =>
				{
					LoadDataInControls(GetCurrentFilteredList());
				});

			}
		}
		
		#endregion

		/// <summary>
		/// Recomputes control states when the context menu opens, and again 250 ms after it closes
		/// through DelayedSetControlStates.
		/// </summary>
		class MenuDelegate : NSMenuDelegate
		{
			readonly EmbeddedRemoteProcessesViewController _controller;

			public MenuDelegate(EmbeddedRemoteProcessesViewController controller)
			{
				_controller = controller;
			}

			public override void MenuDidClose(NSMenu menu)
			{
				_controller.DelayedSetControlStates();
			}

			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{

			}

			public override void MenuWillOpen(NSMenu menu)
			{
				_controller.SetControlStates();
			}
		}
	}
}
