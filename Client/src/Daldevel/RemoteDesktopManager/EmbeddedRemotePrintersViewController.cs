/*
 * Shows the printers of a connection's remote host in a table, with a text filter and buttons to
 * open, focus or close the connection. The constructor copies and prepares the connection and
 * starts a fetch. A BackgroundWorker loads the printer list off the UI thread into _listPrinters,
 * and its completion handler turns a filtered copy into PrinterModels, which the table's array
 * controller shows through Cocoa bindings. Typing in the search box and toggling case sensitivity
 * refilter that same stored list without a new remote call. Two one-shot 250 ms timers debounce
 * search and control-state updates and hand their work back through Kernel.UIService.Invoke.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Collections.Generic;
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Linq;
	using System.Security;
	using System.Timers;

	using AppKit;
	using Foundation;

	using Client;
	using Client.Controls;
	using Client.Scaffolds;

	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Commands;
	using Daldevel.RemoteDesktopManager.Connectors;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Properties;

	using Daldevel.Resources;
	using Daldevel.Utils;
	using Daldevel.Utils.Mac;


	[Register("EmbeddedRemotePrintersViewController")]
	public class EmbeddedRemotePrintersViewController : BaseEmbeddedViewController
	{
		#region Private variables

		/// <summary>
		/// One worker instance serves every fetch, and BackgroundWorker throws if RunWorkerAsync is
		/// called while it is still busy, so callers rely on the Refresh button being disabled
		/// during a load.
		/// </summary>
		private readonly BackgroundWorker _fillListBackgroundWorker = new BackgroundWorker();
		/// <summary>
		/// AutoReset false makes each timer fire once; Stop then Start restarts the 250 ms wait, so
		/// a burst of calls gives one run. Elapsed is raised off the UI thread.
		/// </summary>
		private readonly Timer _delaySetControlStates = new Timer(250) { AutoReset = false};
		private readonly Timer _searchDelayTimer = new Timer(250) { AutoReset = false};
		
		private string _connectionName;

		/// <summary>
		/// Full, unfiltered result of the last successful fetch; null until one succeeds, and left
		/// unchanged when a fetch throws. PrinterModels holds only the filtered subset.
		/// </summary>
		private RemotePrinter[] _listPrinters;
		private string _host;

		private bool _autoRefresh = true;
		private bool _canCloseConnection;
		private bool _caseSensitive;
		private string _lastUpdatedTime;
		private bool _loadingPrinters;
		private RemotePrinterModel[] _printerModels;
		private string _printersCount;
		private string _searchValue;
		private NSIndexSet _selectedPrinterIndexes;
		private bool _supportOpen;
		private string _visiblesCount;

		#endregion

		#region Properties

		public bool IsSilent { get; set; }

		public new EmbeddedRemotePrintersView View
		{
			get { return (EmbeddedRemotePrintersView)base.View; }
		}
		
		protected SecureString Password { get; set; }
		protected string Domain { get; set; }
		protected string UserName { get; set; }

		/// <summary>
		/// Each exported property wraps its setter in WillChangeValue/DidChangeValue so bindings
		/// observing the key see the new value; setting the field directly would leave bound
		/// controls stale.
		/// </summary>
		[Export("autoRefresh")]
		private bool AutoRefresh
		{
			get { return _autoRefresh; }
			set
			{
				WillChangeValue("autoRefresh");
				_autoRefresh = value;
				DidChangeValue("autoRefresh");
			}
		}
		
		[Export("canCloseConnection")]
		private bool CanCloseConnection
		{
			get { return _canCloseConnection; }
			set
			{
				WillChangeValue("canCloseConnection");
				_canCloseConnection = value;
				DidChangeValue("canCloseConnection");
			}
		}

		[Export("caseSensitive")]
		private bool CaseSensitive
		{
			get { return _caseSensitive; }
			set
			{
				WillChangeValue("caseSensitive");
				
				_caseSensitive = value;
				// While a fetch runs, the completion handler filters with the current flag anyway,
				// so refiltering here is skipped.
				if (_fillListBackgroundWorker.IsBusy == false)
				{
					LoadDataInControls(ComputeFilteredPrinters());
				}
				
				DidChangeValue("caseSensitive");
			}
		}

		[Export("lastUpdatedTime")]
		private string LastUpdatedTime
		{
			get { return _lastUpdatedTime; }
			set
			{
				WillChangeValue("lastUpdatedTime");
				_lastUpdatedTime = value;
				DidChangeValue("lastUpdatedTime");
			}
		}

		[Export("loadingPrinters")]
		private bool LoadingPrinters
		{
			get { return _loadingPrinters; }
			set
			{
				WillChangeValue("loadingPrinters");
				_loadingPrinters = value;
				DidChangeValue("loadingPrinters");
			}
		}

		[Export("printerModels")]
		private RemotePrinterModel[] PrinterModels
		{
			get { return _printerModels; }
			set
			{
				WillChangeValue("printerModels");
				_printerModels = value;
				DidChangeValue("printerModels");
			}
		}

		[Export("printersCount")]
		private string PrintersCount
		{
			get { return _printersCount; }
			set
			{
				WillChangeValue("printersCount");
				_printersCount = value;
				DidChangeValue("printersCount");
			}
		}

		[Export("searchValue")]
		private string SearchValue
		{
			get { return _searchValue; }
			set 
			{ 
				WillChangeValue("searchValue");
				_searchValue = value;
				// Restarting the timer defers filtering until 250 ms after the last change: typing
				// "abc" quickly refilters once, not three times.
				_searchDelayTimer.Stop();
				_searchDelayTimer.Start();
				DidChangeValue("searchValue");
			}
		}

		[Export("selectedPrinterIndexes")]
		private NSIndexSet SelectedPrinterIndexes
		{
			get => _selectedPrinterIndexes;
			set
			{
				WillChangeValue("selectedPrinterIndexes");
				_selectedPrinterIndexes = value;
				// Selection changes re-evaluate the action buttons' enabled states.
				SetControlStates();				
				DidChangeValue("selectedPrinterIndexes");
			}
		}

		[Export("supportOpen")]
		private bool SupportOpen
		{
			get { return _supportOpen; }
			set
			{
				WillChangeValue("supportOpen");
				_supportOpen = value;
				DidChangeValue("supportOpen");
			}
		}

		[Export("visiblesCount")]
		private string VisiblesCount
		{
			get { return _visiblesCount; }
			set
			{
				WillChangeValue("visiblesCount");
				_visiblesCount = value;
				DidChangeValue("visiblesCount");
			}
		}
		#endregion

		#region Constructors
		public EmbeddedRemotePrintersViewController(IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Handlers are attached before RefreshData starts the worker so completion is never
		/// missed; Initialize replaces the Connection assigned just above with a prepared copy.
		/// </summary>
		public EmbeddedRemotePrintersViewController(Connection connection) : base(nameof(EmbeddedRemotePrintersViewController))
		{
			Connection = connection;
			_fillListBackgroundWorker.WorkerSupportsCancellation = true;
			_fillListBackgroundWorker.DoWork += FillListBackgroundWorker_DoWork;
			_fillListBackgroundWorker.RunWorkerCompleted += FillListBackgroundWorker_RunWorkerCompleted;
			Initialize(connection, connection.NameExpanded, connection.Host, false);
			RefreshData();
		}
		#endregion

		#region IBOutlets 

		[Outlet]
		private ActionBar abActions { get; set; }

		[Outlet]
		private NSArrayController acPrinters { get; set; }

		[Outlet]
		private NSTableView tvPrinters { get; set; }

		[Outlet]
		private NSMenu tvPrintersMenu { get; set; }

		[Action("mnuCaseSensitiveClick:")]
		private void MnuCaseSensitiveClick(NSObject sender)
		{
			CaseSensitive = !CaseSensitive;
		}

		/// <summary>
		/// Each outlet is disposed and set to null, so a second call skips it.
		/// </summary>
		private void ReleaseOutlets()
		{
			if (acPrinters != null)
			{
				acPrinters.Dispose();
				acPrinters = null;
			}

			if (tvPrinters != null)
			{
				tvPrinters.Dispose();
				tvPrinters = null;
			}

			if (tvPrintersMenu != null)
			{
				tvPrintersMenu.Dispose();
				tvPrintersMenu = null;
			}

			if (abActions != null)
			{
				abActions.Dispose();
				abActions = null;
			}
		}

		#endregion

		#region BackgroundWorker

		/// <summary>
		/// Runs on the worker thread. A failing remote call is logged and, unless IsSilent,
		/// reported, and _listPrinters keeps its previous value. Cancellation is only checked after
		/// the call returns, so the remote request itself is not interrupted; it just marks the
		/// result cancelled.
		/// </summary>
		private void FillListBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			try
			{
				_listPrinters = RemoteCommandManager.Execute<RemotePrinter[], object>(Connection, RemoteCommands.RemotePrinterGetList, GetControlConnectionContext());
			}
			catch (Exception ex)
			{
				var CanShow = LogManager.LogSilentError(ex);
				if (!IsSilent)
				{
					UIManager.ShowMessage(String.Format(MsgResources.UnableToConnectToHostX, _host) + Environment.NewLine + ex.Message);
				}
			}

			if (_fillListBackgroundWorker.CancellationPending)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// A cancelled run leaves the table and flags untouched. A null list means no fetch has
		/// ever succeeded, so there is nothing to show.
		/// </summary>
		private void FillListBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			if (!e.Cancelled)
			{
				LoadingPrinters = false;

				if (_listPrinters == null)
				{
					return;
				}

				InitialLoadDataInControls(ComputeFilteredPrinters());
				UpdatePrintersTotal();
				SetControlStates();
			}
		}
		#endregion

		#region Public methods 

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			abActions.TranslatesAutoresizingMaskIntoConstraints = false;

			// Each button's enabled state follows an exported property by key, so these keys must
			// match the Export names.
			abActions.AddActionButton(OpenConnection, Resources.ConnectTemplate, UIResources.mnuOpenConnection)
			.Bind((NSString)"enabled", this, "supportOpen", ObjectHelper.NSDictionaryEmpty);

			abActions.AddActionButton(CloseConnection, Resources.DisconnectTemplate, UIResources.mnuClose)
			.Bind((NSString)"enabled", this, "canCloseConnection", ObjectHelper.NSDictionaryEmpty);

			// The negate transformer enables Refresh only while loadingPrinters is false.
			abActions.AddActionButton(Refresh, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh)
				.Bind((NSString)"enabled", this, "loadingPrinters", new NSDictionary(Client.AppkitConstants.NSValueTransformerNameBindingOption, Client.AppkitConstants.NSNegateBooleanTransformerName));

			TableViewExportHelper.AddTableViewExportMenus(tvPrintersMenu, tvPrinters);

			_delaySetControlStates.Elapsed += DelaySetControlStatesElapsed;
			_searchDelayTimer.Elapsed += SearchDelayOnElapsed;

			// The delegate refreshes button states when the context menu opens and again,
			// debounced, after it closes.
			tvPrintersMenu.Delegate = new NsMenuDelegate(this);
		}

		/// <summary>
		/// Requests cancellation so a fetch finishing after disconnect does not repopulate the
		/// table.
		/// </summary>
		public override void Disconnecting()
		{
			base.Disconnecting();
			if (_fillListBackgroundWorker.IsBusy)
			{
				_fillListBackgroundWorker.CancelAsync();
			}
		}

		/// <summary>
		/// The empty check reads the full list, not the argument: a host returning zero printers
		/// shows the credentials message, while a filter that matches none of 5 printers just
		/// leaves the table empty. Sorting by Name ascending is applied here, on the first load of
		/// each fetch.
		/// </summary>
		public void InitialLoadDataInControls(RemotePrinter[] listPrinters)
		{
			if (listPrinters == null)
			{
				return;
			}

			Clear();
			
			if (_listPrinters.Length == 0)
			{
				Kernel.UIService.ShowMessage(MsgResources.UnableToRetrievePrintersCheckYourCredentials);
				SetControlStates();
				return;
			}

			acPrinters.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("Name", true) };
			var modelList = new List<RemotePrinterModel>();
			listPrinters.ForEach(printer => modelList.Add(new RemotePrinterModel(printer)));
			PrinterModels = modelList.ToArray();
		}

		/// <summary>
		/// The connection is copied before preparation and its host credentials are taken as
		/// defaults for fetches. Host and name fall back to each other, so a blank host uses the
		/// connection name as the target; if both are blank both stay blank.
		/// </summary>
		public void Initialize(Connection connection, string connectionName, string host, bool enableServerTextBox = true)
		{
			if (connection != null)
			{
				Connection = connection.Copy();
				Connection = SessionToolManager.PrepareConnection(Connection, true);
				UserName = Connection.HostUserName;
				Domain = Connection.HostDomain;
				Password = Connection.HostPassword.ToSecureString();
			}
			else
			{
				Connection = null;
			}

			_host = host;
			_connectionName = connectionName;

			if (String.IsNullOrEmpty(_host))
			{
				_host = _connectionName;
			}

			if (String.IsNullOrEmpty(_connectionName))
			{
				_connectionName = _host;
			}

			Text = UIResources.FreEmbeddedRemotePrintersTitle + _connectionName;

			Clear();
			SetControlStates();
		}

		/// <summary>
		/// Expects a non-null array; ComputeFilteredPrinters never returns null. Counts are
		/// recomputed after PrinterModels is replaced because VisiblesCount reads it.
		/// </summary>
		public void LoadDataInControls(RemotePrinter[] listPrinters)
		{
			Clear();
			var modelList = new List<RemotePrinterModel>();
			listPrinters.ForEach(printer => modelList.Add(new RemotePrinterModel(printer)));
			PrinterModels = modelList.ToArray();
			UpdatePrintersTotal();
			SetControlStates();
		}

		/// <summary>
		/// Prepared credentials replace the ones from Initialize only when a prepared user name
		/// exists. The time is stamped when the fetch starts, not when it finishes.
		/// </summary>
		public void RefreshData(bool @async = true)
		{
			Connection = SessionToolManager.PrepareConnection(Connection, true);
			if (!String.IsNullOrEmpty(Connection.Tools.PreparedUserName))
			{
				UserName = Connection.Tools.PreparedUserName;
				Domain = Connection.Tools.PreparedDomain;
				Password = Connection.Tools.PreparedPassword.ToSecureString();
			}

			BeginFillPrinterList();
			UpdateLastUpdatedTime();
			SetControlStates();
		}

		#endregion

		#region Private methods 
		/// <summary>
		/// Called from the menu delegate after the menu closes; rapid calls within 250 ms collapse
		/// into one update.
		/// </summary>
		public void DelayedSetControlStates()
		{
			_delaySetControlStates.Stop();
			_delaySetControlStates.Start();
		}

		public override void SetControlStates()
		{
			SetControlStates(ignoreClickedRow: false);
		}

		/// <summary>
		/// Button states depend only on the connection: whether its type supports opening and
		/// whether it can be closed now.
		/// </summary>
		public void SetControlStates(bool ignoreClickedRow = false)
		{
			SupportOpen = Kernel.ConnectionTypeService.SupportOpen(Connection.ConnectionType, Connection.ConnectionSubType);
			CanCloseConnection = ConnectionManager.CanCloseConnection(Connection);
		}

		private void BeginFillPrinterList()
		{
			LoadingPrinters = true;
			_fillListBackgroundWorker.RunWorkerAsync();
		}

		private void Clear()
		{
			PrinterModels = new RemotePrinterModel[0];
		}

		/// <summary>
		/// Built fresh for each fetch, so credentials changed by RefreshData take effect on the
		/// next call; the password is turned back into a plain string for the context.
		/// </summary>
		private ConnectionContext GetControlConnectionContext()
		{
			return new ConnectionContext
			{
				HostUsername = UserName,
				HostDomain = Domain,
				HostPassword = Password.FromSecureString(),
				Host = _host
			};
		}

		private void UpdateLastUpdatedTime()
		{
			LastUpdatedTime = DateTime.Now.ToString(FormatManager.GetTimeFormat(true));
		}

		/// <summary>
		/// With 3 printers fetched and 1 matching the filter this gives "3" plus the plural label
		/// and "1" plus the visible label, each on two lines; the singular label is used only when
		/// exactly one printer was fetched.
		/// </summary>
		private void UpdatePrintersTotal()
		{
			if (_listPrinters == null)
			{
				PrintersCount = 0 + Environment.NewLine + UIResources.lblPrinters;
				VisiblesCount = 0 + Environment.NewLine + UIResources.lblVisible;
				return;
			}

			PrintersCount = _listPrinters.Length + Environment.NewLine + (_listPrinters.Length == 1 ? UIResources.lblPrinter : UIResources.lblPrinters);
			VisiblesCount = PrinterModels.Length + Environment.NewLine + UIResources.lblVisible;
		}

		/// <summary>
		/// Substring match on Name. Without case sensitivity both sides are lowercased, so search
		/// "hp" matches "Office HP". A blank or whitespace-only search returns the stored array
		/// itself, not a copy.
		/// </summary>
		private RemotePrinter[] ComputeFilteredPrinters()
		{
			if (_listPrinters == null)
			{
				return new RemotePrinter[] { };
			}

			if (string.IsNullOrWhiteSpace(SearchValue))
			{
				return _listPrinters;
			}

			var listMatchingPrinters = new List<RemotePrinter>();

			foreach (var Printer in _listPrinters)
			{
				var name = Printer.Name;
				var searchValue = SearchValue;
				if (!CaseSensitive)
				{
					name = name.ToLower();
					searchValue = searchValue.ToLower();
				}

				if (name.Contains(searchValue))
				{
					listMatchingPrinters.Add(Printer);
				}
			}

			return listMatchingPrinters.ToArray();
		}
		#endregion

		#region Convenient Methods
		/// <summary>
		/// The case-sensitive item is recognized by its title and gets a checkmark reflecting the
		/// flag; every menu item is disabled while printers are loading.
		/// </summary>
		[Export("validateMenuItem:")]
		private bool ValidateMenuItem(NSMenuItem item)
		{
			if (item.Title == UIResources.mnuCaseSensitive)
			{
				item.State = CaseSensitive ? NSCellStateValue.On : NSCellStateValue.Off;
			}
			return LoadingPrinters == false;
		}
		#endregion

		#region BaseEmbedded / Toolbar Actions
		private void CloseConnection(object sender, EventArgs e)
		{
			if (ConnectionManager.CanCloseConnection(Connection))
			{
				ConnectionManager.CloseConnection(Connection);
			}
		}

		/// <summary>
		/// An already open session is brought forward instead of opening a second one.
		/// </summary>
		private void OpenConnection(object sender, EventArgs e)
		{
			if (ConnectionManager.CanFocusConnection(Connection))
			{
				ConnectionManager.FocusConnection(Connection);
			}
			else
			{
				var Result = ConnectionManager.OpenConnection(Connection);
			}
		}

		private void Refresh(object sender, EventArgs e)
		{
			RefreshData();
		}


		#endregion

		/// <summary>
		/// Bridges menu events back to the controller's state updates.
		/// </summary>
		private class NsMenuDelegate : NSMenuDelegate
		{
			private readonly EmbeddedRemotePrintersViewController parent;

			public NsMenuDelegate(EmbeddedRemotePrintersViewController parent)
			{
				this.parent = parent;
			}

			public override void MenuDidClose(NSMenu menu)
			{
				parent.DelayedSetControlStates();
			}

			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{
			}

			public override void MenuWillOpen(NSMenu menu)
			{
				parent.SetControlStates();
			}
		}

		#region Deletegate actions 


		/// <summary>
		/// If a fetch is running, filtering is skipped; its completion handler reads the current
		/// SearchValue, so the latest text is still applied.
		/// </summary>
		private void SearchDelayOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
		{
			_searchDelayTimer.Stop();

			if (_fillListBackgroundWorker.IsBusy == false)
			{
				Kernel.UIService.Invoke(RefreshSearchResult);
			}
		}

		private void RefreshSearchResult()
		{
			LoadDataInControls(ComputeFilteredPrinters());
		}

		/// <summary>
		/// Marshals the debounced update back through the UI service, since the timer fires off the
		/// UI thread.
		/// </summary>
		private void DelaySetControlStatesElapsed(object sender, ElapsedEventArgs e)
		{
			_delaySetControlStates.Stop();
			Kernel.UIService.Invoke(DelaySetControlStatesInvoked);
		}

		private void DelaySetControlStatesInvoked()
		{
			SetControlStates();
		}


		#endregion
	}
}
