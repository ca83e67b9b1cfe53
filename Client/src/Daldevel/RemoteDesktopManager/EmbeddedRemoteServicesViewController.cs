/*
 * Lists the services of one remote host in an embedded view and lets the user start, stop or
 * restart the selected ones. The constructor calls Initialize, which sets credentials from a
 * prepared connection, then RefreshData. RefreshData runs a BackgroundWorker that fills
 * RemoteServices through RemoteCommandManager. On completion the list is filtered into
 * serviceModels, which the array controller acServices displays. Exported properties raise change
 * notifications, so the action-bar buttons bound in AwakeFromNib enable and disable themselves.
 * Two 250 ms timers debounce search filtering and control-state updates, and their Elapsed
 * handlers hand work back through Kernel.UIService.Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Timers;
using AppKit;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedRemoteServicesViewController")]
	public partial class EmbeddedRemoteServicesViewController : BaseEmbeddedViewController
	{
		#region Constants
		#endregion

		#region Variables

		bool canCloseConnection_;
		bool canStartService_;
		bool canStopService_;
		bool caseSensitive_;
		bool hasSelection_;
		string lastUpdatedTime_;
		bool loadingServices_;
		string connectionName_;
		string searchValue_;
		NSIndexSet selectedServiceIndexes_;
		string host_;
		/// <summary>
		/// The filtered models currently shown; this is a subset of RemoteServices chosen by the
		/// search text, rebuilt on each filter.
		/// </summary>
		RemoteServiceModel[] serviceModels_;
		/// <summary>
		/// Full unfiltered list from the last successful fetch, written by the worker thread. It
		/// stays null until the first fetch succeeds, and a failed fetch leaves the previous value
		/// in place.
		/// </summary>
		RemoteService[] RemoteServices;
		string servicesCount_;
		bool supportOpen_;
		string visiblesCount_;
		/// <summary>
		/// Starts true; butRestartServiceClick clears it only for the duration of StopService.
		/// </summary>
		bool autoRefresh_ = true;

		/// <summary>
		/// When true, a failed service fetch is only logged and no message is shown.
		/// </summary>
		public bool IsSilent { get; set; }

		public new EmbeddedRemoteServicesView View
		{
			get
			{
				return (EmbeddedRemoteServicesView)base.View;
			}
		}

		protected string Domain { get; set; }
		protected SecureString Password { get; set; }
		protected string UserName { get; set; }

		/// <summary>
		/// Each exported setter brackets the write with WillChangeValue/DidChangeValue so Cocoa
		/// bindings on that key see the new value.
		/// </summary>
		[Export("autoRefresh")]
		bool autoRefresh
		{
			get
			{
				return this.autoRefresh_;
			}
			set
			{
				this.WillChangeValue("autoRefresh");
				this.autoRefresh_ = value;
				this.DidChangeValue("autoRefresh");
			}
		}

		[Export("canCloseConnection")]
		bool canCloseConnection
		{
			get
			{
				return this.canCloseConnection_;
			}
			set
			{
				this.WillChangeValue("canCloseConnection");
				this.canCloseConnection_ = value;
				this.DidChangeValue("canCloseConnection");
			}
		}

		[Export("canStartService")]
		bool canStartService
		{
			get
			{
				return this.canStartService_;
			}
			set
			{
				this.WillChangeValue("canStartService");
				this.canStartService_ = value;
				this.DidChangeValue("canStartService");
			}
		}

		[Export("canStopService")]
		bool canStopService
		{
			get
			{
				return this.canStopService_;
			}
			set
			{
				this.WillChangeValue("canStopService");
				this.canStopService_ = value;
				this.DidChangeValue("canStopService");
			}
		}

		/// <summary>
		/// Re-filtering runs inside the change bracket, but only when no load is running; a running
		/// load applies the current case setting itself in its completion handler.
		/// </summary>
		[Export("caseSensitive")]
		bool caseSensitive
		{
			get
			{
				return this.caseSensitive_;
			}
			set
			{
				this.WillChangeValue("caseSensitive");
				this.caseSensitive_ = value;

				if (!this.bwLoadRemoteServices.IsBusy)
				{
					LoadDataInControls(GetFilteredServices());
				}

				this.DidChangeValue("caseSensitive");
			}
		}

		[Export("hasSelection")]
		bool hasSelection
		{
			get
			{
				return this.hasSelection_;
			}
			set
			{
				this.WillChangeValue("hasSelection");
				this.hasSelection_ = value;
				this.DidChangeValue("hasSelection");
			}
		}

		[Export("lastUpdatedTime")]
		string lastUpdatedTime
		{
			get
			{
				return this.lastUpdatedTime_;
			}
			set
			{
				this.WillChangeValue("lastUpdatedTime");
				this.lastUpdatedTime_ = value;
				this.DidChangeValue("lastUpdatedTime");
			}
		}

		[Export("loadingServices")]
		bool loadingServices
		{
			get
			{
				return this.loadingServices_;
			}
			set
			{
				this.WillChangeValue("loadingServices");
				this.loadingServices_ = value;
				this.DidChangeValue("loadingServices");
			}
		}

		/// <summary>
		/// Stop then Start restarts the 250 ms countdown, so rapid typing filters once. For
		/// example, typing three characters 100 ms apart triggers a single filter 250 ms after the
		/// last one.
		/// </summary>
		[Export("searchValue")]
		string searchValue
		{
			get
			{
				return this.searchValue_;
			}
			set
			{
				this.WillChangeValue("searchValue");
				this.searchValue_ = value;

				this.tiDelaySearch.Stop();
				this.tiDelaySearch.Start();

				this.DidChangeValue("searchValue");

			}
		}

		/// <summary>
		/// Every selection change recomputes the button-enabling flags.
		/// </summary>
		[Export("selectedServiceIndexes")]
		NSIndexSet selectedServiceIndexes
		{
			get
			{
				return this.selectedServiceIndexes_;
			}
			set
			{
				this.WillChangeValue("selectedServiceIndexes");
				this.selectedServiceIndexes_ = value;
				SetControlStates();
				this.DidChangeValue("selectedServiceIndexes");
			}
		}

		/// <summary>
		/// Evaluated anew on each access and honours a right-clicked row; StartService and
		/// StopService read it again for each prompt.
		/// </summary>
		IEnumerable<RemoteService> SelectedServices
		{
			get
			{
				return this.GetSelectedServices(false);
			}
		}

		[Export("serviceModels")]
		RemoteServiceModel[] serviceModels
		{
			get
			{
				return this.serviceModels_;
			}
			set
			{
				this.WillChangeValue("serviceModels");
				this.serviceModels_ = value;
				this.DidChangeValue("serviceModels");
			}
		}

		[Export("servicesCount")]
		string servicesCount
		{
			get
			{
				return this.servicesCount_;
			}
			set
			{
				this.WillChangeValue("servicesCount");
				this.servicesCount_ = value;
				this.DidChangeValue("servicesCount");
			}
		}

		[Export("supportOpen")]
		bool supportOpen
		{
			get
			{
				return this.supportOpen_;
			}
			set
			{
				this.WillChangeValue("supportOpen");
				this.supportOpen_ = value;
				this.DidChangeValue("supportOpen");
			}
		}

		[Export("visiblesCount")]
		string visiblesCount
		{
			get
			{
				return this.visiblesCount_;
			}
			set
			{
				this.WillChangeValue("visiblesCount");
				this.visiblesCount_ = value;
				this.DidChangeValue("visiblesCount");
			}
		}

		/// <summary>
		/// Cancellation is enabled in the constructor; DoWork only checks it after the remote call
		/// returns.
		/// </summary>
		readonly BackgroundWorker bwLoadRemoteServices = new BackgroundWorker();
		/// <summary>
		/// Both timers are used one-shot: their Elapsed handlers stop them before doing work.
		/// </summary>
		readonly System.Timers.Timer tiDelayControlStates = new System.Timers.Timer(250);
		readonly System.Timers.Timer tiDelaySearch = new System.Timers.Timer(250);

		#endregion

		#region Properties
		#endregion

		/// <summary>
		/// Native-handle constructor; it only forwards to the base.
		/// </summary>
		public EmbeddedRemoteServicesViewController(nint handle) : base(handle)
		{
		}

		public EmbeddedRemoteServicesViewController(Connection connection) : base("EmbeddedRemoteServicesView")
		{
			this.Connection = connection;

			// The worker events must be attached before RefreshData below calls RunWorkerAsync,
			// otherwise the completion handler would not run for the first load.
			this.bwLoadRemoteServices.WorkerSupportsCancellation = true;
			this.bwLoadRemoteServices.DoWork += BwLoadRemoteServices_DoWork;
			this.bwLoadRemoteServices.RunWorkerCompleted += BwLoadRemoteServices_RunWorkerCompleted;

			// Initialize replaces the Connection assigned above with a prepared copy and derives
			// the credentials that RefreshData then uses.
			this.Initialize(connection, connection.NameExpanded, connection.Host, false);
			this.RefreshData();
		}

		#region Override

		public override	void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Each action button's enabled state follows the keys bound to it. The negate
			// transformer turns loadingServices into "not loading", so these buttons stay off
			// during a fetch.
			this.abActions.TranslatesAutoresizingMaskIntoConstraints = false;

			{
				var btn = this.abActions.AddActionButton(butStartServiceClick, Daldevel.RemoteDesktopManager.Properties.Resources.PlayTemplate, Daldevel.RemoteDesktopManager.Properties.UIResources.butStartService);
				btn.Bind(new NSString("Enabled2"), this, "loadingServices", NSDictionary.FromObjectAndKey(Client.AppkitConstants.NSNegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));
				btn.Bind(new NSString("Enabled3"), this, "canStartService", ObjectHelper.NSDictionaryEmpty);
				btn.Bind(new NSString("Enabled4"), this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
			}
			{
				var btn = this.abActions.AddActionButton(butStopServiceClick, Daldevel.RemoteDesktopManager.Properties.Resources.StopServiceTemplate, Daldevel.RemoteDesktopManager.Properties.UIResources.butStopService);
				btn.Bind(new NSString("Enabled2"), this, "loadingServices", NSDictionary.FromObjectAndKey(Client.AppkitConstants.NSNegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));
				btn.Bind(new NSString("Enabled3"), this, "canStopService", ObjectHelper.NSDictionaryEmpty);
				btn.Bind(new NSString("Enabled4"), this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
			}
			{
				// Restart is bound only to loading and selection, not to canStartService or
				// canStopService.
				var btn = this.abActions.AddActionButton(butRestartServiceClick, Daldevel.RemoteDesktopManager.Properties.Resources.ResetTemplate, Daldevel.RemoteDesktopManager.Properties.UIResources.butRestartService);
				btn.Bind(new NSString("Enabled2"), this, "loadingServices", NSDictionary.FromObjectAndKey(Client.AppkitConstants.NSNegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));
				btn.Bind(new NSString("Enabled3"), this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
			}
			{
				var btn = this.abActions.AddActionButton(mnuOpenConnectionClick, Daldevel.RemoteDesktopManager.Properties.Resources.ConnectTemplate, Daldevel.RemoteDesktopManager.Properties.UIResources.mnuOpenConnection);
				btn.Bind(new NSString("Enabled2"), this, "supportOpen", ObjectHelper.NSDictionaryEmpty);
			}
			{
				var btn = this.abActions.AddActionButton(mnuCloseClick, Daldevel.RemoteDesktopManager.Properties.Resources.DisconnectTemplate, Daldevel.RemoteDesktopManager.Properties.UIResources.mnuClose);
				btn.Bind(new NSString("Enabled2"), this, "canCloseConnection", ObjectHelper.NSDictionaryEmpty);
			}
			{
				// Refresh depends only on no load running, which keeps RunWorkerAsync from being
				// called while the worker is busy.
				var btn = this.abActions.AddActionButton(butRefreshClick, NSImage.ImageNamed(NSImageName.RefreshTemplate), Daldevel.RemoteDesktopManager.Properties.UIResources.butRefresh);
				btn.Bind(new NSString("Enabled2"), this, "loadingServices", NSDictionary.FromObjectAndKey(Client.AppkitConstants.NSNegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));
			}

			Client.TableViewExportHelper.AddTableViewExportMenus(this.tvServicesMenu, this.tvServices);

			// Timer handlers are wired here rather than in the constructor.
			this.tiDelayControlStates.Elapsed += this.OnControlStateElapsed;
			this.tiDelaySearch.Elapsed += this.OnSearchElapsed;

			// The menu delegate recomputes button states when the table's context menu opens and
			// closes.
			this.tvServicesMenu.Delegate = new TvServicesMenuDelegate(this);
		}

		/// <summary>
		/// A pending load is only flagged for cancellation; the completion handler then skips all
		/// UI updates.
		/// </summary>
		public override void Disconnecting()
		{
			base.Disconnecting();

			if (this.bwLoadRemoteServices.IsBusy)
			{
				this.bwLoadRemoteServices.CancelAsync();
			}
		}

		#endregion

		#region Functions

		/// <summary>
		/// An empty result is judged by the full RemoteServices length, not by listServices. A host
		/// with no services shows the credentials message, while a filter that matches nothing just
		/// yields an empty table.
		/// </summary>
		public void InitialLoadDataInControls(RemoteService[] listServices)
		{
			if (listServices == null)
			{
				return;
			}

			ReInitRemoteServices();

			if (this.RemoteServices.Length == 0)
			{
				Kernel.UIService.ShowMessage(MsgResources.UnableToRetrieveServicesCheckYourCredentials);
				SetControlStates();
				return;
			}

			// The sort is set before the models are pushed, so the controller arranges them by
			// display name ascending.
			this.acServices.SortDescriptors = new[] { new NSSortDescriptor("DisplayName", true) };

			var list = new List<RemoteServiceModel>();
			listServices.ForEach(x => list.Add(new RemoteServiceModel(x)));

			// Push into UI the list from server
			this.serviceModels = list.ToArray();
		}

		/// <summary>
		/// Each of host and name falls back to the other when empty. For example, host "" and name
		/// "srv01" both become "srv01"; if both are empty, both stay empty.
		/// </summary>
		public void Initialize(Connection connection, string connectionName, string host, bool enableServerTextBox = true)
		{
			var view = View;

			if (connection != null)
			{
				// PrepareConnection is applied to connection.Copy(), not to the passed object, and
				// the host credentials are then read from that result.
				this.Connection = SessionToolManager.PrepareConnection(connection.Copy());
				this.UserName = this.Connection.HostUserName;
				this.Domain = this.Connection.HostDomain;
				this.Password = StringUtils.ToSecureString(this.Connection.HostPassword);
			}
			else
			{
				this.Connection = null;
			}

			this.host_ = host;
			this.connectionName_ = connectionName;
			if (string.IsNullOrEmpty(this.host_))
			{
				this.host_ = this.connectionName_;
			}
			if (string.IsNullOrEmpty(this.connectionName_))
			{
				this.connectionName_ = this.host_;
			}

			// The title is the resource prefix followed by the resolved connection name.
			this.Text = UIResources.FreEmbeddedRemoteServicesTitle + this.connectionName_;
			ReInitRemoteServices();
			this.SetControlStates();
		}

		/// <summary>
		/// Re-filter path used by search and the case toggle. It has no null check because
		/// GetFilteredServices never returns null, and it shows no message when the result is
		/// empty.
		/// </summary>
		public void LoadDataInControls(RemoteService[] listServices)
		{
			ReInitRemoteServices();

			var list = new List<RemoteServiceModel>();
			listServices.ForEach(x => list.Add(new RemoteServiceModel(x)));

			// Push into UI the list from server
			this.serviceModels = list.ToArray();

			RefreshGroupService();
			this.SetControlStates();
		}

		/// <summary>
		/// The connection is prepared again on every refresh. Prepared tool credentials, when
		/// present, override those from Initialize; otherwise the earlier ones are kept.
		/// </summary>
		public void RefreshData(bool async = true)
		{
			this.Connection = SessionToolManager.PrepareConnection(this.Connection);

			if (!string.IsNullOrEmpty(this.Connection.Tools.PreparedUserName))
			{
				this.UserName = this.Connection.Tools.PreparedUserName;
				this.Domain = this.Connection.Tools.PreparedDomain;
				this.Password = StringUtils.ToSecureString(this.Connection.Tools.PreparedPassword);
			}

			// RunWorkerAsync throws InvalidOperationException if the worker is still busy; the
			// loadingServices bindings keep Refresh, Start and Stop disabled during a load.
			StartLoadData();
			// The timestamp marks when the load started, not when it finished.
			RefreshTimeStamp();
			SetControlStates();
		}

		/// <summary>
		/// Each call restarts the 250 ms timer, so a burst of calls results in one SetControlStates
		/// on the UI thread.
		/// </summary>
		public void DelayedSetControlStates()
		{
			this.tiDelayControlStates.Stop();
			this.tiDelayControlStates.Start();
		}

		/// <summary>
		/// A call with no arguments binds to this overload, because C# prefers a candidate that
		/// needs no default value filled in. Both paths end with ignoreClickedRow false.
		/// </summary>
		public override void SetControlStates()
		{
			SetControlStates(false);
		}

		/// <summary>
		/// Start is allowed if any selected service is Stopped and Stop if any is Running. For
		/// example, a selection of {Running, Stopped} enables both, while other states contribute
		/// to neither. The code dereferences Connection here, so it must be set.
		/// </summary>
		public void SetControlStates(bool ignoreClickedRow = false)
		{
			// Enable or disable certain controls
			IEnumerable<RemoteService> selectedService = this.GetSelectedServices(ignoreClickedRow);
			this.hasSelection = selectedService.Count() > 0;

			bool start = false;
			bool stop = false;

			foreach(var x in selectedService)
			{
				if (x == null) continue;

				if (!start) start = x.State == RemoteServiceState.Stopped;
				if (!stop) stop = x.State == RemoteServiceState.Running;
			}

			this.canStartService = start;
			this.canStopService = stop;
			this.supportOpen = Kernel.ConnectionTypeService.SupportOpen(this.Connection.ConnectionType, this.Connection.ConnectionSubType);
			this.canCloseConnection = ConnectionManager.CanCloseConnection(this.Connection);
		}

		#region Async methods

		/// <summary>
		/// Runs on a worker thread. A thrown fetch leaves RemoteServices unchanged and is reported
		/// unless IsSilent.
		/// </summary>
		void BwLoadRemoteServices_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				this.RemoteServices = RemoteCommandManager.Execute<RemoteService[], object>(this.Connection, RemoteCommands.RemoteServiceGetList, this.GetConnectionContext(), null);
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				if (!this.IsSilent) UIManager.ShowMessage(String.Format(MsgResources.UnableToConnectToHostX, this.host_) + "\n" + ex.Message);
			}

			// Cancellation is noticed only after the remote call returns, and setting e.Cancel
			// makes the completion handler skip the UI update.
			if (this.bwLoadRemoteServices.CancellationPending)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// BackgroundWorker raises this on the synchronization context captured by RunWorkerAsync.
		/// The current search and case settings are applied to the fresh list here.
		/// </summary>
		void BwLoadRemoteServices_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (!e.Cancelled)
			{
				this.loadingServices = false;

				if (this.RemoteServices == null) return;

				InitialLoadDataInControls(GetFilteredServices());

				RefreshGroupService();
				this.SetControlStates();
			}
		}

		/// <summary>
		/// The case-sensitive item is found by its title to show its check mark; every item this
		/// validates is disabled while loading.
		/// </summary>
		[Export("validateMenuItem:")]
		bool ValidateMenu(NSMenuItem item)
		{
			if (item.Title == UIResources.mnuCaseSensitive)
				item.State = this.caseSensitive ? NSCellStateValue.On : NSCellStateValue.Off;

			return !this.loadingServices;
		}

		#endregion

		/// <summary>
		/// Replacing the array empties the table before new models are pushed.
		/// </summary>
		void ReInitRemoteServices()
		{
			this.serviceModels = new RemoteServiceModel[0];
		}

		/// <summary>
		/// Built for every command, converting the secure password back to a plain string for the
		/// context.
		/// </summary>
		ConnectionContext GetConnectionContext()
		{
			return new ConnectionContext
			{
				HostUsername = this.UserName,
				HostDomain = this.Domain,
				HostPassword = StringUtils.FromSecureString(this.Password),
				Host = this.host_
			};
		}

		/// <summary>
		/// With a right-clicked row and at most one selected row, the clicked row wins even when it
		/// differs from the selection. For example, with B selected, right-clicking C returns [C];
		/// with A and B selected, right-clicking C returns [A, B].
		/// </summary>
		IEnumerable<RemoteService> GetSelectedServices(bool ignoreClickedRow = false)
		{
			var list = new List<RemoteService>();
			
			var objects = acServices.ArrangedObjects();
			
			if (objects == null || objects.Length == 0)
			{
				return list;
			}

			if (!ignoreClickedRow)
			{
				if (tvServices.ClickedRow > -1)
				{
					if (acServices.SelectedObjects.Length < 2)
					{
						// ClickedRow indexes ArrangedObjects, which is the sorted and filtered
						// order, not RemoteServices.
						if (objects[tvServices.ClickedRow] is RemoteServiceModel model)
						{
							list.Add(model.RemoteService);
						}

						return list.ToArray();
					}
				}
			}

			foreach (var x in acServices.SelectedObjects)
			{
				if (x is RemoteServiceModel model)
				{
					list.Add(model.RemoteService);
				}
			}

			return list.ToArray();
		}

		#region Others

		void StartLoadData()
		{
			// The flag is set before the worker starts, so the bound buttons disable at once.
			this.loadingServices = true;
			this.bwLoadRemoteServices.RunWorkerAsync();
		}

		/// <summary>
		/// The total label is plural only above one, so 0 or 1 uses lblService and 3 uses
		/// lblServices. The visible count is the filtered model count.
		/// </summary>
		void RefreshGroupService()
		{
			if (this.RemoteServices == null)
			{
				this.servicesCount = 0 + Resources.Resources.LabelCaseCommaSeparator + UIResources.lblServices;
				this.visiblesCount = 0 + Resources.Resources.LabelCaseCommaSeparator + UIResources.lblVisible;
				return;
			}

			this.servicesCount = this.RemoteServices.Length + Resources.Resources.LabelCaseCommaSeparator +
				(this.RemoteServices.Length > 1 ? UIResources.lblServices : UIResources.lblService);

			this.visiblesCount = this.serviceModels.Length + Resources.Resources.LabelCaseCommaSeparator + UIResources.lblVisible;
		}

		void RefreshTimeStamp()
		{
			var lastRefreshTime = DateTime.Now;
			this.lastUpdatedTime = lastRefreshTime.ToString(FormatManager.GetTimeFormat(true));
		}

		/// <summary>
		/// No fetched list gives an empty array, and a blank or whitespace search returns
		/// RemoteServices itself. Otherwise a substring test on DisplayName is used: "sql" matches
		/// "MySQL Server" unless case-sensitive is on.
		/// </summary>
		RemoteService[] GetFilteredServices()
		{
			if (RemoteServices == null)
			{
				return new RemoteService[0];
			}
			if (string.IsNullOrWhiteSpace(this.searchValue_))
			{
				return this.RemoteServices;
			}

			var listSearchedServices = new List<RemoteService>();

			foreach (var service in this.RemoteServices)
			{
				string name = service.DisplayName;
				string match = this.searchValue;

				if (!this.caseSensitive)
				{
					// ToLower uses the current culture for both sides.
					name = name.ToLower();
					match = match.ToLower();
				}

				if (name.Contains(match))
				{
					listSearchedServices.Add(service);
				}
			}

			return listSearchedServices.ToArray();
		}

		/// <summary>
		/// Result 0 is silent, 2 maps to access denied, and any other value is shown in hex; for
		/// example, 1056 appears as "(0x420)". The message joins name, the quoted action argument
		/// and the reason.
		/// </summary>
		void ShowMessageIfNeeded(uint res, string name, string action)
		{
			string reason = null;

			switch (res)
			{
				case 0:
					break;
				case 2:
					reason = MsgResources.AccessDenied;
					break;
				default:
					reason = MsgResources.UnknownError + " (0x" + res.ToString("X") + ")";
					break;
			}

			if (reason != null)
			{
				UIManager.ShowWarningMessage(name + " '" + action + "' .\r\n" + reason);
			}
		}

		/// <summary>
		/// A confirmation sheet is shown per service until the user picks OverrideAll; SkipAll
		/// skips the rest and Skip skips one. Cancel returns at once, with no refresh even if
		/// earlier services started. A refresh follows only when autoRefresh is on and at least one
		/// command returned 0.
		/// </summary>
		void StartService()
		{
			try
			{
				OverrideMessageAction action = OverrideMessageAction.None;
				int count = 0;
				foreach (RemoteService remoteService in this.SelectedServices)
				{
					if (action == OverrideMessageAction.SkipAll) continue;

					if (action != OverrideMessageAction.OverrideAll)
					{
						ImportOverrideConfirmationMessageViewController frmConfirmator = new ImportOverrideConfirmationMessageViewController(string.Format(MsgResources.DoYouReallyWantToStartTheServiceX, remoteService.DisplayName), ImageResources.RibbonRemoteProcessLarge,
							this.SelectedServices.Count() == 1);
						DialogHelper.RunSheetForController(frmConfirmator, View.Window);
						action = frmConfirmator.Action;

						if (action == OverrideMessageAction.Skip) continue;
						if (action == OverrideMessageAction.Cancel) return;
					}

					// The result code comes back directly, and each service gets its own context
					// built from the current credentials.
					uint ret = RemoteCommandManager.Execute<uint, string>(this.Connection, RemoteCommands.RemoteServiceStart, this.GetConnectionContext(), remoteService.Name);
					ShowMessageIfNeeded(ret, MsgResources.UnableToStartService, remoteService.Name);

					if (ret == 0) count++;
				}

				if (this.autoRefresh && count > 0)
				{
					RefreshData();
				}
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				DialogHelper.ShowErrorMessage(MsgResources.UnableToStartService + "\n\n" + ex.Message);
			}
		}

		/// <summary>
		/// Same prompt, skip, cancel and refresh rules as StartService, issuing the stop command
		/// instead.
		/// </summary>
		void StopService()
		{
			try
			{
				OverrideMessageAction action = OverrideMessageAction.None;
				int count = 0;
				foreach (var remoteService in this.SelectedServices)
				{
					if (action == OverrideMessageAction.SkipAll) continue;

					if (action != OverrideMessageAction.OverrideAll)
					{
						ImportOverrideConfirmationMessageViewController frmConfirmator = new ImportOverrideConfirmationMessageViewController(string.Format(MsgResources.DoYouReallyWantToStopTheServiceX, remoteService.DisplayName), ImageResources.RibbonRemoteServiceLarge,
							this.SelectedServices.Count() == 1);
						DialogHelper.RunSheetForController(frmConfirmator, View.Window);
						action = frmConfirmator.Action;

						if (action == OverrideMessageAction.Skip) continue;
						if (action == OverrideMessageAction.Cancel) return;
					}

					uint ret = RemoteCommandManager.Execute<uint, string>(this.Connection, RemoteCommands.RemoteServiceStop, this.GetConnectionContext(), remoteService.Name);
					ShowMessageIfNeeded(ret, MsgResources.UnableToStopService, remoteService.Name);

					if (ret == 0) count++;
				}

				if (this.autoRefresh && count > 0)
				{
					RefreshData();
				}
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				DialogHelper.ShowErrorMessage(MsgResources.UnableToStopService + "\n\n" + ex.Message);
			}
		}

		#endregion

		#region UI methods

		partial void butCaseSensitiveClick(NSObject sender)
		{
			// Going through the property makes the toggle re-filter and notify bindings.
			this.caseSensitive = !this.caseSensitive;
		}

		partial void butRestartServiceClick(NSObject sender)
		{
			// Forwards to the EventArgs overload, which performs stop then start.
			butRestartServiceClick(sender, EventArgs.Empty);
		}

		partial void butStartServiceClick(NSObject sender)
		{
			StartService();
		}

		partial void butStopServiceClick(NSObject sender)
		{
			StopService();
		}

		#endregion

		#region Timer Event
		
		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread, so the state update is
		/// marshalled through Invoke.
		/// </summary>
		void OnControlStateElapsed(object sender, ElapsedEventArgs e)
		{
			this.tiDelayControlStates.Stop();

			Kernel.UIService.Invoke(() => SetControlStates());
		}

		void OnSearchElapsed(object sender, ElapsedEventArgs e)
		{
			this.tiDelaySearch.Stop();

			// Skipped while loading, since the completion handler filters with the current search
			// anyway.
			if (!this.bwLoadRemoteServices.IsBusy)
			{
				Kernel.UIService.Invoke(() => LoadDataInControls(GetFilteredServices()));
			}
		}

		#endregion

		#region Table View Events

		void mnuCloseClick(object sender, EventArgs e)
		{
			if (ConnectionManager.CanCloseConnection(this.Connection))
			{
				ConnectionManager.CloseConnection(this.Connection);
			}
		}

		void mnuOpenConnectionClick(object sender, EventArgs e)
		{
			// An already open session is focused instead of a second one being opened.
			if (ConnectionManager.CanFocusConnection(this.Connection))
			{
				ConnectionManager.FocusConnection(this.Connection);
			}
			else
			{
				var result = ConnectionManager.OpenConnection(this.Connection);
			}
		}

		void butRefreshClick(object sender, EventArgs e)
		{
			this.RefreshData();
		}

		void butRestartServiceClick(object sender, EventArgs e)
		{
			// Stop first without refreshing, so that a single refresh follows the start.
			bool refresh = this.autoRefresh_;
			// Writing the field rather than the property sends no change notification to bindings.
			// StopService catches its own exceptions, so the restore below always runs and
			// StartService follows even if the stop was cancelled or failed.
			this.autoRefresh_ = false;
			StopService();
			this.autoRefresh_ = refresh;
			StartService();
		}

		void butStartServiceClick(object sender, EventArgs e)
		{
			StartService();
		}

		void butStopServiceClick(object sender, EventArgs e)
		{
			StopService();
		}

		/// <summary>
		/// Keeps a reference to the controller so context-menu events can refresh its button
		/// states.
		/// </summary>
		class TvServicesMenuDelegate : NSMenuDelegate
		{
			readonly EmbeddedRemoteServicesViewController parent;

			public TvServicesMenuDelegate(EmbeddedRemoteServicesViewController parent)
			{
				this.parent = parent;
			}

			public override void MenuDidClose(NSMenu menu)
			{
				// stupidly necessary because this actually goes before the 
				// selection is actually clear
				this.parent.DelayedSetControlStates();
			}

			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{
			}

			public override void MenuWillOpen(NSMenu menu)
			{
				// Runs at once at open, when ClickedRow points at the right-clicked row, so the
				// buttons match the row the menu acts on.
				this.parent.SetControlStates();
			}
		}

		#endregion

		#endregion
	}
}
