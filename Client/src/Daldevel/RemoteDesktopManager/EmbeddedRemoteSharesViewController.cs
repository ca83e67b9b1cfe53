/*
 * Shows the network shares of one connection's remote host in an AppKit table, filters them by
 * name, and lets the user create, stop or open shares. A BackgroundWorker fetches the full share
 * list through RemoteCommandManager into _remoteShares. Its completion handler then builds the
 * filtered RemoteShareModel array, which the nib's array controller and action-bar buttons observe
 * through the exported key-value properties. Two 250 ms timers debounce search typing and
 * post-menu state updates, and each hands its work back through Kernel.UIService.Invoke. The
 * credentials set by Initialize or RefreshData are copied into a fresh ConnectionContext for every
 * remote command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Timers;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using AppKit;
using System.Windows.Forms;
using CoreGraphics;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;



namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The Register attribute exposes the class to the Objective-C runtime under this name, so the
    /// nib can refer to it.
    /// </summary>
    [Foundation.Register("EmbeddedRemoteSharesViewController")]
    public class EmbeddedRemoteSharesViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Each private field below backs an exported key-value property of the same meaning;
        /// change these through the Export properties so bindings are notified.
        /// </summary>
        private bool _canCloseConnection;
        private bool _caseSensitive;
        private bool _hasSelection;
        private bool _hasSingleSelection;
        /// <summary>
        /// Holds the formatted local time at which the last download was started, not when it
        /// finished.
        /// </summary>
        private string _lastUpdatedTime;
        private bool _loadingShares;
        private string _connectionName;
        private string _searchValue;
        /// <summary>
        /// Selection pushed in by the table binding; setting it recomputes the enabled state of the
        /// buttons.
        /// </summary>
        private NSIndexSet _selectedShareIndexes;
        private string _host;
        /// <summary>
        /// Rows currently shown, built from the filtered list; Reset keeps this non-null by
        /// assigning an empty array.
        /// </summary>
        private RemoteShareModel[] _shareModels;
        /// <summary>
        /// Full unfiltered result of the last successful download; null until one succeeds, and
        /// left unchanged when a later download throws.
        /// </summary>
        private RemoteShare[] _remoteShares;
        private string _sharesCount;
        private bool _supportOpen;
        private string _visiblesCount;
        private readonly BackgroundWorker _shareListDownloader = new BackgroundWorker();
        /// <summary>
        /// Both timers are restarted on each trigger and stopped in their Elapsed handlers, so a
        /// burst of triggers gives a single callback 250 ms after the last one.
        /// </summary>
        private readonly System.Timers.Timer _delayedControlUpdate = new System.Timers.Timer(250);
        private readonly System.Timers.Timer _delayedReload = new System.Timers.Timer(250);
        /// <summary>
        /// When true, a successful create or delete starts a new download.
        /// </summary>
        private bool _autoRefresh = true;

        /// <summary>
        /// Used by the runtime to wrap an existing native object; it does none of the worker wiring
        /// or loading that the other constructor does.
        /// </summary>
        public EmbeddedRemoteSharesViewController(nint handle) : base(handle)
        {
        }

        /// <summary>
        /// The worker handlers are attached before RefreshData starts the first download, because
        /// starting it without them would drop the result.
        /// </summary>
        public EmbeddedRemoteSharesViewController(Connection connection) : base("EmbeddedRemoteSharesView")
        {
            Connection = connection;
            _shareListDownloader.WorkerSupportsCancellation = true;
            _shareListDownloader.DoWork += _shareListDownloader_DoWork;
            _shareListDownloader.RunWorkerCompleted += _shareListDownloader_RunWorkerCompleted;
            // Initialize replaces Connection with a prepared copy and loads credentials from its
            // host fields; false is passed for enableServerTextBox.
            Initialize(connection, connection.NameExpanded, connection.Host, false);
            RefreshData(true);
        }

        [Outlet]
        private ActionBar abActions { get; set; }

        [Outlet]
        private NSArrayController acShares { get; set; }

        [Outlet]
        private NSTableView tvShares { get; set; }

        [Outlet]
        private NSMenu tvSharesMenu { get; set; }

        /// <summary>
        /// Nib actions for the buttons and menu items; each delegates to the same method as the
        /// matching action-bar handler.
        /// </summary>
        [Action("butCreateNewShareClick:")]
        private void butCreateNewShareClick(NSObject sender)
        {
            CreateNewShare();
        }

        [Action("butDeleteShareClick:")]
        private void butDeleteShareClick(NSObject sender)
        {
            DeleteShares();
        }

        [Action("butOpenShareClick:")]
        private void butOpenShareClick(NSObject sender)
        {
            OpenShare();
        }

        [Action("mnuCaseSensitiveClick:")]
        private void mnuCaseSensitiveClick(NSObject sender)
        {
            // The caseSensitive setter re-filters the table immediately, so toggling the menu item
            // changes the visible rows without a download.
            ExportCaseSensitive = !ExportCaseSensitive;
        }

        /// <summary>
        /// Disposes each outlet that is set and nulls it; after this, any method that touches
        /// acShares or tvShares can no longer run.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acShares != null)
            {
                acShares.Dispose();
                acShares = null;
            }

            if (tvShares != null)
            {
                tvShares.Dispose();
                tvShares = null;
            }

            if (tvSharesMenu != null)
            {
                tvSharesMenu.Dispose();
                tvSharesMenu = null;
            }

            if (abActions != null)
            {
                abActions.Dispose();
                abActions = null;
            }
        }

        /// <summary>
        /// When true, a failed download is only logged and no message is shown.
        /// </summary>
        public bool IsSilent { get; set; }

        public EmbeddedRemoteSharesView View => (EmbeddedRemoteSharesView)base.View;

        protected string Domain { get; set; }

        /// <summary>
        /// Kept as a SecureString and converted back to plain text each time a command context or
        /// an smb URL is built.
        /// </summary>
        protected SecureString Password { get; set; }

        protected string UserName { get; set; }

        /// <summary>
        /// Each exported property brackets its assignment with WillChangeValue and DidChangeValue
        /// so that key-value observers and bindings re-read the key.
        /// </summary>
        [Export("autoRefresh")]
        private bool ExportAutoRefresh
        {
            get => _autoRefresh;
            set
            {
                WillChangeValue("autoRefresh");
                _autoRefresh = value;
                DidChangeValue("autoRefresh");
            }
        }

        [Export("canCloseConnection")]
        private bool ExportCanCloseConnection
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
        private bool ExportCaseSensitive
        {
            get => _caseSensitive;
            set
            {
                WillChangeValue("caseSensitive");
                _caseSensitive = value;

                // While a download runs the list is not rebuilt here; the completion handler
                // applies the current filter when it finishes.
                if (!_shareListDownloader.IsBusy)
                    LoadDataInControls(GetFilteredRemoteShares());

                DidChangeValue("caseSensitive");
            }
        }

        [Export("hasSelection")]
        private bool ExportHasSelection
        {
            get => _hasSelection;
            set
            {
                WillChangeValue("hasSelection");
                _hasSelection = value;
                DidChangeValue("hasSelection");
            }
        }

        [Export("hasSingleSelection")]
        private bool ExportHasSingleSelection
        {
            get => _hasSingleSelection;
            set
            {
                WillChangeValue("hasSingleSelection");
                _hasSingleSelection = value;
                DidChangeValue("hasSingleSelection");
            }
        }

        [Export("lastUpdatedTime")]
        private string ExportLastUpdatedTime
        {
            get => _lastUpdatedTime;
            set
            {
                WillChangeValue("lastUpdatedTime");
                _lastUpdatedTime = value;
                DidChangeValue("lastUpdatedTime");
            }
        }

        [Export("loadingShares")]
        private bool ExportLoadingShares
        {
            get => _loadingShares;
            set
            {
                WillChangeValue("loadingShares");
                // Also announces a change to the canFilter key, so anything bound to it re-reads
                // it whenever loading starts or stops.
                WillChangeValue("canFilter");
                _loadingShares = value;
                DidChangeValue("canFilter");
                DidChangeValue("loadingShares");
            }
        }

        [Export("searchValue")]
        private string ExportSearchValue
        {
            get => _searchValue;
            set
            {
                WillChangeValue("searchValue");
                _searchValue = value;
                // Restarting the timer debounces typing: typing three characters 100 ms apart
                // triggers one reload 250 ms after the last keystroke.
                _delayedReload.Stop();
                _delayedReload.Start();
                DidChangeValue("searchValue");
            }
        }

        [Export("selectedShareIndexes")]
        private NSIndexSet ExportSelectedShareIndexes
        {
            get => _selectedShareIndexes;
            set
            {
                WillChangeValue("selectedShareIndexes");
                _selectedShareIndexes = value;
                SetControlStates();
                DidChangeValue("selectedShareIndexes");
            }
        }

        /// <summary>
        /// Recomputed on every access from the table and the array controller, so each enumeration
        /// or Count() reads the current selection again.
        /// </summary>
        private IEnumerable<RemoteShare> _selectedRemoteShares => GetSelectedRemoteShares();

        [Export("shareModels")]
        private RemoteShareModel[] ExportShareModels
        {
            get => _shareModels;
            set
            {
                WillChangeValue("shareModels");
                _shareModels = value;
                DidChangeValue("shareModels");
            }
        }

        [Export("sharesCount")]
        private string ExportSharesCount
        {
            get => _sharesCount;
            set
            {
                WillChangeValue("sharesCount");
                _sharesCount = value;
                DidChangeValue("sharesCount");
            }
        }

        [Export("supportOpen")]
        private bool ExportSupportOpen
        {
            get => _supportOpen;
            set
            {
                WillChangeValue("supportOpen");
                _supportOpen = value;
                DidChangeValue("supportOpen");
            }
        }

        [Export("visiblesCount")]
        private string ExportVisiblesCount
        {
            get => _visiblesCount;
            set
            {
                WillChangeValue("visiblesCount");
                _visiblesCount = value;
                DidChangeValue("visiblesCount");
            }
        }

        /// <summary>
        /// Builds the action-bar buttons and binds their hidden and enabled states to the exported
        /// keys, so later property changes update them without explicit calls.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            abActions.TranslatesAutoresizingMaskIntoConstraints = false;
            // The hidden binding goes through the negate transformer, so this button's hidden
            // value is the opposite of loadingShares; the delete, open and refresh buttons use the
            // same binding.
            abActions.AddActionButton(butCreateNewShareClick, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butCreateNewShare)
                .Bind(new NSString("hidden"), this, "loadingShares", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            var deleteButton = abActions.AddActionButton(butDeleteShareClick, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butDeleteShare);
            deleteButton.Bind(new NSString("hidden"), this, "loadingShares", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            deleteButton.Bind(new NSString("enabled"), this, "hasSelection", ObjectHelper.NSDictionaryEmpty);

            var openButton = abActions.AddActionButton(butOpenShareClick, Resources.RemoteShareTemplate, UIResources.butOpenInFinder);
            openButton.Bind(new NSString("hidden"), this, "loadingShares", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            openButton.Bind(new NSString("enabled"), this, "hasSingleSelection", ObjectHelper.NSDictionaryEmpty);

            // Unlike the loading-bound buttons, the open and close buttons bind hidden directly to
            // supportOpen and canCloseConnection, with no transformer.
            abActions.AddActionButton(mnuOpenConnectionClick, Resources.ConnectTemplate, UIResources.mnuOpenConnection)
                .Bind(new NSString("hidden"), this, "supportOpen", ObjectHelper.NSDictionaryEmpty);

            abActions.AddActionButton(mnuCloseClick, Resources.DisconnectTemplate, UIResources.mnuClose)
                .Bind(new NSString("hidden"), this, "canCloseConnection", ObjectHelper.NSDictionaryEmpty);

            abActions.AddActionButton(butRefreshClick, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh)
                .Bind(new NSString("hidden"), this, "loadingShares", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));


            TableViewExportHelper.AddTableViewExportMenus(tvSharesMenu, tvShares);

            // Timer handlers are attached only here, so the debounced reload and state update do
            // nothing until the nib has loaded.
            _delayedControlUpdate.Elapsed += DelayedControlUpdateOnElapsed;
            _delayedReload.Elapsed += _delayedReload_Elapsed;

            // Opening the context menu recomputes states with the clicked row taken into account;
            // closing it schedules a recomputation through the 250 ms timer instead of running it
            // during the close.
            tvSharesMenu.Delegate = new SharesMenuDelegate(this);
        }

        /// <summary>
        /// Menu delegate that forwards open and close events of the table's context menu to the
        /// owning controller.
        /// </summary>
        private class SharesMenuDelegate : NSMenuDelegate
        {
            private readonly EmbeddedRemoteSharesViewController controller;

            public SharesMenuDelegate(EmbeddedRemoteSharesViewController controller)
            {
                this.controller = controller;
            }

            public override void MenuDidClose(NSMenu menu)
            {
                controller.DelayedSetControlStates();
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
                
            }

            public override void MenuWillOpen(NSMenu menu)
            {
                controller.SetControlStates();
            }
        }

        /// <summary>
        /// CancelAsync only raises CancellationPending; the remote call already in progress is not
        /// interrupted, but its result is discarded by the completion handler.
        /// </summary>
        public override void Disconnecting()
        {
            base.Disconnecting();

            if (_shareListDownloader.IsBusy)
                _shareListDownloader.CancelAsync();
        }

        /// <summary>
        /// Fills the table after a download: a null list is ignored, and otherwise rows are
        /// cleared, sorted by Name ascending and rebuilt from listShares.
        /// </summary>
        public void InitialLoadDataInControls(RemoteShare[] listShares)
        {
            if (listShares == null)
                return;

            Reset();

            // The emptiness test uses the full downloaded list, not listShares, so a search that
            // matches nothing gives an empty table with no credentials message.
            if (_remoteShares.Length == 0)
            {
                Kernel.UIService.ShowMessage(MsgResources.UnableToRetrieveSharesCheckYourCredentials);
                SetControlStates();
                return;
            }

            acShares.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("Name", true) };
            var shareModels = new List<RemoteShareModel>();

            listShares.ForEach(s =>
            {
                shareModels.Add(new RemoteShareModel(s));
            });

            ExportShareModels = shareModels.ToArray();
        }

        /// <summary>
        /// Stores a prepared copy of the connection and its host credentials, then resolves the
        /// host and display name from each other.
        /// </summary>
        public void Initialize(Connection connection, string connectionName, string host, bool enableServerTextBox = true)
        {
            // Reads View before any outlet is touched; on an NSViewController this loads the nib,
            // so acShares and tvShares exist when Reset and SetControlStates run.
            var preView = View;

            if (connection != null)
            {
                Connection = SessionToolManager.PrepareConnection(connection.Copy(null), true);
                UserName = Connection.HostUserName;
                Domain = Connection.HostDomain;
                Password = StringUtils.ToSecureString(Connection.HostPassword);
                
            }
            else
            {
                Connection = null;
            }

            _host = host;
            _connectionName = connectionName;

            // Each of host and name falls back to the other: host "" with name "Srv1" gives _host
            // "Srv1"; if both are empty, both stay empty.
            if (string.IsNullOrEmpty(_host))
                _host = _connectionName;

            if (string.IsNullOrEmpty(_connectionName))
                _connectionName = _host;

            Text = UIResources.FreEmbeddedRemoteSharesTitle + _connectionName;

            Reset();
            SetControlStates();
        }

        /// <summary>
        /// Rebuilds the rows from an already filtered list without touching the sort descriptors,
        /// then refreshes the counts and button states; callers pass GetFilteredRemoteShares, which
        /// never returns null.
        /// </summary>
        public void LoadDataInControls(RemoteShare[] listShares)
        {
            Reset();
            var shareModels = new List<RemoteShareModel>();
            listShares.ForEach(s =>
            {
                shareModels.Add(new RemoteShareModel(s));
            });

            ExportShareModels = shareModels.ToArray();
            
            UpdateCounts();

            SetControlStates();
        }

        /// <summary>
        /// Re-prepares the connection and prefers the tool-prepared credentials when a prepared
        /// user name exists; otherwise the credentials from Initialize stay in use.
        /// </summary>
        public void RefreshData(bool async = true)
        {
            Connection = SessionToolManager.PrepareConnection(Connection, true);

            if (!String.IsNullOrEmpty(Connection.Tools.PreparedUserName))
            {
                UserName = Connection.Tools.PreparedUserName;
                Domain = Connection.Tools.PreparedDomain;
                Password = StringUtils.ToSecureString(Connection.Tools.PreparedPassword);
            }

            // RunWorkerAsync throws if the worker is still busy, so this must not be reached while
            // a download is in progress.
            StartBackgroundFilesDownload();

            // The refresh time is stamped when the request starts, before any result arrives.
            UpdateLastRefreshTime();

            SetControlStates();
        }

        /// <summary>
        /// Restarting the timer collapses repeated calls into one SetControlStates on the UI thread
        /// 250 ms after the last call.
        /// </summary>
        public void DelayedSetControlStates()
        {
            _delayedControlUpdate.Stop();
            _delayedControlUpdate.Start();
        }

        public override void SetControlStates()
        {
            SetControlStates(false);
        }

        /// <summary>
        /// Derives the selection flags from GetSelectedRemoteShares, so a right-clicked row counts
        /// as the selection unless ignoreClickedRow is true.
        /// </summary>
        public void SetControlStates(bool ignoreClickedRow = false)
        {
            var remoteShares = GetSelectedRemoteShares(ignoreClickedRow);
            ExportHasSelection = remoteShares.Count() > 0;
            ExportHasSingleSelection = remoteShares.Count() == 1;
            ExportSupportOpen = Kernel.ConnectionTypeService.SupportOpen(Connection.ConnectionType, Connection.ConnectionSubType);
            ExportCanCloseConnection = ConnectionManager.CanCloseConnection(Connection);
        }

        /// <summary>
        /// Runs on a worker thread. On failure the error is logged, _remoteShares keeps its
        /// previous value, and a message naming the host is shown unless IsSilent is set.
        /// </summary>
        private void _shareListDownloader_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                _remoteShares = RemoteCommandManager.Execute<RemoteShare[], object>(Connection, RemoteCommands.RemoteShareGetList, CreateConnectionShareContext(), null);
            }
            catch (Exception ex)
            {
                bool handled = LogManager.LogSilentError(ex, true);

                if (!IsSilent)
                    UIManager.ShowMessage($"{string.Format(MsgResources.UnableToConnectToHostX, _host)} (GetRemotesActionsForItem): {ex.Message}");
            }

            // Marking the event as cancelled makes the completion handler skip all UI updates.
            if (_shareListDownloader.CancellationPending)
                e.Cancel = true;
        }

        /// <summary>
        /// BackgroundWorker raises this on the context that called RunWorkerAsync. After a
        /// cancelled run, loadingShares stays true because nothing here resets it.
        /// </summary>
        private void _shareListDownloader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                ExportLoadingShares = false;

                // If no download has ever succeeded, only the loading flag is cleared and the
                // table stays as it was.
                if (_remoteShares == null)
                    return;

                InitialLoadDataInControls(GetFilteredRemoteShares());
                UpdateCounts();
                SetControlStates();

            }
        }

        private void Reset()
        {
            ExportShareModels = new RemoteShareModel[0];
        }

        private void butCreateNewShareClick(object sender, EventArgs e)
        {
            CreateNewShare();
        }

        /// <summary>
        /// Shows the share-properties sheet and, on OK, sends the creation data; a status of 0
        /// counts as success, and any other status is reported through DialogForStatusCode.
        /// </summary>
        private void CreateNewShare()
        {
            SharePropertiesViewController propertiesViewController = new SharePropertiesViewController();

            if (DialogHelper.RunSheetForController(propertiesViewController, View.Window) == DialogResult.OK)
            {
                RemoteShareCreationData data = new RemoteShareCreationData()
                {
                    Name = propertiesViewController.ShareName,
                    Path = propertiesViewController.FolderPath,
                    Description = propertiesViewController.ShareDescription,
                    MaximumAllowed = propertiesViewController.MaximumAllowed,
                    MaximumLimit = propertiesViewController.MaximumUserAllowed
                };

                uint response = RemoteCommandManager.Execute<uint, RemoteShareCreationData>(Connection, RemoteCommands.RemoteShareCreate, CreateConnectionShareContext(), data);
                DialogForStatusCode(response, MsgResources.UnableToCreateShare, propertiesViewController.ShareName);

                if (response == 0)
                {
                    if (this.ExportAutoRefresh)
                        RefreshData();
                }
            }
        }

        private void butDeleteShareClick(object sender, EventArgs e)
        {
            DeleteShares();
        }

        /// <summary>
        /// Asks for confirmation per selected share and stops each confirmed one; count records how
        /// many deletions returned status 0.
        /// </summary>
        private void DeleteShares()
        {
            var count = 0;
            try
            {
                var overrideOption = OverrideMessageAction.AskForAction;
                foreach (RemoteShare share in _selectedRemoteShares)
                {
                    // YesToAll skips every later prompt and deletes the rest, NoToAll skips every
                    // remaining share, No skips only this one, and any other answer deletes it.
                    if (overrideOption != OverrideMessageAction.YesToAll)
                    {
                        if (overrideOption == OverrideMessageAction.NoToAll)
                            continue;

                        // The last argument is true only when exactly one share is selected; the
                        // selection is re-read for this check on every pass.
                        var confirmationController = new ImportOverrideConfirmationMessageViewController(string.Format(MsgResources.DoYouReallyWantToStopTheShareX, share.Name), ImageResources.RibbonRemoteShareLarge, _selectedRemoteShares.Count() == 1);
                        DialogHelper.RunSheetForController(confirmationController, View.Window);
                        overrideOption = confirmationController.Action;

                        switch (overrideOption)
                        {
                            case OverrideMessageAction.No:
                            case OverrideMessageAction.NoToAll:
                                continue;
                            case OverrideMessageAction.Cancel:
                                // Cancel returns at once, so no refresh follows even if earlier
                                // shares were already stopped.
                                return;
                        }
                    }

                    uint response = RemoteCommandManager.Execute<uint, string>(Connection, RemoteCommands.RemoteShareDelete, CreateConnectionShareContext(), share.Name);
                    DialogForStatusCode(response, MsgResources.UnableToDeleteShare, share.Name);

                    if (response == 0)
                        count++;
                }
                    

                if (this.ExportAutoRefresh && count > 0)
                    RefreshData();

            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                DialogHelper.ShowErrorMessage(MsgResources.UnableToDeleteShare + "\n" + ex.Message);
                if (this.ExportAutoRefresh && count > 0)
                    RefreshData();
            }
        }

        private void butOpenShareClick(object sender, EventArgs e)
        {
            OpenShare();
        }

        /// <summary>
        /// Acts only when exactly one share is selected and it has a non-empty Path; the URL itself
        /// is built from the share Name.
        /// </summary>
        private void OpenShare()
        {
            RemoteShare[] remoteShare = _selectedRemoteShares.ToArray();

            if (remoteShare.Count() > 1)
                return;

            if (remoteShare.Any())
            {
                if (!string.IsNullOrEmpty(remoteShare[0].Path))
                {
                    
                    // User name, password and share name are percent-escaped, so a user "a b"
                    // becomes "a%20b"; the host is inserted unescaped. Nulls become empty strings.
                    string args = string.Format("smb://{0}:{1}@{2}/{3}",
                        Uri.EscapeDataString(UserName ?? string.Empty),
                        Uri.EscapeDataString(StringUtils.FromSecureString(Password) ?? string.Empty),
                        _host,
                        Uri.EscapeDataString(remoteShare[0].Name ?? string.Empty));
                    // The smb URL is handed to the shared workspace to open.
                    NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(args));
                }
            }
        }

        /// <summary>
        /// Builds a new context on each call from the current credentials and host, converting the
        /// password to plain text.
        /// </summary>
        private Business.ConnectionContext CreateConnectionShareContext()
        {
            Business.ConnectionContext context = new Business.ConnectionContext();

            context.HostUsername = UserName;
            context.HostDomain = Domain;
            context.HostPassword = StringUtils.FromSecureString(Password);
            context.Host = _host;

            return context;
        }

        /// <summary>
        /// Returns the shares the user is acting on, or an empty list when the table has no rows.
        /// </summary>
        private IEnumerable<RemoteShare> GetSelectedRemoteShares(bool ignoreClickedRow = false)
        {
            var remoteShares = new List<RemoteShare>();
            var models = acShares.ArrangedObjects();

            if (models == null || models.Length == 0)
                return remoteShares; //no shares at all

            // A right-clicked row wins when fewer than two rows are selected: with row 1 selected
            // and row 4 right-clicked, only row 4 is returned. With rows 1 and 3 selected, the
            // selection is returned.
            if (!ignoreClickedRow && tvShares.ClickedRow > -1)
            {   
                if (acShares.SelectedObjects.Length < 2)
                {
                    // The clicked row index is used to index the arranged objects, the same
                    // ordered list the table displays.
                    if ((models[(int)tvShares.ClickedRow] as RemoteShareModel) is RemoteShareModel share)
                        remoteShares.Add(share.RemoteShare);

                    return remoteShares.ToArray();
                }
            }

            foreach (var selectedObject in acShares.SelectedObjects)
            {
                if ((selectedObject as RemoteShareModel) is RemoteShareModel share)
                    remoteShares.Add(share.RemoteShare);
            }

            return remoteShares.ToArray();
        }

        private void StartBackgroundFilesDownload()
        {
            // The flag is raised before the worker starts so the bound buttons and menu validation
            // reflect loading at once.
            ExportLoadingShares = true;
            _shareListDownloader.RunWorkerAsync();
        }

        /// <summary>
        /// Every menu item validated through this controller is disabled while shares load; the
        /// case-sensitive item, matched by its title, also gets its checkmark here.
        /// </summary>
        [Export("validateMenuItem:")]
        private bool ValidateIgnoreCaseMenu(NSMenuItem menuItem)
        {
            if (menuItem.Title == UIResources.mnuCaseSensitive)
                menuItem.State = this.ExportCaseSensitive ? NSCellStateValue.On : NSCellStateValue.Off;

            return !ExportLoadingShares;
        }

        private void mnuCloseClick(object sender, EventArgs e)
        {
            // Closes only when the connection manager reports the connection can be closed.
            if (ConnectionManager.CanCloseConnection(Connection))
                ConnectionManager.CloseConnection(Connection);
        }

        private void mnuOpenConnectionClick(object sender, EventArgs e)
        {
            // Focuses an already open session when possible and otherwise opens the connection
            // normally.
            if (ConnectionManager.CanFocusConnection(Connection))
                ConnectionManager.FocusConnection(Connection);
            else
                ConnectionManager.OpenConnection(Connection, OpenConnectionMode.Normal);
        }

        #region RefreshButton

        private void butRefreshClick(object sender, EventArgs e)
        {
            RefreshData();
        }

        #endregion

        #region DelayedControlUpdate

        /// <summary>
        /// Elapsed fires on a thread-pool thread; stopping prevents the timer from repeating, and
        /// the state update is sent to the UI thread.
        /// </summary>
        private void DelayedControlUpdateOnElapsed(object sender, ElapsedEventArgs e)
        {
            _delayedControlUpdate.Stop();
            Kernel.UIService.Invoke(ApplyDelayedControlStates);
        }

        private void ApplyDelayedControlStates()
        {
            SetControlStates();
        }

        #endregion

        #region DelayedReload

        private void _delayedReload_Elapsed(object sender, ElapsedEventArgs e)
        {
            _delayedReload.Stop();

            // A reload requested during a download is dropped rather than queued; the completion
            // handler applies the current search text anyway.
            if (!_shareListDownloader.IsBusy)
                Kernel.UIService.Invoke(ApplyDelayedReload);
        }

        private void ApplyDelayedReload()
        {
            LoadDataInControls(GetFilteredRemoteShares());
        }

        #endregion

        /// <summary>
        /// Writes the total and visible counts; with no download yet both show 0 with the plural
        /// labels.
        /// </summary>
        private void UpdateCounts()
        {
            if(_remoteShares == null)
            {
                ExportSharesCount = 0.ToString() + " " + UIResources.lblShares;
                ExportVisiblesCount = 0.ToString() + " " + UIResources.lblVisible;
                return;
            }

            // Example: 5 shares with 2 matching the filter gives "5 " + lblShares and "2 " +
            // lblVisible; a total of 0 or 1 takes the singular lblShare.
            ExportSharesCount = _remoteShares.Length.ToString() + " " + (_remoteShares.Length > 1 ? UIResources.lblShares : UIResources.lblShare);
            ExportVisiblesCount = _shareModels.Length.ToString() + " " + UIResources.lblVisible;
        }


        private void UpdateLastRefreshTime()
        {
            DateTime now = DateTime.Now;
            // Uses the local clock and the time format supplied by FormatManager.
            ExportLastUpdatedTime = now.ToString(FormatManager.GetTimeFormat(true));
        }

        /// <summary>
        /// Filters the full list by substring match on Name; an empty list is returned before any
        /// download, and the full list is returned when the search is blank or whitespace.
        /// </summary>
        private RemoteShare[] GetFilteredRemoteShares()
        {
            if (_remoteShares == null)
                return new RemoteShare[0];

            if (string.IsNullOrWhiteSpace(_searchValue))
                return _remoteShares;

            List<RemoteShare> filteredShares = new List<RemoteShare>();

            foreach (var share in _remoteShares)
            {
                string name = share.Name;
                string search = _searchValue;

                // When not case-sensitive, both sides are lower-cased, so "Pub" matches "public";
                // when case-sensitive it does not.
                if (!_caseSensitive)
                {
                    name = name.ToLower();
                    search = search.ToLower();
                }

                if (name.Contains(search))
                    filteredShares.Add(share);
            }

            return filteredShares.ToArray();
        }

        /// <summary>
        /// Maps a remote command status to a warning text shown as "error: name - status". A status
        /// of 0 shows nothing, and any code not listed falls to UnknownError.
        /// </summary>
        private void DialogForStatusCode(uint statusCode, string error, string name)
        {
            string status = null;

            switch (statusCode)
            {              
                case 2: //access denied
                    status = MsgResources.AccessDenied;
                    break;
                case 8:
                    status = MsgResources.UnknownFailure;
                    break;
                case 9:
                    status = MsgResources.InvalidName;
                    break;
                case 10:
                    status = MsgResources.InvalidLevel;
                    break;
                case 21:
                    status = MsgResources.InvalidParameter;
                    break;
                case 22:
                    status = MsgResources.DuplicateShare;
                    break;
                case 23:
                    status = MsgResources.RedirectedPath;
                    break;
                case 24:
                    status = MsgResources.UnknownDeviceOrDirectory;
                    break;
                case 25:
                    status = MsgResources.NetNameNotFound;
                    break;
                default:
                    if (statusCode != (uint)0)
                        status = MsgResources.UnknownError;
                    break;
            }

            if (status != null)
                UIManager.ShowWarningMessage(error + ": " + name + " - " + status);
        }
    }
}
