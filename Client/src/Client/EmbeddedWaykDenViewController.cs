/*
 * Shows the machines known to the Wayk Den host of the current connection as a tree of groups and
 * machines, and lets the user open or save a Wayk connection to the selected machine. Setup builds
 * an authenticated WebClient from the stored credential. Connect, the refresh button, the search
 * string and a one-shot 30-second timer all go through RefreshData, which starts LoadData without
 * waiting for it. LoadData fetches machines and groups in parallel and hands both lists to
 * IntializeData through ThreadManager.Invoke, which rebuilds the tree controller's content.
 * Exported properties with change notification drive button state through bindings.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AppKit;
using Foundation;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.WaykDen;
using Daldevel.WaykDen;
using Daldevel.WaykDen.Credentials;
using Daldevel.WaykDen.Entities;
using System.Timers;
using Properties = Daldevel.RemoteDesktopManager.Properties;

namespace Client
{
	[Register("EmbeddedWaykDenViewController")]
	public partial class EmbeddedWaykDenViewController : BaseEmbeddedViewController
	{
		#region Constructors

		public EmbeddedWaykDenViewController (IntPtr handle) : base (handle)
		{
		}

        public EmbeddedWaykDenViewController(EmbeddedConnectionResult result)
            : base(result, "EmbeddedWaykDenView")
        {
        }

        /// <summary>
        /// This version's embedded base takes no nib and calls LoadView: the view is the nib's top view, and the
        /// nib, loaded by name, gives the outlets and AwakeFromNib.
        /// </summary>
        public override void LoadView()
        {
            base.View = new EmbeddedWaykDenView(new NSCoder());
            NSBundle.MainBundle.LoadNibNamed("EmbeddedWaykDenView", this, out _);
        }
        #endregion

        #region Property

        public new EmbeddedWaykDenView View
        {
            get { return (EmbeddedWaykDenView)base.View; }
        }

		#endregion

		#region Fields

		/// <summary>
		/// Interval is in milliseconds. AwakeFromNib turns AutoReset off, so each arming fires
		/// once, and RefreshData arms it again.
		/// </summary>
		private readonly Timer _autoRefreshTimer = new Timer(30*1000.0);

		[Export("autoRefresh")]
		private bool _autoRefresh
		{
			get
			{
				// The value lives in OptionManager.Options rather than in this controller, so the
				// getter reads it back from there.
				return OptionManager.Options.AutoRefreshWaykDenMachines;
			}
			set
			{
				WillChangeValue("autoRefresh");
				OptionManager.Options.AutoRefreshWaykDenMachines = value;
				DidChangeValue("autoRefresh");
				// The timer follows the option, as RefreshData does, so turning it on during a
				// load still arms it.
				this._autoRefreshTimer.Enabled = value;
			}
		}

		private Uri _uri
		{
			// Null when the host is not an absolute URI, for example a host name with no scheme.
			// Setup and RefreshData then return false.
			get { return Uri.TryCreate(Connection.WaykDen.Host, UriKind.Absolute, out Uri uri) ? uri : null; }
		}

        /// <summary>
        /// False while a load is running, which disables the refresh button through its canRefresh
        /// binding.
        /// </summary>
        private bool _canRefreshValue;

        [Export("canRefresh")]
		private bool _canRefresh
		{
			get { return _canRefreshValue; }
			set
            {
                WillChangeValue("canRefresh");
                _canRefreshValue = value;
                DidChangeValue("canRefresh");
            }
        }

        private string _searchString;

        [Export ("searchString")]
        private string SearchString
        {
            get { return _searchString; }
            set
            {
                WillChangeValue("searchString");
                _searchString = value;
                DidChangeValue("searchString");

                // Each change fetches both lists from the server again. The text filter is applied
                // afterwards in IntializeData.
                bool ignored = RefreshData();
            }
        }

        private bool _selectedIsMachineValue;

        [Export ("selectedIsMachine")]
        private bool _selectedIsMachine
        {
            get { return _selectedIsMachineValue; }
            set
            {
                WillChangeValue("selectedIsMachine");
                _selectedIsMachineValue = value;
                DidChangeValue("selectedIsMachine");
            }
        }

        /// <summary>
        /// Set only by a successful Setup and cleared by Disconnecting. Connect and RefreshData
        /// return false while it is null.
        /// </summary>
        WebClient client;

        #endregion

        #region Methods

        public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            actionBar.TranslatesAutoresizingMaskIntoConstraints = false;

			var button = actionBar.AddActionButton(this, new ObjCRuntime.Selector("Launch:"), Properties.Resources.WaykTemplate, Properties.UIResources.butAdd);
			// Launch is enabled only while the first selected node is a machine rather than a
			// group.
			button.Bind("enabled", this, "selectedIsMachine", null);
			button.Bind("value", this, "canRefresh", null);

            var autoRefreshButton = actionBar.AddActionButton((s, e) => { bool ignored = RefreshData(); }, NSImage.ImageNamed(NSImageName.RefreshTemplate), Properties.UIResources.butRefresh);
            autoRefreshButton.Bind("enabled", this, "canRefresh", null);

            // Recomputes selectedIsMachine on every selection change. With an empty selection or a
            // group selected, it becomes false.
            ObservingHandler.StartObserving(tcMachinesTree, "selection", NSKeyValueObservingOptions.New, () =>
            {
                EmbeddedWaykDenViewController.WaykDenMachineViewModel model = null;
                if (tcMachinesTree.SelectedObjects.Length > 0)
                {
                    model = tcMachinesTree.SelectedObjects[0] as EmbeddedWaykDenViewController.WaykDenMachineViewModel;
                }
                _selectedIsMachine = (model != null) && !model.IsGroup;
            });

            // Elapsed may run off the main thread. RefreshData sets Enabled again from the option,
            // so the next tick comes 30 seconds after the last refresh started.
            _autoRefreshTimer.AutoReset = false;
            _autoRefreshTimer.Elapsed += delegate { bool ignored = RefreshData(); };
			_autoRefreshTimer.Enabled = _autoRefresh;
		}

		public override bool Connect()
		{
            if(client == null)
            {
                return false;
            }

            return RefreshData();
		}

        [Export("menu:willHighlightItem:")]
        public void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
        {
        }

        [Export("menuWillOpen:")]
        public void MenuWillOpen(NSMenu menu)
        {
            // ClickedRow is negative when the right-click is not on a row. Selecting the clicked
            // row makes Launch and NewEntry, which read the tree selection, act on it.
            nint rowIndex = ovMachines.ClickedRow;
            if (rowIndex >= 0)
            {
                ovMachines.SelectRow(rowIndex, false);
            }
        }

        public override void Disconnecting()
        {
            // Later timer ticks or refreshes find a null client and return false instead of
            // loading.
            if (client != null)
            {
                client.Dispose();
                client = null;
            }
            base.Disconnecting();
        }

        public bool RefreshData()
		{
            if(_uri == null || client == null)
            {
                return false;
            }

            // LoadData is not awaited, so true means a load was started, not that it succeeded.
            var ignored = LoadData();
			_autoRefreshTimer.Enabled = _autoRefresh;

			return true;
		}

		public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
		{
			if (_uri == null) return false;

			try
			{
				// Init runs through ThreadManager.Invoke before IsAuthenticated is checked. Any
				// failure, including a rejected login, ends in the same error message and a false
				// result.
				var credential = WaykDenManager.GetCredential(this.Connection.ID);
                Daldevel.RemoteDesktopManager.Managers.ThreadManager.Invoke(() => { credential.Init(this._uri); }, false, false);

				if (!credential.IsAuthenticated)
                {
					throw new Exception(); // throw into catch below to use same error message
                }

				client = new WebClient(credential);
			}
			catch (Exception ex)
			{
				LogManager.LogDebug(ex.Message);
				var ignored = Kernel.UIService.ShowErrorMessage(Properties.MsgResources.UnableToConnectToWaykDenServer);
				return false;
			}

			// The base setup is reached only once client has been created.
			return base.Setup(connection, openConnectionMode);
		}

		void IntializeData(List<MachineGroup> groupEntities, List<Machine> machineEntities)
		{
            if (groupEntities != null)
            {
                // Content is cleared only when groups arrived. If the group fetch failed, the
                // previous tree stays as it was.
                tcMachinesTree.Content = new NSMutableArray();
				if (!string.IsNullOrEmpty(this.SearchString) && machineEntities != null)
				{
					// Case-insensitive substring match on the name: a search of "lab" keeps
					// "Lab-01" and drops "web".
					machineEntities = machineEntities.Where(machineEntity => machineEntity.Name.ToLower().Contains(SearchString.ToLower())).ToList();
                }
                foreach (MachineGroup entity in groupEntities)
                {
					var cur = entity;
					WaykDenMachineViewModel groupModel = new WaykDenMachineViewModel(cur);

					// A group is added only if at least one remaining machine has its Id. If the
					// machine fetch failed, the cleared tree stays empty. Machines whose GroupId
					// matches no group never appear.
					if (machineEntities != null && machineEntities.Count > 0)
					{
						var children = machineEntities.Where(me => me.GroupId == cur.Id).ToArray();
						groupModel.AppendChildren(children);

						if (groupModel.Count > 0)
						{
							tcMachinesTree.AddObject(groupModel);
						}
					}
                }
                ovMachines.ExpandAll();
            }
			// Re-enables refresh once the load has finished, even when the tree was not rebuilt.
			_canRefresh = true;
		}

		/// <summary>
		/// Returns null unless the first selected node is a machine. newEntry chooses between a
		/// regular instance, which is saved, and a dynamic one, which is only opened.
		/// </summary>
		Connection GetConnection(bool newEntry)
		{
			Machine machine = null;
			if(tcMachinesTree.SelectedObjects.Length > 0)
			{
				if(tcMachinesTree.SelectedObjects[0] is WaykDenMachineViewModel model)
				{
					if (!model.IsGroup) {
						machine = model.Machine;
					}
				}
			}

			if(machine == null) return null;

			Connection item;
			
            if(newEntry)
			{
				item = ConnectionManager.CreateConnectionInstance(ConnectionType.Wayk);
			}
			else
			{
				item = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.Wayk);
			}

			item.Name = machine.Name;
			item.OpenEmbedded = true;
			// The new connection targets the machine by its Den ID, goes through this connection's
			// Den host, and records this connection's ID to link the two.
			item.Wayk.Host = machine.DenId;
			item.Wayk.UseWaykDen = true;
			item.Wayk.WaykAuthenticationMode = Daldevel.RemoteDesktopManager.WaykAuthenticationMode.Basic;
			item.Wayk.PreferredAuthType = Daldevel.Hub.Interoperability.Common.WaykAuthType.Default;
			item.Wayk.DenAddress = Connection.WaykDen.Host;
			item.Wayk.WaykDenConnectionId = Connection.ID.ToString();

			return item;
		}

		private async Task<bool> LoadData()
		{
            // Refresh is disabled before the fetches start. IntializeData turns it back on when
            // the load ends.
            ThreadManager.Invoke(() => { this._canRefresh = false; }, false, false);

            var taskMachines = this.GetMachines();
			var taskGroups = this.GetMachineGroups();

			// WhenAll rethrows only one fault. Catching it here lets each task's own status and
			// exception be checked below.
			try
			{
                await Task.WhenAll(taskMachines, taskGroups);
			}
			catch
            {
            }
            if (taskGroups.IsFaulted)
            {
                var ignored = LogManager.LogDebugErrorWithoutErrorHandling(taskGroups.Exception);
            }
            if (taskMachines.IsFaulted)
            {
                var ignored = LogManager.LogSilentError(taskMachines.Exception);
            }

			// A faulted task yields null instead of throwing when its Result is read.
			var machines = taskMachines.Status == TaskStatus.RanToCompletion ? taskMachines.Result : null;
			var groups = taskGroups.Status == TaskStatus.RanToCompletion ? taskGroups.Result : null;

            // Only a machine fetch failure is reported to the user. A group failure is just
            // logged, and the old tree is kept.
            if (taskMachines.IsFaulted)
            {
                Kernel.UIService.ShowMessage(Properties.MsgResources.UnableToConnectToWaykDenServer);
            }

            ThreadManager.Invoke(() => 
			{
				IntializeData(groups, machines);
			}, false, false);

			// Success depends on the machine fetch alone.
			return taskMachines.Status == TaskStatus.RanToCompletion;
		}

		private async Task<List<MachineGroup>> GetMachineGroups()
        {
			var groupEntities = await this.client.GetMachineGroups();
			return groupEntities.Select(ce => new MachineGroup(ce.Id, ce.Name)).ToList();
        }

		private async Task<List<Machine>> GetMachines()
		{
			var serverEntities = await this.client.GetServers();
			return serverEntities.Select(ce => new Machine(
                ce.Id,
                ce.MachineName,
                ce.DisplayName,
                ce.UserAgent,
                ce.DenId,
                ce.GroupId,
                ce.ConnectionState == ConnectionState.Connected,
                ce.LastSeen
            )).ToList();
		}

		#endregion

        /// <summary>
        /// Tree node for either a group or a machine, depending on which constructor built it. The
        /// exported keys are read by the tree controller and the outline view bindings.
        /// </summary>
        class WaykDenMachineViewModel : NSObject
        {
			#region Constructors

            public WaykDenMachineViewModel(MachineGroup machineGroup)
            {
                IsGroup = true;
                _machineGroup = machineGroup;
				_name = machineGroup.Name;
            }

            public WaykDenMachineViewModel(Machine machine)
            {
                IsGroup = false;
                _machine = machine;
				_name = machine.Name;
            }

			#endregion

			#region Export Properties

			[Export("count")] public int Count => _children.Count();

			[Export("children")] WaykDenMachineViewModel[] Children => _children.ToArray();

			[Export("image")] NSImage Image => _machineGroup != null ? ImageResources.GroupFolderSmall : ImageResources.StatusWaykDenMachineSmall;

			[Export("lastSeen")] string LastSeenStr => _machine != null ? _machine.LastSeen.ToShortDateString() : string.Empty;

			/// <summary>
			/// A machine node is always a leaf. A group node is a leaf only while it has no
			/// children.
			/// </summary>
			[Export("leaf")] bool IsLeaf => _machineGroup != null ? _children.Count == 0 : true;

			[Export("name")] string Name => _name;

			[Export("oS")] string OS => _machine != null ? _machine.OS : string.Empty;

			/// <summary>
			/// Empty for group nodes. For machine nodes, Connected picks the connected or
			/// disconnected label.
			/// </summary>
			[Export("state")] string State => _machine != null ? (_machine.Connected == false ? Properties.UIResources.lblDisconnected : Properties.UIResources.lblConnected) : string.Empty;

			[Export("targetID")] string TargetID => _machine != null ? _machine.DenId : string.Empty;

			[Export("version")] string Version => _machine != null ? _machine.Version : string.Empty;

			#endregion

			#region Properties

			private readonly MachineGroup _machineGroup;
			private readonly Machine _machine;
			private readonly string _name;
			private readonly List<WaykDenMachineViewModel> _children = new List<WaykDenMachineViewModel>();

			public bool IsGroup { get; private set; }

			public Machine Machine => _machine;

			#endregion

			/// <summary>
			/// Does nothing on a machine node, so only group nodes ever gain children, and the tree
			/// is two levels deep.
			/// </summary>
			public void AppendChildren(Machine[] machines)
			{
				if (_machineGroup != null)
				{
					foreach (var machine in machines)
					{
						_children.Add(new WaykDenMachineViewModel(machine));
					}
				}
			}
		}
	}
}
