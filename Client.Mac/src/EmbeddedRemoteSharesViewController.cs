/*
 * Shows and manages the shared folders of one remote host inside an embedded macOS view. A
 * BackgroundWorker fetches the share list through a remote command, and its completion handler
 * filters the list by the search text and pushes it into an array controller bound to the table.
 * Most UI state is exposed as key-value-observable properties that the action bar buttons bind to.
 * Two 250 ms timers debounce search typing and post-menu selection changes, and marshal their work
 * back to the UI thread. Create and delete run remote commands synchronously, show any nonzero
 * result code as an error, and refetch when auto refresh is on.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using AppKitConstants = Client.AppkitConstants;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;
using Client.Controls;
using System.ComponentModel;
using System.Windows.Forms;
using Core.Graphics;
using System.Security;
using System.Timers;
using Client;
using Client.Managers;
using System.Threading;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The Register name lets the nib and the Objective-C runtime find this controller by the same
    /// class name.
    /// </summary>
    [Register("EmbeddedRemoteSharesViewController")]
    public class EmbeddedRemoteSharesViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Runs only the share-list fetch. It supports cancellation so that Disconnecting can ask
        /// it to stop.
        /// </summary>
        readonly BackgroundWorker bgRetrieveRemoteShares = new BackgroundWorker();
        /// <summary>
        /// Restarted by DelayedSetControlStates. Each restart pushes the recompute 250 ms further
        /// out, so a burst of calls ends in a single recompute.
        /// </summary>
        readonly System.Timers.Timer tmSelectionChanged = new System.Timers.Timer(250);
        /// <summary>
        /// Restarted on every SearchValue change, so the list is refiltered only once typing has
        /// paused for 250 ms.
        /// </summary>
        readonly System.Timers.Timer tmSearchValueChanged = new System.Timers.Timer(250);
        /// <summary>
        /// When true, fetch errors are only logged and no error dialog appears.
        /// </summary>
        private bool _isSilent;
        private NSIndexSet _selectedShareIndexes;
        /// <summary>
        /// The models currently bound to the table, which may be a filtered subset of _shares.
        /// </summary>
        private RemoteShareModel[] _shareModels;
        /// <summary>
        /// The unfiltered result of the last successful fetch. It is written on the worker thread
        /// and stays null until a fetch succeeds.
        /// </summary>
        private RemoteShare[] _shares;
        private string _shareCount;
        private string _visibleCount;
        private string _host;
        private string _connectionName;
        /// <summary>
        /// Starts true, so create and delete refetch the list by default.
        /// </summary>
        private bool _autoRefresh = true;
        private bool _caseSensitive;
        private bool _canCloseConnection;
        private bool _hasSelection;
        private bool _hasSingleSelection;
        private string _lastUpdateTime;
        private string _searchValue;
        private bool _loadingShares;
        private bool _supportOpen;
        [Outlet] private ActionBar abActions { get; set; }
        [Outlet] private NSArrayController acShares { get; set; }
        [Outlet] private NSTableView tvShares { get; set; }
        [Outlet] private NSMenu tvSharesMenu { get; set; }

        public EmbeddedRemoteSharesViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Both handlers are attached before RefreshData starts the first fetch, so that fetch's
        /// result is handled.
        /// </summary>
        public EmbeddedRemoteSharesViewController(Connection connection) : base(AppKitConstants.EmbeddedRemoteSharesView)
        {
            Connection = connection;

            bgRetrieveRemoteShares.WorkerSupportsCancellation = true;
            bgRetrieveRemoteShares.DoWork += BgRetrieveRemoteSharesOnDoWork;
            bgRetrieveRemoteShares.RunWorkerCompleted += BgRetrieveRemoteSharesOnRunWorkerCompleted;

            // The last argument is passed as false, and RefreshData then starts loading at once on
            // construction.
            Initialize(connection, connection.NameExpanded, connection.Host, false);
            RefreshData();
        }

        public bool IsSilent
        {
            get { return _isSilent; }
            set { _isSilent = value; }
        }

        /// <summary>
        /// Hides the base View with the concrete view type. The cast assumes the loaded view really
        /// is an EmbeddedRemoteSharesView.
        /// </summary>
        public new EmbeddedRemoteSharesView View => (EmbeddedRemoteSharesView)base.View;
        protected string Domain { get; set; }
        protected SecureString Password { get; set; }
        protected string UserName { get; set; }

        /// <summary>
        /// Each exported property wraps its setter in WillChangeValue/DidChangeValue so that Cocoa
        /// bindings observing the key see the new value.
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

        /// <summary>
        /// Toggling this refilters the current list at once unless a fetch is still running. That
        /// fetch's completion handler reads CaseSensitive itself.
        /// </summary>
        [Export("caseSensitive")]
        private bool CaseSensitive
        {
            get { return _caseSensitive; }
            set
            {
                WillChangeValue("caseSensitive");
                _caseSensitive = value;
                if (!bgRetrieveRemoteShares.IsBusy)
                    LoadDataInControls(FilterShares());
                DidChangeValue("caseSensitive");
            }
        }

        [Export("hasSelection")]
        private bool HasSelection
        {
            get { return _hasSelection; }
            set
            {
                WillChangeValue("hasSelection");
                _hasSelection = value;
                DidChangeValue("hasSelection");
            }
        }

        [Export("hasSingleSelection")]
        private bool HasSingleSelection
        {
            get { return _hasSingleSelection; }
            set
            {
                WillChangeValue("hasSingleSelection");
                _hasSingleSelection = value;
                DidChangeValue("hasSingleSelection");
            }
        }

        [Export("lastUpdatedTime")]
        private string LastUpdatedTime
        {
            get { return _lastUpdateTime; }
            set
            {
                WillChangeValue("lastUpdatedTime");
                _lastUpdateTime = value;
                DidChangeValue("lastUpdatedTime");
            }
        }

        /// <summary>
        /// Buttons bind their Enabled state to the negation of this key, so every loading-bound
        /// button is disabled while a fetch runs.
        /// </summary>
        [Export("loadingShares")]
        private bool LoadingShares
        {
            get { return _loadingShares; }
            set
            {
                WillChangeValue("loadingShares");
                // widgetsEnabled is notified as well, so any binding on that key re-reads it
                // whenever loading starts or stops.
                WillChangeValue("widgetsEnabled");
                _loadingShares = value;
                DidChangeValue("widgetsEnabled");
                DidChangeValue("loadingShares");
            }
        }

        /// <summary>
        /// Storing the text only restarts the debounce timer. The actual filtering happens in
        /// tmSearchValueChanged_Elapsed.
        /// </summary>
        [Export("searchValue")]
        private string SearchValue
        {
            get { return _searchValue; }
            set
            {
                WillChangeValue("searchValue");
                _searchValue = value;
                tmSearchValueChanged.Stop();
                tmSearchValueChanged.Start();
                DidChangeValue("searchValue");
            }
        }

        /// <summary>
        /// Bound to the table's selection. Each change recomputes the button states at once.
        /// </summary>
        [Export("selectedShareIndexes")]
        private NSIndexSet SelectedShareIndexes
        {
            get { return _selectedShareIndexes; }
            set
            {
                WillChangeValue("selectedShareIndexes");
                _selectedShareIndexes = value;
                SetControlStates();
                DidChangeValue("selectedShareIndexes");
            }
        }

        /// <summary>
        /// Re-evaluated on every access, so each use queries the table and array controller again.
        /// </summary>
        private IEnumerable<RemoteShare> SelectedRemoteShares => GetSelectedRemoteShares();

        /// <summary>
        /// The content array for acShares. Assigning a new array replaces all rows in the table.
        /// </summary>
        [Export("shareModels")]
        private RemoteShareModel[] ShareModels
        {
            get { return _shareModels; }
            set
            {
                WillChangeValue("shareModels");
                _shareModels = value;
                DidChangeValue("shareModels");
            }
        }

        [Export("sharesCount")]
        private string SharesCount
        {
            get { return _shareCount; }
            set
            {
                WillChangeValue("sharesCount");
                _shareCount = value; 
                DidChangeValue("sharesCount");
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
        private string VisibleCount
        {
            get { return _visibleCount; }
            set
            {
                WillChangeValue("visiblesCount");
                _visibleCount = value;
                DidChangeValue("visiblesCount");
            }
        }

        /// <summary>
        /// Action bar buttons are built here because the outlets exist only once the nib is loaded.
        /// The timer handlers and the menu delegate are attached here too.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            abActions.TranslatesAutoresizingMaskIntoConstraints = false;
            // This pattern repeats for several buttons: a negating value transformer on
            // loadingShares gives "enabled while not loading".
            abActions.AddActionButton(butCreateNewShareClick, NSImage.ImageNamed(NSImageName.AddTemplate), Properties.UIResources.butCreateNewShare)
                .Bind(new NSString(AppkitConstants.Enabled), this, "loadingShares", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            NSButton deleteButton = abActions.AddActionButton(butDeleteShareClick, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butDeleteShare);
            deleteButton.Bind(new NSString(AppkitConstants.Enabled), this, "loadingShares", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            // The Hidden binding on hasSelection is negated, so the button shows only when a
            // selection exists.
            deleteButton.Bind(new NSString(AppkitConstants.Hidden), this, "hasSelection", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            // The open button is hidden unless exactly one share is selected, which matches
            // OpenShare ignoring multiple selections.
            NSButton openButton = abActions.AddActionButton(butOpenShareClick, Resources.RemoteShareTemplate, UIResources.butOpenInFinder);
            openButton.Bind(new NSString(AppkitConstants.Enabled), this, "loadingShares", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            openButton.Bind(new NSString(AppkitConstants.Hidden), this, "hasSingleSelection", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            // These two buttons bind directly, with no transformer, to connection capabilities
            // refreshed in SetControlStates.
            abActions.AddActionButton(mnuOpenConnectionClick, Resources.ConnectTemplate, UIResources.mnuOpenConnection).Bind(new NSString(AppkitConstants.Enabled), this, "supportOpen", ObjectHelper.NSDictionaryEmpty);
            abActions.AddActionButton(mnuCloseClick, Resources.DisconnectTemplate, UIResources.mnuClose).Bind(new NSString(AppkitConstants.Enabled), this, "canCloseConnection", ObjectHelper.NSDictionaryEmpty);
            abActions.AddActionButton(butRefreshClick, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh).Bind(new NSString(AppkitConstants.Enabled), this, "loadingShares", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            // Adds export entries to the table's context menu. The delegate set below then
            // recomputes states when that menu opens and closes.
            TableViewExportHelper.AddTableViewExportMenus(tvSharesMenu, tvShares);

            tmSelectionChanged.Elapsed += tmSelectionChanged_Elapsed;
            tmSearchValueChanged.Elapsed += tmSearchValueChanged_Elapsed;
            tvSharesMenu.Delegate = new TableViewMenuDelegate(this);
        }

        /// <summary>
        /// Nib action entry points with an NSObject sender. The EventArgs overloads further down
        /// serve the action bar buttons, and both forward to the same methods.
        /// </summary>
        [Action("butCreateNewShareClick:")]
        private void butCreateNewShareClick(NSObject sender)
        {
            CreateShare();
        }

        [Action("butDeleteShareClick:")]
        private void butDeleteShareClick(NSObject sender)
        {
            DeleteShare();
        }


        [Action("butOpenShareClick:")]
        private void butOpenShareClick(NSObject sender)
        {
            OpenShare();
        }

        /// <summary>
        /// Cocoa calls this before showing each menu item targeting this controller.
        /// </summary>
        [Export("validateMenuItem:")]
        private bool ValidateMenuItem(NSMenuItem menuItem)
        {
            // The case-sensitive item is recognised by its localized title and gets a checkmark
            // that mirrors the current setting.
            if (menuItem.Title == Properties.UIResources.mnuCaseSensitive)
                menuItem.State = CaseSensitive ? NSCellStateValue.On : NSCellStateValue.Off;

            // Every validated item is disabled while shares are loading.
            return !LoadingShares;
        }

        [Action("mnuCaseSensitiveClick:")]
        private void mnuCaseSensitiveClick(NSObject sender)
        {
            CaseSensitive = !CaseSensitive;
        }

        /// <summary>
        /// Disposes each outlet and nulls it. The null checks make a second call do nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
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
        /// Cancellation only sets a flag. A remote call already in progress still runs to its end,
        /// and DoWork checks the flag only afterwards.
        /// </summary>
        public override void Disconnecting()
        {
            base.Disconnecting();

            if (bgRetrieveRemoteShares.IsBusy)
                bgRetrieveRemoteShares.CancelAsync();
        }

        /// <summary>
        /// Shows a message when the last fetch returned no shares at all. Otherwise it sets the
        /// default name sort and binds the given, possibly filtered, list. A null argument leaves
        /// the table untouched.
        /// </summary>
        public void InitialLoadDataInControls(RemoteShare[] listShares)
        {
            if (listShares == null)
            {
                return;
            }

            // Clearing the models first empties the table even when the method then stops with the
            // no-shares message.
            SetModel();

            // This tests the unfiltered _shares, so a search that matches nothing does not trigger
            // the credentials message.
            if (_shares.Length == 0)
            {
                Kernel.UIService.ShowMessage(MsgResources.UnableToRetrieveSharesCheckYourCredentials);
                SetControlStates();
                return;
            }

            // The table starts sorted by Name in ascending order.
            acShares.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("Name", true) };

            List<RemoteShareModel> models = new List<RemoteShareModel>();
            listShares.ForEach(cs => models.Add(new RemoteShareModel(cs)));

            ShareModels = models.ToArray();
        }

        /// <summary>
        /// Works on a prepared copy of the connection and takes its host credentials from it. Host
        /// and display name stand in for each other when one is empty, and the window title is set
        /// from the name.
        /// </summary>
        public void Initialize(Connection connection, string connectionName, string host, bool enableServerTextBox = true)
        {
            EmbeddedRemoteSharesView view = View;

            if (connection != null)
            {
                // Copy() is prepared instead of the caller's object, so preparation does not
                // change the caller's connection.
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
            _connectionName = connectionName;

            // Example: host "" and name "Server1" give _host = "Server1", so CreateContext and
            // OpenShare target "Server1".
            if (string.IsNullOrEmpty(_host))
                _host = _connectionName;
            if (string.IsNullOrEmpty(_connectionName))
                _connectionName = _host;

            Text = UIResources.FreEmbeddedRemoteSharesTitle + _connectionName;

            SetModel();
            SetControlStates();
        }

        /// <summary>
        /// Rebuilds the table from the given list and updates counts and button states. Unlike
        /// InitialLoadDataInControls it has no null check and shows no empty-list message.
        /// </summary>
        public void LoadDataInControls(RemoteShare[] listShares)
        {
            SetModel();

            List<RemoteShareModel> models = new List<RemoteShareModel>();
            listShares.ForEach(cs => models.Add(new RemoteShareModel(cs)));

            ShareModels = models.ToArray();

            SetCounts();
            SetControlStates();
        }

        /// <summary>
        /// Prepares the connection again, refreshes the credentials and starts a background fetch.
        /// The timestamp and states are set when the fetch starts, not when it finishes.
        /// </summary>
        public void RefreshData(bool async = true)
        {
            Connection = SessionToolManager.PrepareConnection(Connection, true);
            // The prepared credentials replace those taken in Initialize only when a prepared user
            // name exists. Otherwise the earlier UserName, Domain and Password stay in use.
            if (!string.IsNullOrEmpty(Connection.Tools.PreparedUserName))
            {
                UserName = Connection.Tools.PreparedUserName;
                Domain = Connection.Tools.PreparedDomain;
                Password = Connection.Tools.PreparedPassword.ToSecureString();
            }

            // RunWorkerAsync throws if the worker is still busy. The refresh, create and delete
            // buttons are disabled while loadingShares is true.
            RetrieveShares();
            SetLastUpdateTime();
            SetControlStates();
        }

        /// <summary>
        /// Runs on a worker thread. It only sets _shares, and all UI updates wait for the
        /// completion handler.
        /// </summary>
        private void BgRetrieveRemoteSharesOnDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // On an exception _shares keeps the result of the previous fetch, or stays null if
                // there was none.
                _shares = RemoteCommandManager.Execute<RemoteShare[], object>(Connection,
                    RemoteCommands.RemoteShareGetList, CreateContext(), null);
            }
            catch (Exception ex)
            {
                // The error is always logged. The dialog appears only when IsSilent is false.
                LogManager.LogSilentError(ex);
                if (!IsSilent)
                    DialogHelper.ShowErrorMessage(
                        string.Format(MsgResources.UnableToConnectToHostX, _host) + "\n\n" + ex.Message);
            }

            // Marking the run as cancelled makes the completion handler skip loading the result.
            if (bgRetrieveRemoteShares.CancellationPending)
                e.Cancel = true;
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, here the UI thread, so
        /// controls can be updated directly.
        /// </summary>
        private void BgRetrieveRemoteSharesOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Only a run that was not cancelled clears the loading flag and fills the table.
            if (!e.Cancelled)
            {
                LoadingShares = false;
                // A null _shares means no fetch has succeeded yet, so the table stays as it was.
                if (_shares == null)
                    return;

                // The search text is applied right away, so a refresh does not lose the current
                // filter.
                InitialLoadDataInControls(FilterShares());
                SetCounts();
                SetControlStates();
            }
        }

        /// <summary>
        /// An empty array rather than null, so bindings and SetCounts always see a valid array.
        /// </summary>
        private void SetModel()
        {
            ShareModels = new RemoteShareModel[] { };
        }

        /// <summary>
        /// Opens the share properties sheet. On OK it sends the create command with the entered
        /// values, reports a nonzero result and refetches when the result is 0 and auto refresh is
        /// on.
        /// </summary>
        private void CreateShare()
        {
            SharePropertiesViewController sharePropertiesViewController = new SharePropertiesViewController();
            if (DialogHelper.RunSheetForController(sharePropertiesViewController, View.Window) == DialogResult.OK)
            {
                RemoteShareCreationData data = new RemoteShareCreationData()
                {
                    Name = sharePropertiesViewController.ShareName,
                    Path = sharePropertiesViewController.FolderPath,
                    Description = sharePropertiesViewController.ShareDescription,
                    MaximumAllowed = sharePropertiesViewController.MaximumAllowed,
                    MaximumLimit = sharePropertiesViewController.MaximumUserAllowed,
                };

                // The command blocks the UI thread until the remote side returns its numeric
                // result.
                uint result = RemoteCommandManager.Execute<uint, RemoteShareCreationData>(Connection,
                    RemoteCommands.RemoteShareCreate, CreateContext(), data);

                FormatErrorCode(result, MsgResources.UnableToCreateShare, sharePropertiesViewController.ShareName);

                if (result == 0 && AutoRefresh)
                    RefreshData();
            }
        }

        /// <summary>
        /// Asks about each selected share in turn. The answer can apply to one share or to all of
        /// the remaining ones. It counts successful deletes and refetches if any share was removed,
        /// even when a later exception interrupts the loop.
        /// </summary>
        private void DeleteShare()
        {
            int deleteCount = 0;
            try
            {
                // Starting with Yes ensures the first share is always asked about.
                OverrideMessageAction response = OverrideMessageAction.Yes;

                foreach (RemoteShare remoteShare in SelectedRemoteShares)
                {
                    // After YesToAll no more prompts appear and every remaining share is deleted.
                    // After NoToAll every remaining share is skipped.
                    if (response != OverrideMessageAction.YesToAll && response != OverrideMessageAction.NoToAll)
                    {
                        // The last argument is true only when exactly one share is selected.
                        ImportOverrideConfirmationMessageViewController messageViewController = new ImportOverrideConfirmationMessageViewController(string.Format(MsgResources.DoYouReallyWantToStopTheShareX, remoteShare.Name), ImageResources.RibbonRemoteShareLarge, SelectedRemoteShares.Count() == 1);
                        DialogResult dialogResult = DialogHelper.RunSheetForController(messageViewController, View.Window);
                        response = messageViewController.Action;

                        // No skips just this share. NoToAll also skips it and then, through the
                        // else branch, all later shares. Cancel leaves the method before the
                        // refresh step, even if some shares were already deleted.
                        switch (response)
                        {
                            case OverrideMessageAction.No: continue;
                            case OverrideMessageAction.NoToAll: continue;
                            case OverrideMessageAction.Cancel: return;
                        }
                    }
                    else if (response == OverrideMessageAction.NoToAll)
                    {
                        continue;
                    }

                    // The share is deleted by name, one blocking remote call per share.
                    uint result = RemoteCommandManager.Execute<uint, string>(Connection, RemoteCommands.RemoteShareDelete, CreateContext(), remoteShare.Name);
                    FormatErrorCode(result, MsgResources.UnableToDeleteShare, remoteShare.Name);

                    if (result == 0)
                        deleteCount++;
                }

                // With auto refresh off the deleted rows stay visible until the next manual
                // refresh.
                if (AutoRefresh && deleteCount > 0)
                    RefreshData();
            }
            catch (Exception ex)
            {
                // The refresh below still runs after an exception, so shares already deleted
                // disappear from the list.
                LogManager.LogSilentError(ex);
                DialogHelper.ShowErrorMessage(MsgResources.UnableToDeleteShare + "\n" + ex.Message);
                if (AutoRefresh && deleteCount > 0)
                    RefreshData();
            }
        }

        /// <summary>
        /// Builds the credentials and host for each remote command from the controller's current
        /// UserName, Domain, Password and _host.
        /// </summary>
        private RemoteDesktopManager.Business.ConnectionContext CreateContext()
        {
            ConnectionContext context = new ConnectionContext();
            context.HostUsername = UserName;
            context.HostDomain = Domain;
            // The SecureString is turned back into a plain string because the context stores a
            // string.
            context.HostPassword = StringUtils.FromSecureString(Password);
            context.Host = _host;

            return context;
        }

        /// <summary>
        /// Returns the shares that actions should apply to. A right-clicked row wins over the
        /// selection unless two or more rows are selected or ignoreClickedRow is set.
        /// </summary>
        private IEnumerable<RemoteShare> GetSelectedRemoteShares(bool ignoreClickedRow = false)
        {
            List<RemoteShare> selectedShares = new List<RemoteShare>();

            // ArrangedObjects is the sorted, displayed order, which is the index space ClickedRow
            // refers to.
            NSObject[] arrangedObjects = acShares.ArrangedObjects();
            if (arrangedObjects == null || arrangedObjects.Length == 0)
                return selectedShares;

            //If we clicked on a row of one session, we want to open this row only
            if (!ignoreClickedRow && tvShares.ClickedRow > -1 && acShares.SelectedObjects.Length < 2)
            {
                // Example: rows A, B and C with B selected and a right-click on C give [C], so the
                // context menu acts on the clicked row.
                if (arrangedObjects[tvShares.ClickedRow] is RemoteShareModel rollbackModel)
                    selectedShares.Add(rollbackModel.RemoteShare);
            }
            else
            {
                // With two or more selected rows the whole selection is used, wherever the click
                // landed.
                foreach (NSObject item in acShares.SelectedObjects)
                    if (item is RemoteShareModel rollbackModel)
                        selectedShares.Add(rollbackModel.RemoteShare);
            }

            // Returns an array, so callers get a fixed list they can count repeatedly.
            return selectedShares.ToArray();
        }

        /// <summary>
        /// The loading flag is raised before the worker starts, which disables the bound buttons
        /// for the whole fetch.
        /// </summary>
        private void RetrieveShares()
        {
            LoadingShares = true;
            bgRetrieveRemoteShares.RunWorkerAsync();
        }

        /// <summary>
        /// Opens the single selected share through a cifs URL. It does nothing when no share or
        /// more than one share is selected, or when the share has no Path.
        /// </summary>
        private void OpenShare()
        {
            RemoteShare[] remoteShares = SelectedRemoteShares.ToArray();

            // The open button is shown only for a single selection. This check also covers calls
            // from the context menu.
            if (remoteShares.Count() > 1)
                return;

            if (remoteShares.Any())
            {
                if (!string.IsNullOrEmpty(remoteShares[0].Path))
                {
                    // User name, password and share name are percent-escaped so that characters
                    // such as '@', ':' or '/' cannot break the URL structure. Null values become
                    // empty strings.
                    string path = $@"cifs://{Uri.EscapeDataString(UserName ?? string.Empty)}:{Uri.EscapeDataString(Password.FromSecureString() ?? string.Empty)}@{_host}/{Uri.EscapeDataString(remoteShares[0].Name ?? string.Empty)}";
                    // The URL is handed to the workspace, which passes it to whichever
                    // application handles the cifs scheme, normally the file browser.
                    NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(path));
                }
            }
        }

        /// <summary>
        /// Writes the total and visible count labels. Before any successful fetch both read "0"
        /// with the plural or visible label.
        /// </summary>
        private void SetCounts()
        {
            if (_shares == null)
            {
                // UInt32.MinValue is 0, so this concatenates to "0 " plus the label.
                SharesCount = UInt32.MinValue + " " + UIResources.lblShares;
                VisibleCount = UInt32.MinValue + " " + UIResources.lblVisible;
                return;
            }

            // Only counts above 1 take the plural label. Example: 3 gives "3" with the plural
            // label, while 1 and 0 both take the singular one.
            SharesCount = _shares.Length + " " + (_shares.Length > 1 ? UIResources.lblShares : UIResources.lblShare);
            VisibleCount = _shareModels.Length + " " + UIResources.lblVisible;
        }

        /// <summary>
        /// Refilters the list and then updates the counts and button states.
        /// </summary>
        private void ReloadFilteredShares()
        {
            LoadDataInControls(FilterShares());
            SetCounts();
            SetControlStates();
        }

        /// <summary>
        /// Restarts the 250 ms timer, so states are recomputed once after the last call instead of
        /// on every call.
        /// </summary>
        public void DelayedSetControlStates()
        {
            tmSelectionChanged.Stop();
            tmSelectionChanged.Start();
        }

        public override void SetControlStates()
        {
            SetControlStates(false);
        }

        /// <summary>
        /// Recomputes the selection flags and the connection-dependent flags that the action bar
        /// buttons bind to.
        /// </summary>
        public void SetControlStates(bool ignoreClickedRow = false)
        {
            // The list is fetched once here and then counted twice.
            IEnumerable<RemoteShare> selectedShares = GetSelectedRemoteShares(ignoreClickedRow);
            HasSelection = selectedShares.Count() > 0;
            HasSingleSelection = selectedShares.Count() == 1;
            // Read from the connection type on every call, so the open and close buttons follow
            // the connection's current state.
            SupportOpen = Kernel.ConnectionTypeService.SupportOpen(Connection.ConnectionType, Connection.ConnectionSubType);
            CanCloseConnection = ConnectionManager.CanCloseConnection(Connection);
        }
        
        /// <summary>
        /// Formats the current local time with the time format from FormatManager.
        /// </summary>
        private void SetLastUpdateTime()
        {
            DateTime now = DateTime.Now;
            LastUpdatedTime = now.ToString(FormatManager.GetTimeFormat(true));
        }
        
        /// <summary>
        /// Returns the shares whose name contains the search text. An empty result comes back
        /// before any fetch, and the whole list when the search is blank.
        /// </summary>
        private RemoteShare[] FilterShares()
        {
            if (_shares == null)
                return new RemoteShare[] { };

            // Whitespace-only search text counts as no filter. In that case the _shares array
            // itself is returned, not a copy.
            if (string.IsNullOrWhiteSpace(SearchValue))
                return _shares;

            List<RemoteShare> filterShares = new List<RemoteShare>();
            foreach (RemoteShare remoteDevice in _shares)
            {
                string remoteDeviceName = remoteDevice.Name;
                string search = SearchValue;

                // Both strings are lowercased when the filter is not case sensitive. Example:
                // search "Doc" matches "MyDocs", but in case-sensitive mode only "Doc" inside the
                // name matches.
                if (!CaseSensitive)
                {
                    remoteDeviceName = remoteDeviceName.ToLower();
                    search = search.ToLower();
                }

                // This is a substring match at any position.
                if (remoteDeviceName.Contains(search))
                    filterShares.Add(remoteDevice);
            }

            return filterShares.ToArray();
        }

        /// <summary>
        /// Turns a remote command's numeric result into an error dialog that joins the action
        /// message, the object name and a reason text.
        /// </summary>
        private void FormatErrorCode(uint code, string message, string object_ = "")
        {
            string error = null;

            // Each number listed below gets its own reason text, and any other nonzero value falls
            // to the default.
            switch (code)
            {
                // 0 is success, so no dialog is shown.
                case 0:
                    return;
                case 2:
                    error = MsgResources.AccessDenied;
                    break;
                case 8:
                    error = MsgResources.UnknownFailure;
                    break;
                case 9:
                    error = MsgResources.InvalidName;
                    break;
                case 10:
                    error = MsgResources.InvalidLevel;
                    break;
                case 21:
                    error = MsgResources.InvalidParameter;
                    break;
                case 22:
                    error = MsgResources.DuplicateShare;
                    break;
                case 23:
                    error = MsgResources.RedirectedPath;
                    break;
                case 24:
                    error = MsgResources.UnknownDeviceOrDirectory;
                    break;
                case 25:
                    error = MsgResources.NetNameNotFound;
                    break;
                // Any number not listed above still produces a dialog, with the generic
                // unknown-error text.
                default:
                    error = MsgResources.UnknownError;
                    break;
            }

            // error is never null at this point, because every case except 0 assigns it before
            // reaching here.
            if (error != null)
                DialogHelper.ShowErrorMessage(message + " " + object_ + "\n" + error);
        }

        /// <summary>
        /// Action bar handlers with the EventArgs signature. Each forwards to the same method as
        /// the matching nib action.
        /// </summary>
        private void butCreateNewShareClick(object sender, System.EventArgs e)
        {
            CreateShare();
        }

        private void butDeleteShareClick(object sender, System.EventArgs e)
        {
            DeleteShare();
        }

        /// <summary>
        /// Brings the connection to the front if it is already open. Otherwise it opens it in
        /// normal mode.
        /// </summary>
        private void mnuOpenConnectionClick(object sender, System.EventArgs e)
        {
            if (ConnectionManager.CanFocusConnection(Connection))
            {
                ConnectionManager.FocusConnection(Connection);
            }
            else
            {
                ConnectionResult connectionResult = ConnectionManager.OpenConnection(Connection, OpenConnectionMode.Normal);
            }
        }
        
        /// <summary>
        /// CanCloseConnection is checked again here, in case the bound button state is out of date.
        /// </summary>
        private void mnuCloseClick(object sender, System.EventArgs e)
        {
            if (ConnectionManager.CanCloseConnection(Connection))
                ConnectionManager.CloseConnection(Connection);
        }

        private void butOpenShareClick(object sender, System.EventArgs e)
        {
            OpenShare();
        }

        private void butRefreshClick(object sender, System.EventArgs e)
        {
            RefreshData();
        }

        /// <summary>
        /// System.Timers.Timer fires on a thread-pool thread. Stopping it makes the timer fire once
        /// per restart, and the work is then handed to the UI thread.
        /// </summary>
        private void tmSelectionChanged_Elapsed(object sender, ElapsedEventArgs e)
        {
            tmSelectionChanged.Stop();
            // SetControlStates reads table and array controller state, so it runs through the UI
            // service's Invoke.
            Kernel.UIService.Invoke(() =>
            {
                SetControlStates();
            });
        }

        /// <summary>
        /// Refilters once typing pauses. The filter is skipped while a fetch runs, because that
        /// fetch's completion handler applies the current SearchValue itself.
        /// </summary>
        void tmSearchValueChanged_Elapsed(object sender, ElapsedEventArgs e)
        {
            tmSearchValueChanged.Stop();

            // Unlike ReloadFilteredShares, the dispatched work rebuilds the rows, counts and
            // states through LoadDataInControls alone.
            if (!bgRetrieveRemoteShares.IsBusy)
                Kernel.UIService.Invoke(() =>
                {
                    LoadDataInControls(FilterShares());
                });
        }

        /// <summary>
        /// Context menu delegate for the table. It refreshes the owner's button states around the
        /// menu's lifetime.
        /// </summary>
        private class TableViewMenuDelegate : NSMenuDelegate
        {
            private readonly EmbeddedRemoteSharesViewController _owner;

            public TableViewMenuDelegate(EmbeddedRemoteSharesViewController owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// The recompute after closing goes through the 250 ms timer instead of running while
            /// the menu is still closing.
            /// </summary>
            public override void MenuDidClose(NSMenu menu)
            {
                _owner.DelayedSetControlStates();
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            /// <summary>
            /// Passing false makes the right-clicked row count as the selection while the menu is
            /// open.
            /// </summary>
            public override void MenuWillOpen(NSMenu menu)
            {
                _owner.SetControlStates(false);
            }
        }
    }
}
