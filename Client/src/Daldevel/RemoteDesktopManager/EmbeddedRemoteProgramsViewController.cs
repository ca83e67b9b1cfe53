/*
 * Lists the programs installed on a connection's remote host in a table, filters them by name and
 * uninstalls the chosen ones. RefreshData prepares credentials and starts _bwLoadPrograms, whose
 * DoWork stores the fetched list in _locallyListPrograms. Its completion filters that list with
 * GetSelectedRemotePrograms and publishes RemoteProgramModel wrappers through ProgramModels, which
 * the bound acPrograms array controller shows. Uninstalls run one at a time on _bwManageProgram;
 * programs confirmed while it is busy wait in _pendingUninstalls and are started one per
 * completion. Exported properties raise Will/DidChangeValue so the bindings made in AwakeFromNib
 * follow the loading and action flags, and two 250 ms timers debounce searching and control-state
 * updates.
 */
using System;
using System.ComponentModel;
using System.Linq;

using AppKit;
using Foundation;

using Client;
using Client.Controls;
using Client.Scaffolds;

using Daldevel.HelperClasses;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

using Kernel = Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{

    [Register("EmbeddedRemoteProgramsViewController")]
    public class EmbeddedRemoteProgramsViewController : BaseEmbeddedViewController
	{
		/// <summary>
		/// Fetches the program list off the UI thread; DoWork writes the result to
		/// _locallyListPrograms instead of e.Result.
		/// </summary>
		private readonly BackgroundWorker _bwLoadPrograms = new BackgroundWorker();
		/// <summary>
		/// Runs one uninstall per call; its result is a tuple of the remote command's return code
		/// and the program it was given.
		/// </summary>
		private readonly BackgroundWorker _bwManageProgram = new BackgroundWorker();
		/// <summary>
		/// Programs confirmed while _bwManageProgram is busy; each completion of that worker
		/// dequeues and starts one.
		/// </summary>
		private readonly Queue<RemoteProgram> _pendingUninstalls = new Queue<RemoteProgram>();

		/// <summary>
		/// Debounce timer: DelayedSetControlStates restarts it on every call and its Elapsed
		/// handler stops it, so SetControlStates runs once, 250 ms after the last call.
		/// </summary>
		private readonly System.Timers.Timer _tDelayedSetControlStates = new System.Timers.Timer(250);
		/// <summary>
		/// Search debounce: each SearchValue change restarts it, so filtering runs only once the
		/// value has stayed unchanged for 250 ms.
		/// </summary>
		private readonly System.Timers.Timer _tDelayedSearch = new System.Timers.Timer(250);

		/// <summary>
		/// When true, a successful uninstall reloads the whole list instead of removing the entry
		/// from the cached array.
		/// </summary>
		private bool _autoRefresh = true;
		private bool _canCloseConnection;
		private bool _caseSensitive;
		private bool _executingAction;
		private bool _hasValidSelection;
		private string _lastUpdatedTime;
		private bool _loadingPrograms;
		/// <summary>
		/// Backing field for ProgramModels, the filtered wrappers the table shows.
		/// </summary>
		private RemoteProgramModel[] _listPrograms;
		/// <summary>
		/// Unfiltered result of the last successful load; stays null until one succeeds and keeps
		/// its old value when a fetch throws.
		/// </summary>
		private RemoteProgram[] _locallyListPrograms;
		private string _locallyProgramsCount;
		private string _searchValue;
		private NSIndexSet _selectedLocallyProgramIndexes;
		private bool _supportOpen;
		private string _locallyVisiblesCount;
		/// <summary>
		/// Host passed to remote commands; Initialize falls back to the connection name when this
		/// is empty.
		/// </summary>
		private string locallyHost;
		private string locallyConnectionName;
		
		public EmbeddedRemoteProgramsViewController(nint handle) : base(handle)
		{

		}

		/// <summary>
		/// Initialize runs before RefreshData because the refresh and the loader read Connection,
		/// the credentials and locallyHost that Initialize sets.
		/// </summary>
		public EmbeddedRemoteProgramsViewController(Connection connection) : base(UIStoryboardName.EmbeddedRemoteProgramsView)
		{
			Connection = connection;
			
			this._bwLoadPrograms.WorkerSupportsCancellation = true;
			this._bwLoadPrograms.DoWork += this.AsyncLoader_DoWork;
			this._bwLoadPrograms.RunWorkerCompleted += this.BwLoadPrograms_RunWorkerCompleted;

			this._bwManageProgram.WorkerSupportsCancellation = true;
			this._bwManageProgram.DoWork += this.BwManageProgram_DoWork;
			this._bwManageProgram.RunWorkerCompleted += this.BwManageProgram_RunWorkerCompleted;
			
			this.Initialize(connection, connection.NameExpanded, connection.Host, false);
			this.RefreshData();
			
		}
		

        #region Properties

        [Outlet]
        private ActionBar abActions { get; set; }
        
        [Outlet]
		private NSArrayController acPrograms { get; set; }

		[Outlet]
		private NSTableView tvPrograms { get; set; }

		[Outlet]
		private NSMenu tvProgramsMenu { get; set; }

		/// <summary>
		/// Storyboard action for uninstalling; like the action-bar handler further down, it runs
		/// the confirmation loop through ThreadManager.Invoke.
		/// </summary>
		[Action("butUninstallProgramClick:")]
		private void ButUninstallProgramClick(NSObject sender)
        {

			ThreadManager.Invoke(this.UninstallProgram);
		}

        [Action("mnuCaseSensitiveClick:")]
        private void MnuCaseSensitiveClick(NSObject sender)
        {
            // Goes through the property setter so the list is filtered again and observers of
            // caseSensitive are notified.
            this.CaseSensitive = !CaseSensitive;
        }

        #endregion
        
        /// <summary>
        /// Disposes each outlet and sets it to null, so calling this a second time does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.acPrograms != null)
            {
                this.acPrograms.Dispose();
                this.acPrograms = null;
            }

            if (this.tvPrograms != null)
            {
                this.tvPrograms.Dispose();
                this.tvPrograms = null;
            }

            if (this.tvProgramsMenu != null)
            {
                this.tvProgramsMenu.Dispose();
                this.tvProgramsMenu = null;
            }

            if (this.abActions != null)
            {
                this.abActions.Dispose();
                this.abActions = null;
            }

        }

        #region Properties

        public bool IsSilent { get; set; } = false;

        /// <summary>
        /// Hides the base View with the storyboard's concrete view type; the cast throws if the
        /// loaded view is of another type.
        /// </summary>
        public EmbeddedRemoteProgramsView View => (EmbeddedRemoteProgramsView)base.View;

		protected string Domain { get; set; }
		
		protected System.Security.SecureString Password { get; set; }

		protected string UserName { get; set; }

		#endregion

		#region Variables
		
		/// <summary>
		/// Each exported property below brackets its field write with WillChangeValue and
		/// DidChangeValue on the exported key; the key strings must match the Export names or the
		/// bindings in AwakeFromNib stop updating.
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

				// Skips filtering while a load runs; the load's completion filters with the
				// current flag anyway.
				if (!_bwLoadPrograms.IsBusy)
                {
                    LoadDataInControls(this.GetSelectedRemotePrograms());
				}

				DidChangeValue("caseSensitive");
			}
		}

		/// <summary>
		/// Has no setter of its own, so ExecutingAction and LoadingPrograms also raise change
		/// notices for this key.
		/// </summary>
		[Export("displayCircularProgress")]
		private bool DisplayCircularProgress => LoadingPrograms || _executingAction;

		[Export("executingAction")]
		private bool ExecutingAction
        {
			get { return _executingAction; }
			set
            {
				WillChangeValue("executingAction");
				WillChangeValue("displayCircularProgress");

				this._executingAction = value;

				DidChangeValue("displayCircularProgress");
				DidChangeValue("executingAction");
			}
		}

		[Export("hasValidSelection")]
		private bool HasValidSelection
        {
			get { return _hasValidSelection; }
			set
            {
				WillChangeValue("hasValidSelection");

				_hasValidSelection = value;

				DidChangeValue("hasValidSelection");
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

		[Export("loadingPrograms")]
		private bool LoadingPrograms
        {
			get { return _loadingPrograms; }
			set
            {
				WillChangeValue("loadingPrograms");
				WillChangeValue("displayCircularProgress");

				_loadingPrograms = value;

				DidChangeValue("displayCircularProgress");
				DidChangeValue("loadingPrograms");
			}
		}

		[Export("programModels")]
		private RemoteProgramModel[] ProgramModels
        {
			get { return _listPrograms; }
			set
            {
				WillChangeValue("programModels");
				this._listPrograms = value;

				DidChangeValue("programModels");
			}
		}

        [Export("programsCount")]
        private string ProgramsCount
        {
            get { return _locallyProgramsCount; }
            set
            {
                WillChangeValue("programsCount");

                _locallyProgramsCount = value;

                DidChangeValue("programsCount");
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

				// Stop followed by Start restarts the 250 ms interval, so rapid typing delays the
				// search instead of firing it once per keystroke.
				this._tDelayedSearch.Stop();
				_tDelayedSearch.Start();

				DidChangeValue("searchValue");
			}
		}

		[Export("selectedProgramIndexes")]
		private NSIndexSet SelectedLocallyProgramIndexes
        {
			get { return _selectedLocallyProgramIndexes; }
			set
            {
				WillChangeValue("selectedProgramIndexes");

				this._selectedLocallyProgramIndexes = value;

                // Runs between the Will and Did notices, so the selection-dependent flags are
                // already updated when observers react to the new selection.
                SetControlStates();

				DidChangeValue("selectedProgramIndexes");
			}
		}

		/// <summary>
		/// Evaluated on every access, so the uninstall loop and its Count() call both read the
		/// current table selection.
		/// </summary>
		private System.Collections.Generic.IEnumerable<RemoteProgram> SelectedRemoteProgram => this.GetSelectedRemoteProgram();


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
            get { return _locallyVisiblesCount; }
            set
            {
                WillChangeValue("visiblesCount");

                _locallyVisiblesCount = value;

                DidChangeValue("visiblesCount");
            }
        }

        #endregion

        #region AwakeFromNib

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.abActions.TranslatesAutoresizingMaskIntoConstraints = false;
            
            var btnUninstallProgram = this.abActions.AddActionButton(this.ButUninstallProgramClick, NSImage.ImageNamed(NSImageName.StopProgressTemplate), UIResources.butUninstallProgram);
            // The negate transformer hides the button while loading and disables it while an
            // action runs; Cocoa ANDs "enabled" with "enabled2", so it also needs
            // hasValidSelection.
            btnUninstallProgram.Bind(new NSString("visible"), this, "loadingPrograms", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            btnUninstallProgram.Bind(new NSString("enabled"), this, "executingAction", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            btnUninstallProgram.Bind(new NSString("enabled2"), this, "hasValidSelection", ObjectHelper.NSDictionaryEmpty);
            this.abActions.AddActionButton(this.ButOpenClick, (NSImage)Properties.Resources.ConnectTemplate, UIResources.mnuOpenConnection).Bind(new NSString("visible"), this, "supportOpen", ObjectHelper.NSDictionaryEmpty);
            this.abActions.AddActionButton(this.ButCloseClick, (NSImage)Properties.Resources.DisconnectTemplate, UIResources.mnuClose).Bind(new NSString("visible"), this, "canCloseConnection", ObjectHelper.NSDictionaryEmpty);

            var btnRefreshProgram = this.abActions.AddActionButton(this.ButRefreshProgramClick, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh);
			btnRefreshProgram.Bind(new NSString("visible"), this, "loadingPrograms", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			btnRefreshProgram.Bind(new NSString("enabled"), this, "executingAction", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            // Adds the shared export entries to the table's context menu.
            TableViewExportHelper.AddTableViewExportMenus(this.tvProgramsMenu, this.tvPrograms);
            
			// Timer handlers are attached here, after the outlets they touch are connected.
			this._tDelayedSetControlStates.Elapsed += this.TDelayedSetControlStates_Elapsed;
			this._tDelayedSearch.Elapsed += this.TDelayedSearch_Elapsed;
			// The delegate refreshes control states when the context menu opens and, through the
			// debounce timer, after it closes.
			tvProgramsMenu.Delegate = new ProgramsMenuDelegate(this);

		}

		/// <summary>
		/// Requests cancellation of both workers. The loader checks CancellationPending after its
		/// fetch and marks itself cancelled, so its completion handler skips the UI update.
		/// </summary>
		public override void Disconnecting()
		{
			base.Disconnecting();

			if (this._bwLoadPrograms.IsBusy)
			{
				this._bwLoadPrograms.CancelAsync();
			}

			if (this._bwManageProgram.IsBusy)
			{
				this._bwManageProgram.CancelAsync();
			}
		}

		#endregion

		#region Methods
			
		/// <summary>
		/// Called by the load completion with the already filtered list. The empty check tests the
		/// unfiltered cache, so the credentials message appears only when the host returned no
		/// programs, not when the search matches nothing. It also sets an ascending DisplayName
		/// sort on the array controller before publishing models.
		/// </summary>
		public void InitialLoadDataInControls(RemoteProgram[] listPrograms)
        {
            if (listPrograms == null)
            {
                return;
            }

            this.ClearProgramModels();

            if (this._locallyListPrograms.Length == 0)
            {
                Kernel.UIService.ShowMessage(MsgResources.UnableToRetrieveProgramsCheckYourCredentials);
                this.SetControlStates();

                return;
            }

            this.acPrograms.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("DisplayName", true) };

			var temp = new System.Collections.Generic.List<RemoteProgramModel>();
            listPrograms.ForEach(program => temp.Add(new RemoteProgramModel(program)));
            
            this.ProgramModels = temp.ToArray();
        }

        /// <summary>
        /// Works on a prepared copy of the given connection and takes the host credentials from it.
        /// Host and name fall back to each other; for example, host "" and name "Server1" both
        /// become "Server1".
        /// </summary>
        public void Initialize(Connection connection, string connectionName, string host, bool enableServerTextBox = true)
        {
			// Reading View makes the controller load its view, checked by the cast, before the
			// outlets are used by the calls below.
			var view = this.View;

			if (connection != null)
            {
                Connection = SessionToolManager.PrepareConnection(connection.Copy(), true);

                UserName = Connection.HostUserName;
				Domain = Connection.HostDomain;
				Password = Connection.HostPassword.ToSecureString();
			}
            else
            {
                Connection = null;
			}

			this.locallyHost = host;
			this.locallyConnectionName = connectionName;

            if (string.IsNullOrEmpty(this.locallyHost))
            {
                this.locallyHost = this.locallyConnectionName;
            }

            if (string.IsNullOrEmpty(this.locallyConnectionName))
            {
                this.locallyConnectionName = this.locallyHost;
            }

			Text = UIResources.FreEmbeddedRemoteProgramsTitle + this.locallyConnectionName;

			this.ClearProgramModels();

            this.SetControlStates();
        }

        /// <summary>
        /// Unlike InitialLoadDataInControls it does no empty check and shows no message, but it
        /// updates the counts and control states; the sort set earlier on acPrograms still applies.
        /// </summary>
        public void LoadDataInControls(RemoteProgram[] listPrograms)
        {
            this.ClearProgramModels();

            var temp = new System.Collections.Generic.List<RemoteProgramModel>();
			
			listPrograms.ForEach(program => temp.Add(new RemoteProgramModel(program)));
            
            this.ProgramModels = temp.ToArray();

            this.UpdateProgramsCount();

            this.SetControlStates();

        }

        /// <summary>
        /// Prepares the connection again on every refresh and uses the prepared tool credentials
        /// when they include a user name, otherwise it keeps the ones set by Initialize. Must not
        /// run while a load is in progress, because RunWorkerAsync throws on a busy worker.
        /// </summary>
        public void RefreshData(bool @async = true)
        {
            this.Connection = SessionToolManager.PrepareConnection(this.Connection, true);

            if (!string.IsNullOrEmpty(this.Connection.Tools.PreparedUserName))
            {
                this.UserName = this.Connection.Tools.PreparedUserName;
                this.Domain = this.Connection.Tools.PreparedDomain;
                this.Password = this.Connection.Tools.PreparedPassword.ToSecureString();
            }

            this.AsyncLoader();

			// Records when the request started, not when the load finishes.
			this.RefreshLastUpdateTime();

            this.SetControlStates();

        }

        public void DelayedSetControlStates()
        {
            this._tDelayedSetControlStates.Stop();
			_tDelayedSetControlStates.Start();
		}

		public override void SetControlStates()
		{
			this.SetControlStates(false);
        }

		/// <summary>
		/// The override above passes false; true bases the flags only on the real selection and
		/// ignores a right-clicked row.
		/// </summary>
		public void SetControlStates(bool ignoreClickedRow = false)
		{
			var listSelected = this.GetSelectedRemoteProgram(ignoreClickedRow);

			// Uninstall needs exactly one target. With two rows selected the clicked row is
			// ignored, the count is 2 and the flag is false.
			this.HasValidSelection = listSelected.Count() == 1;
			this.SupportOpen = Kernel.ConnectionTypeService.SupportOpen(this.Connection.ConnectionType, this.Connection.ConnectionSubType);

			this.CanCloseConnection = ConnectionManager.CanCloseConnection(Connection);
		}

		/// <summary>
		/// Runs on a worker thread. An exception is logged and, unless IsSilent, shown with the
		/// host name; the cache then keeps its previous content.
		/// </summary>
		private void AsyncLoader_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				this._locallyListPrograms = RemoteCommandManager.Execute<RemoteProgram[], object>(Connection, RemoteCommands.RemoteProgramGetList, this.GetContext(), null);

			}
			catch (Exception ex)
			{
			    var error = LogManager.LogSilentError(ex);

			    if (!IsSilent)
			    {
				    UIManager.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, this.locallyHost) + ":\n" + ex.Message);
			    }
            }

            // Checked only after the blocking fetch, because the remote call itself cannot be
            // interrupted.
            if (this._bwLoadPrograms.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// When the first load failed the cache is null, so the table stays empty and only the
        /// spinner flag is cleared.
        /// </summary>
        private void BwLoadPrograms_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
			if (e.Cancelled)
			{
				return;
			}
			
			this.LoadingPrograms = false;

			if (this._locallyListPrograms == null)
			{
				return;
			}

			// Filters with the current search text, so text typed during the load (whose search
			// was skipped) is applied here.
			this.InitialLoadDataInControls(this.GetSelectedRemotePrograms());
			
			this.UpdateProgramsCount();

            this.SetControlStates();
        }
		
		/// <summary>
		/// The argument comes from RunWorkerAsync. An exception thrown by Execute reaches the
		/// completion handler as e.Error.
		/// </summary>
		private void BwManageProgram_DoWork(object sender, DoWorkEventArgs e)
		{
			var service = e.Argument as RemoteProgram;

			if (service == null)
			{
				return;
			}

			e.Result = Tuple.Create(RemoteCommandManager.Execute<uint, string>(Connection, RemoteCommands.RemoteProgramUninstall, this.GetContext(), service.Name), service);
		}

		/// <summary>
		/// The next queued uninstall starts before this result is handled. While programs are still
		/// queued the worker is busy again, which makes the AutoRefresh branch below fall through
		/// to local removal, so only the last completion reloads.
		/// </summary>
		private void BwManageProgram_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				return;
			}
			
			this.ExecutingAction = false;

			if (this._pendingUninstalls.Count > 0)
			{
				this.UninstallProgram(this._pendingUninstalls.Dequeue());
			}

			// After an error a warning is shown and handling stops here; uninstalls already queued
			// keep running.
			if (e.Error != null)
			{
				LogManager.LogSilentError(e.Error);
				UIManager.ShowWarningMessage(MsgResources.UnableToUninstallProgram + "\n" + e.Error.Message);
				return;
			}

			var result = e.Result as Tuple<uint, RemoteProgram>;

			if (result == null)
			{
				return;
			}
			
			// A result of 0 means success and shows nothing; other codes produce a warning naming
			// the program.
			this.DisplayMessage(result.Item1, MsgResources.UnableToUninstallProgram, result.Item2.Name);

			// With AutoRefresh the whole list is fetched again once no uninstall is running.
			// Otherwise the uninstalled entry is removed from the cached list, which depends on
			// RemoteProgram equality matching the instance that was passed to the worker.
			if (AutoRefresh && result.Item1 == 0 && !this._bwManageProgram.IsBusy)
            {
                this.RefreshData();
                return;
            }

            // Reached when AutoRefresh is off or another uninstall is already running; the table
            // is rebuilt from the trimmed cache with the current filter.
            if (result.Item1 == 0)
            {
                var tempList = this._locallyListPrograms.ToList();

                var removed = tempList.Remove(result.Item2);

                this._locallyListPrograms = tempList.ToArray();

                this.UpdateControls();
            }
        }

        private void ClearProgramModels()
        {
            this.ProgramModels = new RemoteProgramModel[0];
        }

		/// <summary>
		/// Builds a fresh context on every call, turning the stored SecureString back into a plain
		/// password for the remote command.
		/// </summary>
		private ConnectionContext GetContext()
		{
			return new ConnectionContext
            {
				HostUsername = UserName,
				HostDomain = Domain,
				HostPassword = Password.FromSecureString(),
				Host = this.locallyHost
			};
		}

        /// <summary>
        /// When fewer than two rows are selected, a right-clicked row takes precedence, so the
        /// context menu acts on that row. For example, with row 3 selected and row 5 right-clicked,
        /// only row 5's program is returned. ClickedRow indexes ArrangedObjects, which follows the
        /// displayed sort order.
        /// </summary>
        private System.Collections.Generic.IEnumerable<RemoteProgram> GetSelectedRemoteProgram(bool ignoreClickedRow = false)
        {
            var list = new System.Collections.Generic.List<RemoteProgram>();

            var items = this.acPrograms.ArrangedObjects();

            if (items == null || items.Length == 0)
            {
                return list;
            }

            if (!ignoreClickedRow)
            {
                if ((long) this.tvPrograms.ClickedRow > -1 && this.acPrograms.SelectedObjects.Length < 2)
                {
                    var temp = items[(int) this.tvPrograms.ClickedRow] as RemoteProgramModel;

                    if (temp == null)
                    {
                        return list;
                    }

                    list.Add(temp.RemoteProgram);
                    return list;
                }
            }
            
            foreach (var o in this.acPrograms.SelectedObjects)
            {
                var temp = o as RemoteProgramModel;

                if (temp == null)
                {
                    continue;
                }

                list.Add(temp.RemoteProgram);
            }
            
            return list.ToArray();
        }

        /// <summary>
        /// Keeps programs whose Name contains the search text and skips empty names. Unless
        /// CaseSensitive is set, both sides are lowercased, so "word" matches "WordPad".
        /// </summary>
        private RemoteProgram[] GetSelectedRemotePrograms()
        {
            if (this._locallyListPrograms == null)
            {
                return new RemoteProgram[0];
            }

            // A blank or whitespace-only search returns the cached array itself, not a copy.
            if (string.IsNullOrWhiteSpace(this.SearchValue))
            {
                return this._locallyListPrograms;
            }

            var list = new System.Collections.Generic.List<RemoteProgram>();

            foreach (var program in this._locallyListPrograms)
            {
                var name = program.Name;

                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }

                var searchValue = this.SearchValue;

                if (!this.CaseSensitive)
                {
                    name = name.ToLower();
                    searchValue = searchValue.ToLower();
                }

                if (name.Contains(searchValue))
                {
                    list.Add(program);
                }
            }

            return list.ToArray();
        }
        
		/// <summary>
		/// LoadingPrograms is set before the worker starts, so the bound buttons hide and the
		/// spinner shows at once.
		/// </summary>
		private void AsyncLoader()
        {
            this.LoadingPrograms = true;
            this._bwLoadPrograms.RunWorkerAsync();
        }
        
        private void UpdateProgramsCount()
        {
            if (this._locallyListPrograms == null)
            {
				this.ProgramsCount = 0 + " " + UIResources.lblPrograms;
				this.VisiblesCount = 0 + " " + UIResources.lblVisible;
				return;
			}

			// The singular label is used only for exactly one program. For example, 1 gives "1 " +
			// lblProgram, 3 gives "3 " + lblPrograms, and 0 gives "0 " + lblPrograms. The visible
			// count is the number of filtered models.
			this.ProgramsCount = this._locallyListPrograms.Length + " " + 
				(this._locallyListPrograms.Length == 1 ? UIResources.lblProgram : UIResources.lblPrograms);
			// Counts the filtered models, so this must run after ProgramModels has been replaced.
			this.VisiblesCount = this.ProgramModels.Length + " " + UIResources.lblVisible;
        }

        private void UpdateControls()
        {
            this.LoadDataInControls(this.GetSelectedRemotePrograms());
            
            this.UpdateProgramsCount();
            this.SetControlStates();
        }

		private void RefreshLastUpdateTime()
		{
			var time = DateTime.Now;

			this.LastUpdatedTime = time.ToString(FormatManager.GetTimeFormat());
		}
		
		/// <summary>
		/// 0 shows nothing and 2 shows AccessDenied; any other code, for example 5, shows
		/// UnknownError followed by " 5).". The last parameter receives the program name.
		/// </summary>
		private void DisplayMessage(uint result, string errorMsg, string groupName)
		{
			string resultMsg = null;
			
			if (result != 0)
			{
				if (result == 2)
				{
					resultMsg = MsgResources.AccessDenied;
				}
				else
				{
					resultMsg = MsgResources.UnknownError + " " + result + ").";
				}
			}
			
			if (resultMsg != null)
			{
				UIManager.ShowWarningMessage(errorMsg + "\n" + groupName + ":\n" + resultMsg);
            }
        }
        
        /// <summary>
        /// Asks about each selected program in turn. YesAll stops further prompts, NoToAll skips
        /// all remaining programs, No skips this one and Cancel ends the loop. Exceptions are only
        /// logged.
        /// </summary>
        private void UninstallProgram()
		{
            try
            {
                var action = OverrideMessageAction.None;

                foreach (var remoteProgram in this.SelectedRemoteProgram)
				{
					var tempProgram = remoteProgram;

					if (action != OverrideMessageAction.YesAll)
                    {
					    if (action == OverrideMessageAction.NoToAll)
                        {
                            continue;
                        }

					    // The last argument tells the dialog whether exactly one program is
					    // selected.
					    var vc = new ImportOverrideConfirmationMessageViewController(string.Format(MsgResources.DoYouReallyWantToUninstallX, tempProgram.Name), ImageResources.RibbonRemoteProgramLarge, this.SelectedRemoteProgram.Count() == 1);

					    DialogHelper.RunSheetForController(vc, this.View.Window);
					    action = vc.Action;

					    switch (action)
                        {
						    case OverrideMessageAction.No:
							    continue;
						    case OverrideMessageAction.Cancel:
							    return;
                        }
                    }

					// Each uninstall runs on the single _bwManageProgram worker; a program confirmed
					// while it is busy waits in _pendingUninstalls.
					this.UninstallProgram(tempProgram);
				}
			}
			catch (Exception ex)
            {
                var silent = LogManager.LogSilentError(ex);
			}
		}

        /// <summary>
        /// ExecutingAction is set even when the program is only queued, so the buttons stay
        /// disabled until the queue has drained.
        /// </summary>
        private void UninstallProgram(RemoteProgram service)
        {
            this.ExecutingAction = true;
            if (this._bwManageProgram.IsBusy)
            {
                this._pendingUninstalls.Enqueue(service);
                return;
            }

            this._bwManageProgram.RunWorkerAsync(service);
        }

        #endregion

        #region Events Handler

        /// <summary>
        /// Finds the case-sensitivity item by its title to set its checkmark, and disables every
        /// menu item while a load runs.
        /// </summary>
        [Export("validateMenuItem:")]
        private bool ValidateMenuItem(NSMenuItem item)
        {
            if (item.Title == UIResources.mnuCaseSensitive)
            {
                item.State = this.CaseSensitive ? NSCellStateValue.On : NSCellStateValue.Off;
            }

            return !this.LoadingPrograms;
        }
		
		private void ButCloseClick(object sender, EventArgs e)
		{
			if (ConnectionManager.CanCloseConnection(Connection))
            {
				ConnectionManager.CloseConnection(Connection);
			}
		}

		/// <summary>
		/// Brings an already open session to the front when possible and otherwise opens a new one
		/// in default mode.
		/// </summary>
		private void ButOpenClick(object sender, EventArgs e)
		{
			if (ConnectionManager.CanFocusConnection(Connection))
			{
				ConnectionManager.FocusConnection(Connection);
			}
			else
			{
				ConnectionManager.OpenConnection(Connection, OpenConnectionMode.Default);
			}
		}
		
		private void ButRefreshProgramClick(object sender, EventArgs e)
		{
			this.RefreshData();
		}
        
        private void ButUninstallProgramClick(object sender, EventArgs e)
		{
			ThreadManager.Invoke(this.UninstallProgram);
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so SetControlStates is run
        /// through Kernel.UIService.Invoke.
        /// </summary>
        private void TDelayedSetControlStates_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
			this._tDelayedSetControlStates.Stop();

			Kernel.UIService.Invoke(() => this.SetControlStates());
        }

        /// <summary>
        /// Skips filtering while a load runs, because the load's completion applies the current
        /// search anyway.
        /// </summary>
        private void TDelayedSearch_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this._tDelayedSearch.Stop();

            if (!this._bwLoadPrograms.IsBusy)
            {
                Kernel.UIService.Invoke(() => this.LoadDataInControls(this.GetSelectedRemotePrograms()));
            }
		}

		#endregion

		/// <summary>
		/// Holds a reference to the controller and only forwards menu open and close events to it.
		/// </summary>
		private class ProgramsMenuDelegate : NSMenuDelegate
        {
			private readonly EmbeddedRemoteProgramsViewController _parentWindow;
			public ProgramsMenuDelegate(EmbeddedRemoteProgramsViewController parentWindow)
			{
				this._parentWindow = parentWindow;
			}

			public override void MenuDidClose(NSMenu menu)
			{
				this._parentWindow.DelayedSetControlStates();
			}

			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{

			}

			public override void MenuWillOpen(NSMenu menu)
			{
				this._parentWindow.SetControlStates();
			}
		}

	}

}
