/*
 * Shows connection log entries from the current data source in an embedded macOS view, filtered by
 * date range, machine, user, group, message and comments. Each filter value is a key-value
 * observable property: its setter wraps the field change in WillChangeValue/DidChangeValue so nib
 * bindings see it. FilterLog builds a LogFilter from the enabled criteria, queries the data source
 * log, drops entries that a non-administrator without the view-all right cannot find, and replaces
 * LogEntries. LogEntries_OnListChanged then rebuilds the array controller's content from that
 * list. AwakeFromNib sets the defaults, runs the first query and wires the events; Release unhooks
 * the data source event, and Terminate unbinds the table columns.
 */
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using RemoteDesktopManager;
using System;
using System.Collections.Generic;
using System.Linq;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedGlobalLogListController")]
	public partial class EmbeddedGlobalLogListController : BaseEmbeddedViewController
	{
		#region Private Fields

		/// <summary>
		/// Initialized in AwakeFromNib with the context menu, table and array controller; its
		/// OnRefreshData event reruns FilterLog.
		/// </summary>
		private readonly LogMenuManager _logMenu = new LogMenuManager();
		private DateTime _logEndDate = DateTime.Now;
		private string _logCount = string.Empty;
		private string _logGroup = string.Empty;
		private string _logMachineName = string.Empty;
		/// <summary>
		/// Holds the last query result; once AwakeFromNib subscribes, each change to it is mirrored
		/// into acLogEntries as ConnectionLogEntityModel wrappers.
		/// </summary>
		private ObservableList<ConnectionLogEntity> _logEntries = new ObservableList<ConnectionLogEntity>();
		private string _logMessage = string.Empty;
		private string _logOnClosePrompt = string.Empty;
		private string _logOnOpenPrompt = string.Empty;
		private string _logUserName = string.Empty;
		private DateTime _logStartDate = DateTime.Now;
		/// <summary>
		/// The date filter starts enabled, so useFilter is set in FilterLog and the first query in
		/// AwakeFromNib actually runs.
		/// </summary>
		private bool _logUseDateFilter = true;
		private string _userName = string.Empty;
		/// <summary>
		/// These choice arrays are filled lazily on first read and are never reset afterwards, so
		/// later changes to the log do not show up in them.
		/// </summary>
		private NSArray _availableDateFilter;
		private NSArray _availableDateKind;
		private NSArray _availableGroups;
		private NSArray _availableMachineNames;
		private NSArray _availableMessages;
		private NSArray _availableUserNames;
		private bool _customDate;
		private EnumValueModel _dateFilterValue;
		/// <summary>
		/// True while the active data source ID still equals _dataSourceId.
		/// </summary>
		private bool _databaseChanged;
		private ConnectionLogGridDateKind _dateKind;
		/// <summary>
		/// Captured once in AwakeFromNib and compared in DataSourceManagerDataSourceChanged.
		/// </summary>
		private string _dataSourceId;
		private bool _disposed;
		private bool _logUseGroupFilter;
		private bool _logUseMachineNameFilter;
		private bool _logUseMessageFilter;
		private bool _logUseOnCloseCommentsFilter;
		private bool _logUseOnOpenCommentsFilter;
		private bool _logUseUserNameFilter;
	
		#endregion

		#region Constructors	

		public EmbeddedGlobalLogListController(IntPtr handle) : base(handle)
		{
		}

		public EmbeddedGlobalLogListController() : base("EmbeddedGlobalLogList")
		{
		}

		#endregion

		#region Properties

		[Export("availableDateFilter")]
		public NSArray AvailableDateFilter
		{
			// Built once on first access and then cached in the field.
			get { return _availableDateFilter ?? (_availableDateFilter = UIHelper.GetEnumValues<DateFilter>()); }
		}

		[Export("availableDateKind")]
		public NSArray AvailableDateKind
		{
			get
			{
				return _availableDateKind ?? (_availableDateKind = UIHelper.GetEnumValues<ConnectionLogGridDateKind>(
					new[]
					{
						ConnectionLogGridDateKind.InterfacePreferences
					}));
			}
		}

		[Export("availableGroups")]
		public NSArray AvailableGroups
		{
			// Group, machine and user names are read from the log once, when the binding first
			// asks for them.
			get { return _availableGroups ?? (_availableGroups = NSArray.FromStrings(Kernel.ConnectionService.DataSource.Log.GetGroupNames())); }
		}

		[Export("availableMachineNames")]
		public NSArray AvailableMachineNames
		{
			get { return _availableMachineNames ?? (_availableMachineNames = NSArray.FromStrings(Kernel.ConnectionService.DataSource.Log.GetMachineNames())); }
		}

		[Export("availableMessages")]
		public NSArray AvailableMessages
		{
			// Message choices come from the configured option list, not from the log contents.
			get { return _availableMessages ?? (_availableMessages = NSArray.FromStrings(OptionManager.Options.LogMessageFiltersArray)); }
		}

		[Export("availableUserNames")]
		public NSArray AvailableUserNames
		{
			get { return _availableUserNames ?? (_availableUserNames = NSArray.FromStrings(Kernel.ConnectionService.DataSource.Log.GetUserNames())); }
		}

		[Export("customDate")]
		public bool CustomDate
		{
			get { return _customDate; }

			set
			{
				WillChangeValue("customDate");
				_customDate = value;
				DidChangeValue("customDate");
			}
		}

		[Export("dateFilter")]
		public EnumValueModel DateFilterValue
		{
			get { return _dateFilterValue; }

			set
			{
				WillChangeValue("dateFilter");
				_dateFilterValue = value;
				DidChangeValue("dateFilter");

				// Setting a value requires a non-null model, because value.Value is read here.
				// CustomDate becomes true only for DateFilter.Custom.
				CustomDate = value.Value == (int) DateFilter.Custom;

				// Recomputes StartDate and EndDate for the newly chosen range.
				ResetDate();
			}
		}

		[Export("dateKind")]
		public EnumValueModel DateKind
		{
			get
			{
				// Maps the stored enum back to its model in AvailableDateKind. It returns null
				// when no entry has that value.
				return AvailableDateKind.ToManagedArray<EnumValueModel>().FirstOrDefault(_ => _.Value == (int)_dateKind);
			}

			set
			{
				WillChangeValue("dateKind");

				// A null value or an integer that is not a defined ConnectionLogGridDateKind falls
				// back to Local.
				if (value != null && Enum.IsDefined(typeof(ConnectionLogGridDateKind), value.Value))
				{
					_dateKind = (ConnectionLogGridDateKind) value.Value;
				}
				else
				{
					_dateKind = ConnectionLogGridDateKind.Local;
				}

				DidChangeValue("dateKind");

				// Changing the date kind requeries at once. The other filter fields only take
				// effect on Search, refresh or a date kind change.
				FilterLog();
			}
		}

		[Export("enableSearch")]
		public bool EnableSearch
		{
			// Only the date, machine, user and group switches enable Search. The message and
			// comment switches do not count toward it.
			get { return UseDateFilter || this.UseMachineNameFilter || this.UseUserNameFilter || this.UseGroupFilter; }
		}

		[Export("endDate")]
		public NSDate EndDate
		{
			get { return _logEndDate.ToNSDate(); }

			set
			{
				WillChangeValue("endDate");
				// Stores the picked date as a DateTime. FilterLog and ResetDate read it back from
				// this field.
				_logEndDate = value.ToDateTime();
				DidChangeValue("endDate");
			}
		}

		[Export("group")]
		public string Group
		{
			get { return _logGroup; }

			set
			{
				WillChangeValue("group");
				_logGroup = value;
				DidChangeValue("group");
			}
		}

		[Export("logCount")]
		public string LogCount
		{
			get { return _logCount; }

			set
			{
				WillChangeValue("logCount");
				_logCount = value;
				DidChangeValue("logCount");
			}
		}

		/// <summary>
		/// Not exported to bindings; the table sees these entries only through acLogEntries.
		/// </summary>
		public ObservableList<ConnectionLogEntity> LogEntries
		{
			get { return _logEntries; }
		}

		[Export("machineName")]
		public string MachineName
		{
			get { return _logMachineName; }

			set
			{
				WillChangeValue("machineName");
				_logMachineName = value;
				DidChangeValue("machineName");
			}
		}

		[Export("message")]
		public string Message
		{
			get { return _logMessage; }

			set
			{
				WillChangeValue("message");
				_logMessage = value;
				DidChangeValue("message");
			}
		}

		[Export("onCloseComments")]
		public string OnCloseComments
		{
			get { return _logOnClosePrompt; }

			set
			{
				WillChangeValue("onCloseComments");
				_logOnClosePrompt = value;
				DidChangeValue("onCloseComments");
			}
		}

		[Export("onOpenComments")]
		public string OnOpenComments
		{
			get { return _logOnOpenPrompt; }

			set
			{
				WillChangeValue("onOpenComments");
				_logOnOpenPrompt = value;
				DidChangeValue("onOpenComments");
			}
		}

		[Export("startDate")]
		public NSDate StartDate
		{
			get { return _logStartDate.ToNSDate(); }

			set
			{
				WillChangeValue("startDate");
				_logStartDate = value.ToDateTime();
				DidChangeValue("startDate");
			}
		}

		[Export("useDateFilter")]
		public bool UseDateFilter
		{
			get { return _logUseDateFilter; }

			set
			{
				WillChangeValue("useDateFilter");
				_logUseDateFilter = value;
				DidChangeValue("useDateFilter");
			}
		}

		[Export("useGroupFilter")]
		public bool UseGroupFilter
		{
			get { return _logUseGroupFilter; }

			set
			{
				WillChangeValue("useGroupFilter");
				_logUseGroupFilter = value;
				DidChangeValue("useGroupFilter");
			}
		}

		[Export("useMachineNameFilter")]
		public bool UseMachineNameFilter
		{
			get { return _logUseMachineNameFilter; }

			set
			{
				WillChangeValue("useMachineNameFilter");
				_logUseMachineNameFilter = value;
				DidChangeValue("useMachineNameFilter");
			}
		}

		[Export("useMessageFilter")]
		public bool UseMessageFilter
		{
			get { return _logUseMessageFilter; }

			set
			{
				WillChangeValue("useMessageFilter");
				_logUseMessageFilter = value;
				DidChangeValue("useMessageFilter");
			}
		}

		[Export("useOnCloseCommentsFilter")]
		public bool UseOnCloseCommentsFilter
		{
			get { return _logUseOnCloseCommentsFilter; }

			set
			{
				WillChangeValue("useOnCloseCommentsFilter");
				_logUseOnCloseCommentsFilter = value;
				DidChangeValue("useOnCloseCommentsFilter");
			}
		}

		[Export("useOnOpenCommentsFilter")]
		public bool UseOnOpenCommentsFilter
		{
			get { return _logUseOnOpenCommentsFilter; }

			set
			{
				WillChangeValue("useOnOpenCommentsFilter");
				_logUseOnOpenCommentsFilter = value;
				DidChangeValue("useOnOpenCommentsFilter");
			}
		}

		[Export("useUserNameFilter")]
		public bool UseUserNameFilter
		{
			get { return _logUseUserNameFilter; }

			set
			{
				WillChangeValue("useUserNameFilter");
				_logUseUserNameFilter = value;
				DidChangeValue("useUserNameFilter");
			}
		}

		[Export("userName")]
		public string UserName
		{
			get { return _userName; }

			set
			{
				WillChangeValue("userName");
				_userName = value;
				DidChangeValue("userName");
			}
		}

		public new EmbeddedGlobalLogList View
		{
			get { return (EmbeddedGlobalLogList)base.View; }
		}

		[Export("databaseChanged")]
		private bool DatabaseChanged
		{
			get { return _databaseChanged; }
			set
			{
				WillChangeValue("databaseChanged");
				_databaseChanged = value;
				DidChangeValue("databaseChanged");
			}
		}

		#endregion

		#region Methods

		[Export("keyPathsForValuesAffectingValueForKey:")]
		public static NSSet KeyPathsForValuesAffectingValueForKey(NSString key)
		{
			// Starts from the inherited dependencies so that keys other than enableSearch keep
			// their default behaviour.
			var keyPaths = new NSMutableSet(NSObject.GetKeyPathsForValuesAffecting(key));

			if (key == "enableSearch")
			{
				NSObject[] values =
				{
					new NSString("useDateFilter"),
					new NSString("useGroupFilter"),
					new NSString("useMachineNameFilter"),
					new NSString("useUserNameFilter")
				};

				// Observers of enableSearch are notified whenever any of these four switches
				// changes.
				keyPaths.AddObjects(values);
			}

			return keyPaths;
		}

		[Action("btnSearch:")]
		private void SearchMenu(NSObject sender)
		{
			FilterLog();
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			_dataSourceId = ConnectionManager.DataSourceID;

			// Default range is the current month; this setter also runs ResetDate. It must come
			// before the DateKind assignment, because that setter calls FilterLog, which reads
			// DateFilterValue.Value.
			DateFilterValue = AvailableDateFilter.ToManagedArray<EnumValueModel>().FirstOrDefault(_ => _.Value == (int)DateFilter.CurrentMonth);
			// Takes the first available date kind; the setter runs FilterLog once already.
			DateKind = AvailableDateKind.ToManagedArray<EnumValueModel>().FirstOrDefault();

			FilterLog();
			// Runs after the query, so the date pickers are reset again to the bounds of the
			// current filter.
			this.ResetDate();
			this.DatabaseChanged = true;

			// Passes the menu the entries present at this point in AwakeFromNib.
			_logMenu.Initialize(this.logContextMenu, _logEntries.ToArray(), this.tvLogEntries, this.acLogEntries);
			_logMenu.OnRefreshData += this.RefreshData;
			this.tvLogEntries.DoubleClick += DoubleClickDataGrid;
			DataSourceManager.DataSourceChanged += DataSourceManagerDataSourceChanged;
			// From here on, each change to LogEntries rebuilds the array controller's content.
			this.LogEntries.OnListChanged += LogEntries_OnListChanged;
		}

		public override void Terminate()
		{
			// _disposed makes the unbinding run only once, even though Release also calls
			// Terminate; base.Terminate runs on every call.
			if (!_disposed)
			{
				if (this.acLogEntries != null)
				{
					acLogEntries.Unbind("contentArray");
				}

				if (this.tcGroup != null)
				{
					tcGroup.Unbind("value");
				}

				if (this.tcConnectionName != null)
				{
					tcConnectionName.Unbind("value");
				}

				if (this.tcLogDate != null)
				{
					tcLogDate.Unbind("value");
				}

				if (this.tcMessage != null)
				{
					tcMessage.Unbind("value");
				}

				if (this.tcOnCloseComment != null)
				{
					tcOnCloseComment.Unbind("value");
				}

				if (this.tcOnOpenPrompt != null)
				{
					tcOnOpenPrompt.Unbind("value");
				}

				if (this.tcUserName != null)
				{
					tcUserName.Unbind("value");
				}

				if (this.tcActiveTime != null)
				{
					tcActiveTime.Unbind("value");
				}

				if (this.tcConnectionType != null)
				{
					tcConnectionType.Unbind("value");
				}

				if (this.tcDatabaseUsername != null)
				{
					tcDatabaseUsername.Unbind("value");
				}

				if (this.tcDuration != null)
				{
					tcDuration.Unbind("value");
				}

				if (this.tcEndDate != null)
				{
					tcEndDate.Unbind("value");
				}

				if (this.tcMachine != null)
				{
					tcMachine.Unbind("value");
				}

				_disposed = true;
			}

			base.Terminate();
		}

		public override bool Release()
		{
			// When the base refuses the release, nothing is torn down and false is returned.
			if (!base.Release())
			{
				return false;
			}

			this.Terminate();

			DataSourceManager.DataSourceChanged -= DataSourceManagerDataSourceChanged;

			return true;
		}

		protected override void Initialize()
		{
			base.Initialize();

			this.Text = Properties.UIResources.mnuViewConnectionLogGlobal.TrimDots();
		}

		private void DataSourceManagerDataSourceChanged(object sender, EventArgs e)
		{
			// Compares the now active data source with the one captured in AwakeFromNib.
			if (_dataSourceId != ConnectionManager.DataSourceID)
			{
				DatabaseChanged = false;
				return;
			}

			DatabaseChanged = true;
		}

		private bool LogFilterLiveAgentAllowed(ConnectionLogEntity logEntry)
		{
			// Restrict live agent from fetching info of connections below him.
			string connectionID = logEntry.ConnectionID.ToString();

			// An entry is kept only if the data source engine can find its connection by the
			// string form of ConnectionID.
			if (string.IsNullOrEmpty(connectionID))
			{
				return false;
			}

			var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(connectionID);

			return connection != null;
		}

		private void FilterLog()
		{
			using (DebugStopwatchManager.Create("GlobalLogList FilterLog"))
			{
				// All four bounds start null, so only the date kind branch taken below sets any of
				// them.
				var filter = new LogFilter
				{
					StartDate = null,
					EndDate = null,
					StartDateUTC = null,
					EndDateUTC = null
				};

				// Tracks whether any criterion was set. The on-open and on-close comment filters
				// do not set it, so with only those enabled nothing is queried.
				var useFilter = false;

				if (this.UseDateFilter)
				{
					// Local keeps local bounds; UTC converts the same local bounds into the UTC
					// fields; Server puts the unconverted values in the UTC fields.
					// InterfacePreferences sets no bounds but still counts as filtering.
					switch ((ConnectionLogGridDateKind)this.DateKind.Value)
					{
						case ConnectionLogGridDateKind.Local:
							filter.StartDate = BusinessHelper.GetStartDate((DateFilter)this.DateFilterValue.Value, this.StartDate.ToDateTime());
							filter.EndDate = BusinessHelper.GetEndDate((DateFilter)this.DateFilterValue.Value, this.EndDate.ToDateTime());
							break;
						case ConnectionLogGridDateKind.UTC:
							filter.StartDateUTC = BusinessHelper.GetStartDate((DateFilter)this.DateFilterValue.Value, this.StartDate.ToDateTime()).ConvertLocalTimeToUtc();
							filter.EndDateUTC = BusinessHelper.GetEndDate((DateFilter)this.DateFilterValue.Value, this.EndDate.ToDateTime()).ConvertLocalTimeToUtc();
							break;
						case ConnectionLogGridDateKind.Server:
							filter.StartDateUTC = BusinessHelper.GetStartDate((DateFilter)this.DateFilterValue.Value, this.StartDate.ToDateTime());
							filter.EndDateUTC = BusinessHelper.GetEndDate((DateFilter)this.DateFilterValue.Value, this.EndDate.ToDateTime());
							break;
						case ConnectionLogGridDateKind.InterfacePreferences:
							break;
					}

					useFilter = true;
				}

				if (this.UseMachineNameFilter)
				{
					filter.MachineName = this.MachineName;
					useFilter = true;
				}

				if (this.UseUserNameFilter)
				{
					filter.UserName = this.UserName;
					useFilter = true;
				}

				if (this.UseGroupFilter)
				{
					filter.GroupName = this.Group;
					useFilter = true;
				}

				if (this.UseMessageFilter)
				{
					filter.Message = this.Message;
					useFilter = true;
				}

				if (this.UseOnOpenCommentsFilter)
				{
					filter.Prompt = this.OnOpenComments;
				}

				if (this.UseOnCloseCommentsFilter)
				{
					filter.ClosePrompt = this.OnCloseComments;
				}

				// Returning here leaves LogEntries and LogCount as they were.
				if (!useFilter)
				{
					return;
				}

				List<ConnectionLogEntity> filterEntries;

				using (DebugStopwatchManager.Create("GlobalLogList SQLite Filter"))
				{
					// Copied into a List so that entries can be removed in place below.
					filterEntries = new List<ConnectionLogEntity>(Kernel.DataSourceService.DataSource.Log.GetLog(filter));
				}

				using (DebugStopwatchManager.Create("GlobalLogList LiveAgent Recursion Filter"))
				{
					// Only users who are neither administrator nor granted ViewLogForAllConnection
					// get the per-connection check.
					if (!SecurityManager.IsAdministrator)
					{
						if (!SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ViewLogForAllConnection))
						{
							// This prevents live agent from fetching info of connections below him. 
							for (int index = filterEntries.Count - 1; index >= 0; index--)
							{
								// Walks backwards so RemoveAt never shifts an index not yet
								// visited. For example, with three entries, removing index 2 and
								// then index 0 leaves the entry at index 1 untouched.
								if (!this.LogFilterLiveAgentAllowed(filterEntries[index]))
								{
									filterEntries.RemoveAt(index);
								}
							}
						}
					}
				}

				// Replaces the whole list, which drives LogEntries_OnListChanged.
				LogEntries.Clear();
				LogEntries.AddRange(filterEntries);

				// For 42 remaining entries this shows "42 " followed by the lblLogs text.
				LogCount = filterEntries.Count.ToString() + " " + UIResources.lblLogs;
			}
		}

		private void ResetDate()
		{
			// DateFilterValue must already be set, since its Value is read here.
			var kind = (DateFilter)DateFilterValue.Value;

			if (this.StartDate != null)
			{
				// Falls back to the current time when the helper returns no start for this kind.
				this.StartDate = (BusinessHelper.GetStartDate(kind, this._logStartDate) ?? DateTime.Now).ToNSDate();
			}

			if (this.EndDate != null)
			{
				this.EndDate = (BusinessHelper.GetEndDate(kind, this._logEndDate) ?? DateTime.Now).ToNSDate();
			}

			// Custom overrides the computed bounds with the last seven days, so start is now minus
			// 7 days at the same time of day and end is now.
			if (kind == DateFilter.Custom)
			{
				this.StartDate = DateTime.Now.AddDays(-7).ToNSDate();
				this.EndDate = DateTime.Now.ToNSDate();
			}
		}

		private void DoubleClickDataGrid(object sender, EventArgs e)
		{
			// A double click runs the same handler as the view-log-entry menu item.
			_logMenu.MnuViewLogEntry.Command.Handler(sender, e);
		}

		private void RefreshData(object sender, EventArgs e)
		{
			FilterLog();
		}

		private void LogEntries_OnListChanged(ObservableList<ConnectionLogEntity> list)
		{
			// Removes every arranged object by the index range from 0 to the current count, then
			// re-adds one model wrapper for each entry in LogEntries.
			NSIndexSet set = NSIndexSet.FromNSRange(new NSRange(0, acLogEntries.ArrangedObjects().Count()));
			acLogEntries.Remove(set);
			foreach (ConnectionLogEntity entity in LogEntries)
			{
				acLogEntries.AddObject(new ConnectionLogEntityModel(entity));
			}
		}

		#endregion
	}
}
