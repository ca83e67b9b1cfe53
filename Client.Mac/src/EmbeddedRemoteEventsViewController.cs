/*
 * Shows a remote host's event log entries in an embedded view and lets the user filter, sort and
 * act on the connection. Events are fetched on a BackgroundWorker using the current log, type and
 * date range. On completion the results are filtered by a source-name search and published through
 * key-value-observed properties that the Cocoa bindings read. Two 250 ms timers debounce search
 * typing and control-state refreshes, and marshal their work back to the UI thread through
 * UIService. The divider position is stored as a fraction of the split view height, restored in
 * AwakeFromNib and saved in Disconnecting.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Timers;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using Timer = System.Timers.Timer;

namespace Daldevel.RemoteDesktopManager
{
	[SuppressMessage("ReSharper", "ArrangeStaticMemberQualifier")]
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public partial class EmbeddedRemoteEventsViewController : BaseEmbeddedViewController
	{

		#region Variables

		/// <summary>
		/// Fetches events off the UI thread; only one fetch can run at a time, so refilters are
		/// skipped while it is busy.
		/// </summary>
		readonly BackgroundWorker _listEventBackgroundWorker = new BackgroundWorker();
		/// <summary>
		/// Both timers fire once 250 ms after their last restart, because every Elapsed handler
		/// stops its timer first.
		/// </summary>
		readonly Timer _delayedSetControlStatesTimer = new Timer(250);
		readonly Timer _searchTextChangedTimer = new Timer(250);

		private NSArray _availableEventLogs;
		private NSArray _availableEventTypes;
		private NSArray _availableTimeRanges;
		private bool _canCloseConnection;
		private bool _caseSensitive;
		private DateTime _endDate;
		private RemoteEventModel[] _eventModels;
		private RemoteEvent[] _remoteEvents;
		private string _eventsCount;
		private string _lastUpdatedTime;
		private bool _isLoading;
		private string _connectionName;
		private string _searchValue;
		private NSIndexSet _selectedEventIndexes;
		private string _hostName;
		private DateTime _startDate;
		private bool _supportOpen;
		private string _visiblesCount;
		private bool _autoRefresh = true;

		/// <summary>
		/// The log, type and date range start from the saved options, and the options are also the
		/// fallback when a bound selection is null or undefined.
		/// </summary>
		private RemoteEventLog _eventLog = OptionManager.Options.RemoteEventLog;
		private RemoteEventType _eventType = OptionManager.Options.RemoteEventType;
		private DateFilter _timeRange = OptionManager.Options.RemoteEventDateFilter;

		#endregion

		#region Constructors

		// Called when created from unmanaged code
		public EmbeddedRemoteEventsViewController(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// The base identifier includes the connection ID, so each connection gets its own view
		/// controller.
		/// </summary>
		public EmbeddedRemoteEventsViewController(Connection connection) : base($"{nameof(EmbeddedRemoteEventsViewController)}{connection.ID}")
		{
			Connection = connection;

			_listEventBackgroundWorker.WorkerSupportsCancellation = true;
			// Runs on a worker thread and captures the filter fields at that moment; changes made
			// during the fetch apply only to the next refresh.
			_listEventBackgroundWorker.DoWork += (sender, args) =>
			{
				try
				{
					var filter = new RemoteEventQueryFilter()
					{
						StartDateTime = _startDate,
						EndDateTime = _endDate,
						LogFile = _eventLog,
						EventType = _eventType,
					};

					_remoteEvents = Managers.RemoteCommandManager.Execute<Business.RemoteEvent[], RemoteEventQueryFilter>(Connection, RemoteCommands.RemoteEventGetList, GetConnectionContext(), filter);
				}
				catch (Exception ex)
				{
					LogManager.LogSilentError(ex);

					// The error dialog is posted to the UI thread because this handler runs on the
					// worker thread.
					if (!IsSilent)
					{
						Kernel.UIService.Invoke(() =>
						{
							var message = String.Format(MsgResources.UnableToConnectToHostX, _hostName) + Environment.NewLine + ex.Message;
							Kernel.UIService.ShowErrorMessage(message);
						});
					}
				}
				finally
				{
					// Reports cancellation so the completion handler leaves the controls as they
					// are after Disconnecting cancels the fetch.
					if (_listEventBackgroundWorker.CancellationPending)
					{
						args.Cancel = true;
					}
				}
			};

			_listEventBackgroundWorker.RunWorkerCompleted += (sender, args) =>
			{
				if (!args.Cancelled)
				{
					LoadingEvents = false;

					// A failed fetch leaves _remoteEvents null, so the table and status bar keep
					// their current contents.
					if (_remoteEvents == null)
					{
						return;
					}

					// The filter is applied here so a search typed during the fetch also applies
					// to the new results.
					InitialLoadDataInControls(GetFilteredRemoteEvents());
					UpdateStatusBar();
					SetControlStates();
				}
			};

			// Initialize prepares a copy of the connection and loads its credentials before the
			// first fetch reads them through GetConnectionContext.
			Initialize(connection, connection.NameExpanded, connection.Host, false);
			RefreshData(true);
		}
		#endregion
		#region Getters/Setters

		public bool IsSilent { get; set; }

		public EmbeddedRemoteEventsView View
		{
			get
			{
				return (EmbeddedRemoteEventsView)base.View;
			}
		}

		protected string Domain { get; set; }

		protected SecureString Password { get; set; }

		protected string UserName { get; set; }

		#endregion

		#region Properties
		// ReSharper disable once InconsistentNaming

		[Export("autoRefresh")]
		private bool AutoRefresh
		{
			get => _autoRefresh;
			set
			{
				// Each exported setter wraps the assignment in WillChangeValue/DidChangeValue so
				// Cocoa bindings observe the new value under the exported key.
				WillChangeValue("autoRefresh");
				_autoRefresh = value;
				DidChangeValue("autoRefresh");
			}
		}

		/// <summary>
		/// Each list of enum choices is built on first access and then cached.
		/// </summary>
		[Export("availableEventLogs")]
		private NSArray AvailableEventLogs => _availableEventLogs ?? (_availableEventLogs = UIHelper.GetEnumValues<RemoteEventLog>(null));

		[Export("availableEventTypes")]
		private NSArray AvailableEventTypes => _availableEventTypes ?? (_availableEventTypes = UIHelper.GetEnumValues<RemoteEventType>(null));

		[Export("availableTimeRanges")]
		private NSArray AvailableTimeRanges => _availableTimeRanges ?? (_availableTimeRanges = UIHelper.GetEnumValues<DateFilter>(null));

		[Export("canCloseConnection")]
		private bool CanCloseConnection
		{
			get => _canCloseConnection;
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
			get => _caseSensitive;
			set
			{
				WillChangeValue("caseSensitive");
				_caseSensitive = value;

				// While a fetch is running the completion handler applies the new case setting, so
				// refiltering is skipped here.
				if (!_listEventBackgroundWorker.IsBusy)
				{
					LoadDataInControls(GetFilteredRemoteEvents());
				}
				DidChangeValue("caseSensitive");
			}
		}

		[Export("endDate")]
		private NSDate NSEndDate
		{
			get => _endDate.ToNSDate();
			set
			{
				WillChangeValue("endDate");
				_endDate = value.ToDateTime();
				DidChangeValue("endDate");
			}
		}

		[Export("eventLog")]
		private EnumValueModel EventLog
		{
			// Maps the stored enum back to the matching EnumValueModel for the popup binding; this
			// is null if no model has that value.
			get => AvailableEventLogs.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)_eventLog);
			set
			{
				WillChangeValue("eventLog");

				// A null or undefined selection falls back to the saved option instead of storing
				// an invalid enum value.
				if (value == null || !Enum.IsDefined(typeof(RemoteEventLog), value.Value))
				{
					_eventLog = Managers.OptionManager.Options.RemoteEventLog;
				}
				else
				{
					_eventLog = (RemoteEventLog)value.Value;
				}

				DidChangeValue("eventLog");
			}
		}

		[Export("eventModels")]
		private RemoteEventModel[] EventModels
		{
			get => _eventModels;
			set
			{
				WillChangeValue("eventModels");
				_eventModels = value;
				DidChangeValue("eventModels");
			}
		}

		[Export("eventType")]
		private EnumValueModel EventType
		{
			get => AvailableEventTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)_eventType);
			set
			{
				WillChangeValue("eventType");

				if (value == null || !Enum.IsDefined(typeof(RemoteEventType), value.Value))
				{
					_eventType = Managers.OptionManager.Options.RemoteEventType;
				}
				else
				{
					_eventType = (RemoteEventType)value.Value;
				}

				DidChangeValue("eventType");
			}
		}

		[Export("eventsCount")]
		private string EventsCount
		{
			get => _eventsCount;
			set
			{
				WillChangeValue("eventsCount");
				_eventsCount = value;
				DidChangeValue("eventsCount");
			}
		}

		/// <summary>
		/// Derived from _timeRange, so the TimeRange setter raises change notifications for this
		/// key as well.
		/// </summary>
		[Export("isCustomTimeRange")]
		private bool IsCustomTimeRange => _timeRange == DateFilter.Custom;

		[Export("lastUpdatedTime")]
		private string LastUpdatedTime
		{
			get => _lastUpdatedTime;
			set
			{
				WillChangeValue("lastUpdatedTime");
				_lastUpdatedTime = value;
				DidChangeValue("lastUpdatedTime");
			}
		}

		[Export("loadingEvents")]
		private bool LoadingEvents
		{
			get => _isLoading;
			set
			{
				WillChangeValue("loadingEvents");
				_isLoading = value;
				DidChangeValue("loadingEvents");
			}
		}

		[Export("searchValue")]
		private string SearchValue
		{
			get => _searchValue;
			set
			{
				WillChangeValue("searchValue");
				_searchValue = value;

				// Restarting the timer on every change debounces typing: filtering runs only after
				// 250 ms with no further edits.
				_searchTextChangedTimer.Stop();
				_searchTextChangedTimer.Start();

				DidChangeValue("searchValue");
			}
		}

		[Export("selectedEventIndexes")]
		private NSIndexSet SelectedEventIndexes
		{
			get => _selectedEventIndexes;
			set
			{
				WillChangeValue("selectedEventIndexes");
				_selectedEventIndexes = value;
				// A selection change can change which actions are available, so control states are
				// recomputed.
				SetControlStates(false);
				DidChangeValue("selectedEventIndexes");
			}
		}

		[Export("startDate")]
		private NSDate NSStartDate
		{
			get => _startDate.ToNSDate();
			set
			{
				WillChangeValue("startDate");
				_startDate = value.ToDateTime();
				DidChangeValue("startDate");
			}
		}

		[Export("supportOpen")]
		private bool SupportOpen
		{
			get => _supportOpen;
			set
			{
				WillChangeValue("supportOpen");
				_supportOpen = value;
				DidChangeValue("supportOpen");
			}
		}

		[Export("timeRange")]
		private EnumValueModel TimeRange
		{
			get => AvailableTimeRanges.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)_timeRange);
			set
			{
				WillChangeValue("timeRange");
				// The derived key is notified inside the timeRange pair so both bindings update
				// together.
				WillChangeValue("isCustomTimeRange");
				if (value == null || !Enum.IsDefined(typeof(DateFilter), value.Value))
				{
					_timeRange = Managers.OptionManager.Options.RemoteEventDateFilter;
				}
				else
				{
					_timeRange = (DateFilter)value.Value;
				}
				// Recomputes the start and end dates for the new range before observers are told
				// the range changed.
				UpdateIntervalDates();

				DidChangeValue("isCustomTimeRange");
				DidChangeValue("timeRange");
			}
		}

		[Export("visiblesCount")]
		private string VisiblesCount
		{
			get => _visiblesCount;
			set
			{
				WillChangeValue("visiblesCount");
				_visiblesCount = value;
				DidChangeValue("visiblesCount");
			}
		}

		#endregion


		#region NSViewController Requires

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			abActions.TranslatesAutoresizingMaskIntoConstraints = false;
			// The Enabled state of each button is bound to an exported key, so property setters
			// alone enable or disable the buttons.
			abActions.AddActionButton(InternalShowConnection, Resources.ConnectTemplate, UIResources.mnuOpenConnection).Bind(new NSString("Enabled"), this, "supportOpen", ObjectHelper.NSDictionaryEmpty);
			abActions.AddActionButton(InternalCloseConnection, Resources.DisconnectTemplate, UIResources.mnuClose).Bind(new NSString("Enabled"), this, "canCloseConnection", ObjectHelper.NSDictionaryEmpty);
			// The negate transformer disables Refresh while loadingEvents is true, which keeps
			// RefreshData from starting a second fetch.
			abActions.AddActionButton(InternalRefreshData, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh).Bind(new NSString("Enabled"), this, "loadingEvents",
				NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

			svSplitView.Delegate = new NSSplitViewDelegate();

			// -1 means no position has been saved; otherwise the stored fraction scales the
			// current height, e.g. 0.4 × 500 pt puts the divider at 200 pt.
			if (Managers.OptionManager.OptionExtension.EmbeddedRemoteEventsViewHorizontalSplitterPosition != -1)
			{
				svSplitView.SetPositionOfDivider((nfloat)Managers.OptionManager.OptionExtension.EmbeddedRemoteEventsViewHorizontalSplitterPosition * svSplitView.Frame.Height, 0);
			}

			TableViewExportHelper.AddTableViewExportMenus(tvEventsMenu, tvEvents);

			// System.Timers events arrive on a thread-pool thread, so the UI work is dispatched
			// through UIService.Invoke.
			_delayedSetControlStatesTimer.Elapsed += delegate (object sender, ElapsedEventArgs args)
			{
				_delayedSetControlStatesTimer.Stop();
				UIService.Invoke(() => SetControlStates(false));
			};

			_searchTextChangedTimer.Elapsed += delegate (object sender, ElapsedEventArgs args)
			{
				_searchTextChangedTimer.Stop();
				// No refilter runs during a fetch; the completion handler applies the current
				// search instead.
				if (!_listEventBackgroundWorker.IsBusy)
				{
					UIService.Invoke(() => LoadDataInControls(GetFilteredRemoteEvents()));
				}
			};

			// The menu delegate keeps a reference to this controller so that opening and closing
			// the context menu refreshes control states.
			tvEventsMenu.Delegate = new NSMenuDelegate(this);
		}

		public override void Disconnecting()
		{
			base.Disconnecting();

			// Cancelling sets Cancelled on completion, so the completion handler skips updating
			// the view.
			if (_listEventBackgroundWorker.IsBusy)
			{
				_listEventBackgroundWorker.CancelAsync();
			}

			// Saves the top pane's share of the height, e.g. 200 / 500 = 0.4, which AwakeFromNib
			// restores whatever the window size.
			Managers.OptionManager.OptionExtension.EmbeddedRemoteEventsViewHorizontalSplitterPosition = (float)(svSplitView.Subviews[0].Frame.Height / svSplitView.Frame.Height);
		}

		#endregion

		public void InitialLoadDataInControls(RemoteEvent[] listEvents)
		{
			// A null list returns without clearing, so the table keeps what it showed.
			if (listEvents == null)
			{
				return;
			}

			ClearEventModels();

			// Checks the unfiltered fetch result: when the host returned no events, the table
			// stays empty and no sort descriptor is set.
			if (_remoteEvents.Length == 0)
			{
				SetControlStates(false);
				return;
			}

			// The results are sorted by start time, oldest first, on the array controller that the
			// table is bound to.
			acEvents.SortDescriptors = new NSObject[] { new NSSortDescriptor("StartDateTime", true) };

			var models = new List<RemoteEventModel>();
			listEvents.ForEach(x => models.Add(new RemoteEventModel(x)));
			EventModels = models.ToArray();
		}

		public void Initialize(Connection connection, string connectionName, string host, bool enableServerTextBox = true)
		{
			if (connection != null)
			{
				// Works on a prepared copy, so credential preparation does not change the caller's
				// Connection object.
				Connection = SessionToolManager.PrepareConnection(connection.Copy(), true);

				UserName = Connection.HostUserName;
				Domain = Connection.HostDomain;
				Password = Connection.HostPassword.ToSecureString();
			}
			else
			{
				Connection = null;
			}

			_hostName = host;
			_connectionName = connectionName;

			// Host and name fall back to each other, so when only one is given both the title and
			// the error message still have text.
			if (String.IsNullOrEmpty(_hostName))
			{
				_hostName = _connectionName;
			}

			if (String.IsNullOrEmpty(_connectionName))
			{
				_connectionName = _hostName;
			}

			this.Text = UIResources.FreEmbeddedRemoteEventsTitle + _connectionName;

			ClearEventModels();

			SetControlStates(false);
		}

		/// <summary>
		/// Unlike InitialLoadDataInControls this does not check for null, so callers pass the
		/// result of GetFilteredRemoteEvents, which is never null.
		/// </summary>
		public void LoadDataInControls(RemoteEvent[] listEvents)
		{
			ClearEventModels();

			var models = new List<RemoteEventModel>();
			listEvents.ForEach(x => models.Add(new RemoteEventModel(x)));
			EventModels = models.ToArray();

			UpdateStatusBar();
			SetControlStates(false);
		}

		public void RefreshData(bool @async = true)
		{
			// Prepares the connection again before each fetch; prepared credentials replace the
			// stored ones only when a prepared user name exists.
			Connection = SessionToolManager.PrepareConnection(Connection, true);

			if (!String.IsNullOrEmpty(Connection.Tools.PreparedUserName))
			{
				UserName = Connection.Tools.PreparedUserName;
				Domain = Connection.Tools.PreparedDomain;
				Password = Connection.Tools.PreparedPassword.ToSecureString();
			}

			// LoadingEvents is set before the worker starts so the Refresh button and the context
			// menu items are disabled at once.
			LoadingEvents = true;
			_listEventBackgroundWorker.RunWorkerAsync();

			// The last-updated time is stamped when the request starts, not when the results
			// arrive.
			DefineStatus();
			SetControlStates(false);
		}

		#region Methods

		/// <summary>
		/// Coalesces repeated calls into one SetControlStates, run on the UI thread 250 ms after
		/// the last call.
		/// </summary>
		public void DelayedSetControlStates()
		{
			_delayedSetControlStatesTimer.Stop();
			_delayedSetControlStatesTimer.Start();
		}

		public override void SetControlStates()
		{
			SetControlStates(false);
		}
		public void SetControlStates(bool ignoreClickedRow = false)
		{
			// Open and Close depend only on the connection type and its current state, not on the
			// selected events.
			SupportOpen = ConnectionTypeService.SupportOpen(Connection.ConnectionType, Connection.ConnectionSubType);
			CanCloseConnection = ConnectionManager.CanCloseConnection(Connection);
		}

		protected override void Initialize()
		{
			base.Initialize();
			// The interval dates are computed after base initialization, so the date pickers show
			// the range for the initial time-range option.
			UpdateIntervalDates();
		}

		#endregion

		private void ClearEventModels()
		{
			EventModels = new RemoteEventModel[0];
		}

		private void UpdateStatusBar()
		{
			if (_remoteEvents == null)
			{
				EventsCount = 0.ToString() + " " + UIResources.lblEvents;
				VisiblesCount = 0.ToString() + " " + UIResources.lblVisible;
				return;
			}

			// The total counts every fetched event and the visible count counts the filtered
			// models, e.g. 120 fetched with 15 matching the search shows "120 events" and "15
			// visible"; exactly one uses the singular label.
			EventsCount = _remoteEvents.Length.ToString() + " " + (_remoteEvents.Length == 1 ? UIResources.lblEvent : UIResources.lblEvents);
			VisiblesCount = _eventModels.Length.ToString() + " " + UIResources.lblVisible;
		}

		private void DefineStatus()
		{
			LastUpdatedTime = DateTime.Now.ToString(FormatManager.GetTimeFormat(true));
		}

		private RemoteEvent[] GetFilteredRemoteEvents()
		{
			if(_remoteEvents == null)
			{
				return new RemoteEvent[0];
			}

			// An empty or whitespace-only search shows every fetched event without copying the
			// array.
			if (String.IsNullOrWhiteSpace(_searchValue))
			{
				return _remoteEvents;
			}

			var listEventFilteredsearched = new List<RemoteEvent>();

			foreach (var eventLog in _remoteEvents)
			{
				string SourceName = eventLog.SourceName;
				string SearchValue = _searchValue;

				// Case-insensitive matching lowercases both sides, so "ser" matches "Service
				// Control Manager"; with CaseSensitive on it does not.
				if (!_caseSensitive)
				{
					SourceName = SourceName.ToLower();
					SearchValue = SearchValue.ToLower();
				}

				// Matches a substring anywhere in the source name; no other event field is
				// searched.
				if (SourceName.Contains(SearchValue))
				{
					listEventFilteredsearched.Add(eventLog);
				}
			}

			return listEventFilteredsearched.ToArray();
		}

		private ConnectionContext GetConnectionContext()
		{
			// Built on the worker thread at fetch time, so it uses whatever credentials
			// RefreshData last set.
			ConnectionContext context = new ConnectionContext()
			{
				HostUsername = UserName,
				HostDomain = Domain,
				HostPassword = Password.FromSecureString(),
				Host = _hostName,
			};
			return context;
		}

		private void UpdateIntervalDates()
		{
			// A null date from the helper falls back to the current time.
			var dateTime = Business.BusinessHelper.GetStartDate(_timeRange, _startDate);
			this.NSStartDate = (dateTime ?? DateTime.Now).ToNSDate();

			dateTime = Business.BusinessHelper.GetEndDate(_timeRange, _endDate);
			this.NSEndDate = (dateTime ?? DateTime.Now).ToNSDate();

			// For a custom range the helper result is replaced by a default window of the last
			// seven days ending now.
			if (_timeRange == DateFilter.Custom)
			{
				SetIntervalCustomDates();
			}
		}

		private void SetIntervalCustomDates()
		{
			this.NSStartDate = DateTime.Now.AddDays(-7).ToNSDate();
			this.NSEndDate = DateTime.Now.ToNSDate();
		}

		partial void mnuCaseSensitiveClick(NSObject sender)
		{
			CaseSensitive = !CaseSensitive;
		}

		[Export("validateMenuItem:")]
		[SuppressMessage("ReSharper", "InconsistentNaming")]
		bool ValidateMenuItem(NSMenuItem menuItem)
		{
			// The Case Sensitive item is found by its title and shows a checkmark matching the
			// current setting.
			if (menuItem.Title == UIResources.mnuCaseSensitive)
			{
				menuItem.State = _caseSensitive ? NSCellStateValue.On : NSCellStateValue.Off;
			}

			// Every item in the menu is disabled while a fetch is running.
			return !LoadingEvents;
		}

		private void InternalCloseConnection(object sender, EventArgs e)
		{
			if (ConnectionManager.CanCloseConnection(Connection))
			{
				ConnectionManager.CloseConnection(Connection);
			}
		}

		private void InternalShowConnection(object sender, EventArgs e)
		{
			// An open session is brought to the front; a new one is opened only if it cannot be
			// focused.
			if (ConnectionManager.CanFocusConnection(Connection))
			{
				ConnectionManager.FocusConnection(Connection);
				return;
			}

			ConnectionManager.OpenConnection(Connection, OpenConnectionMode.Default);
		}

		private void InternalRefreshData(object sender, EventArgs e)
		{
			RefreshData();
		}

		#region NSMenuDelegate

		private class NSMenuDelegate : AppKit.NSMenuDelegate
		{
			private readonly EmbeddedRemoteEventsViewController _controller;

			public NSMenuDelegate(EmbeddedRemoteEventsViewController controller)
			{
				_controller = controller;
			}

			public override void MenuDidClose(NSMenu menu)
			{
				// The delay lets the menu finish closing before control states are recomputed.
				_controller.DelayedSetControlStates();
			}

			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{
			}

			public override void MenuWillOpen(NSMenu menu)
			{
				// Control states are refreshed at once so menu validation sees the current
				// connection state.
				_controller.SetControlStates();
			}
		}

		#endregion

		#region NSSplitViewDelegate
		class NSSplitViewDelegate : AppKit.NSSplitViewDelegate
		{
			public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
			{
				// Returning true lets the split view resize every pane, including the events
				// table, when the split view itself is resized.
				return true;
			}
		}
		#endregion
	}
}
