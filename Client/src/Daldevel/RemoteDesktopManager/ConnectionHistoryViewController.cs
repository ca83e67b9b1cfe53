/*
 * Shows either the version history of one connection or the list of deleted entries, in a table
 * backed by an array controller, and offers compare, delete, delete-all, resurrect and revert as
 * extra dialog buttons. The constructor chosen fixes DeleteMode, and DeleteMode decides whether
 * RefreshData loads GetHistoryDeleted or GetHistory for Connection.ID. RefreshData fills
 * ListModel, and each change to that list rebuilds the array controller content as
 * ConnectionHistoryEntityModel wrappers. The controller's selection is observed to update
 * CurrentConnectionHistory and the key-value flags that the buttons are bound to. AwakeFromNib
 * adds the selection observer that Release later removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionHistoryViewController")]
    public class ConnectionHistoryViewController : BaseViewController
    {
        #region Methods

        /// <summary>
        /// Used when wrapping an existing native instance; DeleteMode stays false and both
        /// Connection and _dataSource stay null.
        /// </summary>
        public ConnectionHistoryViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the controller is loaded from an archive; like the handle constructor, it
        /// leaves Connection and _dataSource null.
        /// </summary>
        [Export("initWithCoder:")]
        public ConnectionHistoryViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Deleted-entries mode: DeleteMode is true and there is no Connection, so RefreshData
        /// lists deleted entries and HeaderImage returns the trash image.
        /// </summary>
        public ConnectionHistoryViewController() : base("ConnectionHistoryViewController", NSBundle.MainBundle)
        {
            DeleteMode = true;
            _dataSource = Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.CurrentUIEngine.DataSource;
        }

        /// <summary>
        /// History mode for one connection; connection must be non-null, because RefreshData and
        /// per-entry deletes read Connection.ID.
        /// </summary>
        public ConnectionHistoryViewController(Connection connection) : base("ConnectionHistoryViewController", NSBundle.MainBundle)
        {
            Connection = connection;
            DeleteMode = false;
            _dataSource = Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.CurrentUIEngine.DataSource;
        }

        #endregion

        #region Fields

        /// <summary>
        /// The buttons are built in code, not in the nib; AdditionalDialogControls hands a
        /// mode-dependent subset of them to the dialog host.
        /// </summary>
        readonly NSButton _compareButton = new NSButton();
        readonly NSButton _deleteButton = new NSButton();
        readonly NSButton _deleteAllButton = new NSButton();
        readonly NSButton _resurrectSessionButton = new NSButton();
        readonly NSButton _revertSessionButton = new NSButton();

        /// <summary>
        /// Holds the raw history entities; List_OnListChanged mirrors every change into acList as
        /// wrapped models.
        /// </summary>
        readonly ObservableList<ConnectionHistoryEntity> _listModel = new ObservableList<ConnectionHistoryEntity>();
        /// <summary>
        /// The default order sorts by created date with ascending set to false, so the newest entry
        /// comes first.
        /// </summary>
        private NSSortDescriptor[] _sortDescriptors = { new NSSortDescriptor(Localized.CreatedDate, false) };

        /// <summary>
        /// Captured once from the current UI engine and used for deletes, resurrect and revert; it
        /// is null after the handle or coder constructors.
        /// </summary>
        readonly BaseConnectionDataSource _dataSource;

        /// <summary>
        /// These fields back the KVO-compliant properties below, whose setters raise change
        /// notifications.
        /// </summary>
        bool _hasContent;
        bool _canCompare;
        ConnectionHistoryEntityModel _currentConnectionHistory;

        #endregion

        #region Outlets

        [Outlet]
        NSArrayController acList { get; set; }

        [Outlet]
        HeaderView headerView { get; set; }

        [Outlet]
        NSTableView tvList { get; set; }

        #endregion

        #region Properties

        public new ConnectionHistoryView View => (ConnectionHistoryView)base.View;

        [Export("hasContent")]
        public bool HasContent
        {
            get => _hasContent;
            set
            {
                // The will/did-change pair around the assignment lets bindings such as the
                // delete-all button's value pick up the new state.
                WillChangeValue(Localized.HasContent);
                _hasContent = value;
                DidChangeValue(Localized.HasContent);
            }
        }

        /// <summary>
        /// Has no setter and is assigned only in the constructors: true lists deleted entries,
        /// false lists one connection's history.
        /// </summary>
        [Export("deleteMode")]
        public bool DeleteMode { get; }

        [Export("canCompare")]
        public bool CanCompare
        {
            get => _canCompare;
            set
            {
                WillChangeValue(Localized.CanCompare);
                _canCompare = value;
                DidChangeValue(Localized.CanCompare);
            }
        }

        /// <summary>
        /// Computed on each read and never announced as changed, so bindings read it when they are
        /// set up.
        /// </summary>
        [Export("canDeleteHistory")]
        public bool CanDeleteHistory => Kernel.ConnectionService.DataSource.Log.IsVersionHistoryDeleteSupported;

        [Export("hasSelection")]
        public bool HasSelection => acList.SelectedObjects.Any();

        /// <summary>
        /// ClickedRow is -1 when no row was right-clicked. Because this property is computed,
        /// SetsomeConditions raises its change notifications by hand.
        /// </summary>
        [Export("hasSelectionOrClickedRow")]
        public bool HasSelectionOrClickedRow => tvList.ClickedRow > -1 || acList.SelectedObjects.Any();

        [Export("currentConnectionHistory")]
        public ConnectionHistoryEntityModel CurrentConnectionHistory
        {
            get => _currentConnectionHistory;
            set
            {
                WillChangeValue(Localized.CurrentConnectionHistory);
                _currentConnectionHistory = value;
                DidChangeValue(Localized.CurrentConnectionHistory);
            }
        }

        [Export("headerImage")]
        public NSImage HeaderImage => DeleteMode ? ImageResources.RibbonTrashLarge : ImageResources.RibbonEntryHistoryLarge;

        [Export("headerTitle")]
        public string HeaderTitle => DeleteMode ? UIResources.FrmConnectionViewDelted_WizardTitle : UIResources.FrmConnectionViewHistory_WizardTitle;

        [Export("sortDescriptors")]
        public NSSortDescriptor[] SortDescriptors
        {
            get => _sortDescriptors;
            set
            {
                WillChangeValue(Localized.SortDescriptors);
                // If any descriptor sorts by the Image key, the whole new array is ignored and the
                // previous order is kept. Change notifications are still raised so that observers
                // read back the kept value.
                if (value.FirstOrDefault(x => x.Key == Localized.Image) == null)
                    _sortDescriptors = value;
                DidChangeValue(Localized.SortDescriptors);
            }
        }

        /// <summary>
        /// Set after a successful resurrect or revert so that the caller knows the entry list
        /// changed.
        /// </summary>
        public bool NeedRefresh { get; private set; }

        /// <summary>
        /// A plain auto-property: assigning it raises no change notification.
        /// </summary>
        public bool ViewDeletedMode { get; set; }

        public Connection Connection { get; private set; }

        public ConnectionHistoryEntityModel[] CurrentConnectionHistories
        {
            get
            {
                if (HasSelectionOrClickedRow)
                {
                    if (tvList != null && acList != null)
                    {
                        // The clicked row is used only when fewer than two rows are selected. With
                        // one row selected and another right-clicked, only the clicked row's model
                        // is returned. With rows 1 and 2 selected, the selection is returned even
                        // if a third row was right-clicked.
                        if (tvList.ClickedRow > -1 && acList.SelectedObjects.Length < 2)
                        {
                            // ClickedRow indexes the arranged, sorted objects, so the lookup goes
                            // through ArrangedObjects and not through the raw list.
                            if (acList.ArrangedObjects()[tvList.ClickedRow] is ConnectionHistoryEntityModel c)
                                return new[] { c };
                        }

                        return acList.SelectedObjects.Cast<ConnectionHistoryEntityModel>().ToArray();
                    }
                }

                // Returns an empty array, never null, when there is no selection, no clicked row,
                // or the outlets are gone.
                return new ConnectionHistoryEntityModel[] { };
            }
        }

        public ConnectionHistoryEntityModel CurrentOrClickedConnectionHistory
        {
            get
            {
                // Each access rebuilds CurrentConnectionHistories; the property returns null when
                // that array is empty, otherwise its first element.
                if (!CurrentConnectionHistories.Any())
                    return null;

                return CurrentConnectionHistories.First();
            }
        }

        public ObservableList<ConnectionHistoryEntity> ListModel => _listModel;

        #endregion

        #region Public Override Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Sets the history title and image no matter which mode is active; the HeaderTitle and
            // HeaderImage properties give the mode-dependent values separately.
            this.headerView.Title = UIResources.FrmConnectionViewHistory_WizardTitle;
            this.headerView.Image = ImageResources.RibbonEntryHistoryLarge;

            // DialogHost is checked because the view may be shown outside a dialog; inside one,
            // the single remaining button closes it.
            if(this.DialogHost != null)
            {
				this.DialogHost.CancelButton.Hidden = true;
				this.DialogHost.OKButton.Title = UIResources.butClose;
			}			

            this._compareButton.Title = UIResources.butCompare;
            this._compareButton.BezelStyle = NSBezelStyle.Rounded;
            this._compareButton.Activated += this.mnuCompare_Click;
            // Enabled is bound to viewDeletedMode and the button value to CanCompare, so the state
            // follows SetsomeConditions.
            this._compareButton.Bind(Constants.NSEnabled, this, Localized.viewDeletedMode, ObjectHelper.NSDictionaryEmpty);
            this._compareButton.Bind(Localized.value, this, Localized.CanCompare, ObjectHelper.NSDictionaryEmpty);

            this._deleteButton.Title = UIResources.butDelete;
            this._deleteButton.BezelStyle = NSBezelStyle.Rounded;
            this._deleteButton.Activated += this.mnuDelete_Click;
            // With the negate transformer, the button is enabled only while deleteMode is false
            // and hidden whenever canDeleteHistory is false.
            this._deleteButton.Bind(Constants.NSEnabled, this, Localized.deleteMode, NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            this._deleteButton.Bind(Constants.NSHidden, this, Localized.canDeleteHistory, NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            this._deleteButton.Bind(Localized.value, this, Localized.HasSelectionOrClickedRow, ObjectHelper.NSDictionaryEmpty);

            this._deleteAllButton.Title = UIResources.butDeleteAll;
            this._deleteAllButton.BezelStyle = NSBezelStyle.Rounded;
            this._deleteAllButton.Activated += this.mnuDeleteAll_Click;
            // Same negated bindings as the delete button; the value follows HasContent, so it
            // tracks whether the table has any rows.
            this._deleteAllButton.Bind(Constants.NSEnabled, this, Localized.deleteMode, NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            this._deleteAllButton.Bind(Constants.NSHidden, this, Localized.canDeleteHistory, NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            this._deleteAllButton.Bind(Localized.value, this, Localized.HasContent, ObjectHelper.NSDictionaryEmpty);

            this._resurrectSessionButton.Title = UIResources.butResurrectSession;
            this._resurrectSessionButton.BezelStyle = NSBezelStyle.Rounded;
            this._resurrectSessionButton.Activated += this.mnuResurrectSession_Click;
            // Enabled only while the viewDeletedMode key reads false; the value tracks whether a
            // row is selected or clicked.
            this._resurrectSessionButton.Bind(Constants.NSEnabled, this, Localized.viewDeletedMode, NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            this._resurrectSessionButton.Bind(Localized.value, this, Localized.HasSelectionOrClickedRow, ObjectHelper.NSDictionaryEmpty);

            this._revertSessionButton.Title = UIResources.butRevert;
            this._revertSessionButton.BezelStyle = NSBezelStyle.Rounded;
            this._revertSessionButton.Activated += this.mnuRevert_Click;
            this._revertSessionButton.Bind(Constants.NSEnabled, this, Localized.viewDeletedMode, ObjectHelper.NSDictionaryEmpty);
            this._revertSessionButton.Bind(Localized.value, this, Localized.HasSelectionOrClickedRow, ObjectHelper.NSDictionaryEmpty);

            // Registered with a zero context, so ObserveValue tells this notification apart by key
            // path and object instead.
            this.acList.AddObserver(this, Localized.SelectionIndexes, NSKeyValueObservingOptions.New, IntPtr.Zero);
            // Subscribed before the first RefreshData so that the initial load reaches acList.
            this.ListModel.OnListChanged += List_OnListChanged;

            // Refresh
            this.RefreshData();
        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            // Other notifications go to the base class. On a selection change,
            // CurrentConnectionHistory becomes the first current history, or null, and then the
            // derived flags are recomputed.
            if (keyPath == Localized.SelectionIndexes && ofObject == this.acList)
            {
                if (this.CurrentConnectionHistories.Length == 0)
                    this.CurrentConnectionHistory = null;
                else
                    this.CurrentConnectionHistory = this.CurrentConnectionHistories[0];

                this.SetsomeConditions();
            }
            else
            {
                base.ObserveValue(keyPath, ofObject, change, context);
            }
        }

        public override bool Release()
        {
            // The observer is removed only after the base release succeeds; on false, the
            // registration stays in place.
            if (!base.Release())
                return false;

            this.acList.RemoveObserver(this, Localized.SelectionIndexes, IntPtr.Zero);
            return true;
        }

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                // Deleted mode offers resurrect, delete and delete-all; history mode offers
                // compare, delete, delete-all and revert.
                if (DeleteMode)
                {
                    return new[] { this._resurrectSessionButton, this._deleteButton, this._deleteAllButton };
                }
                else
                {
                    return new[] { this._compareButton, this._deleteButton, this._deleteAllButton, this._revertSessionButton };
                }
            }
        }

        #endregion

        #region Public Methods

        public void RefreshData()
        {
            // Returns without effect until the table outlet is connected and the manager's data
            // source and log exist; AwakeFromNib makes the first call once the outlets are set.
            if (ConnectionManager.DataSource == null || ConnectionManager.DataSource.Log == null || _listModel == null || tvList == null)
                return;

            ConnectionHistoryEntity[] histories = null;
            if (DeleteMode)
            {
                histories = ConnectionManager.DataSource.Log.GetHistoryDeleted();
            }
            else
            {
                histories = ConnectionManager.DataSource.Log.GetHistory(Connection.ID);
            }

            // A null result leaves the current list untouched, while an empty array clears it.
            if (histories == null)
                return;

            // The list is replaced as a whole; the table then reloads and the flags are recomputed
            // from the new content.
            _listModel.Clear();
            _listModel.AddRange(histories);
            tvList.ReloadData();

            this.SetsomeConditions();
        }

        #endregion

        #region Actions

        /// <summary>
        /// These Objective-C action entry points drop the sender and forward to the private
        /// handlers of the same name that take the (object, EventArgs) signature.
        /// </summary>
        [Action("mnuCompare_Click:")]
        void mnuCompare_Click(NSObject sender)
        {
            mnuCompare_Click(null, EventArgs.Empty);
        }

        [Action("mnuDelete_Click:")]
        void mnuDelete_Click(NSObject sender)
        {
            mnuDelete_Click(null, EventArgs.Empty);
        }

        [Action("mnuDeleteAll_Click:")]
        void mnuDeleteAll_Click(NSObject sender)
        {
            mnuDeleteAll_Click(null, EventArgs.Empty);
        }

        [Action("mnuResurrectSession_Click:")]
        void mnuResurrectSession_Click(NSObject sender)
        {
            mnuResurrectSession_Click(null, EventArgs.Empty);
        }

        [Action("mnuRevert_Click:")]
        void mnuRevert_Click(NSObject sender)
        {
            mnuRevert_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// After the outlets are disposed and set to null, RefreshData returns at its guard.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (acList != null)
            {
                acList.Dispose();
                acList = null;
            }

            if (tvList != null)
            {
                tvList.Dispose();
                tvList = null;
            }
        }

        #endregion

        #region Private Methods

        private void SetsomeConditions()
        {
            // Counts the arranged objects, so it reflects what the table shows after filtering.
            HasContent = acList.ArrangedObjects().Length != 0;
            // HasSelectionOrClickedRow and hasSelection have no setters, so their observers are
            // told of a change explicitly.
            WillChangeValue(Localized.HasSelectionOrClickedRow);
            DidChangeValue(Localized.HasSelectionOrClickedRow);

            WillChangeValue(Localized.hasSelection);
            DidChangeValue(Localized.hasSelection);

            // Compare needs exactly two histories: two selected rows qualify, but a clicked row
            // with at most one selection yields only one.
            CanCompare = CurrentConnectionHistories.Length == 2;
        }

        private void List_OnListChanged(ObservableList<ConnectionHistoryEntity> sender)
        {
            // Replaces the controller's content with a fresh array in which each entity is wrapped
            // in a ConnectionHistoryEntityModel.
            acList.Content = NSArray.FromNSObjects(_listModel.Select(x => new ConnectionHistoryEntityModel(x)).ToArray());
        }

        private void mnuCompare_Click(object sender, EventArgs e)
        {
            var selectedConnections = CurrentConnectionHistories;
            if (selectedConnections.Length != 2)
                return;

            // Sorting by ModifiedDate makes the earlier version the left side: entries modified at
            // 10:00 and 12:00 give old 10:00 and new 12:00.
            var sorted = selectedConnections.OrderBy(x => x.ModifiedDate).ToList();

            var oldconnection = sorted[0];
            if (oldconnection == null)
                return;

            var newconnection = sorted[1];
            if (newconnection == null)
                return;

            // Each version is rebuilt from the log by connection id, history id and uuid, then
            // serialized to text for a line diff.
            var oldStr = SerializationManager.SaveObjectToString(ConnectionManager.DataSource.Log.GetConnectionFromHistory(oldconnection.ConnectionID, oldconnection.ID, oldconnection.Uuid));
            var newStr = SerializationManager.SaveObjectToString(ConnectionManager.DataSource.Log.GetConnectionFromHistory(newconnection.ConnectionID, newconnection.ID, newconnection.Uuid));

            var oldTitle = $"{oldconnection.Name} - {oldconnection.ModifiedDate}";
            var newTitle = $"{newconnection.Name} - {newconnection.ModifiedDate}";

            // Titles take the form name - modified date, and the diff HTML is styled with the
            // embedded stylesheet resource before being shown in the compare view.
            var diff = DiffPlexHelper.GenerateDiffHtml(oldTitle, oldStr, newTitle, newStr, ManifestManager.GetText("Search.Layout.diff.css"));
            var dr = Kernel.UIService.ShowCompareView(diff);
        }

        private void mnuDelete_Click(object sender, EventArgs e)
        {
            // The selection is copied before the asynchronous work, because RefreshData later
            // replaces the list.
            var historyConnections = this.CurrentConnectionHistories.ToList();

            if (historyConnections.Count == 0)
                return;

            // The confirmation shows the number of rows and the lowercased header title.
            if (!UIManager.ShowConfirmationMessage(string.Format(MsgResources.DoYouReallyWantToDeleteXY, historyConnections.Count, HeaderTitle.ToLower())))
                return;

            // The deletes run under a wait indicator, and the list is reloaded once they all
            // finish.
            UIManager.ShowWaitProgress(MsgResources.Deleting, () =>
            {
                historyConnections.ForEach(x =>
                {
                    // In deleted mode, each row removes all history for its connection in the
                    // vault scope chosen by PrivateVaultMode. Otherwise only that one version of
                    // Connection is removed, identified by its ID and Uuid.
                    if (DeleteMode)
                    {
                        var filter = new Daldevel.RemoteDesktopManager.Business.Entities.DeleteHistoryFilter()
                        {
                            Scope = _dataSource.PrivateVaultMode 
                                ? Daldevel.RemoteDesktopManager.Business.Entities.DeleteHistoryScope.IncludingPrivateVault 
                                : Daldevel.RemoteDesktopManager.Business.Entities.DeleteHistoryScope.IncludingHomeAndSharedVault,
                            ConnectionID = x.ConnectionID
                        };
                        _dataSource.Log.DeleteHistory(filter);
                    }
                    else
                    {
                        var filter = new Daldevel.RemoteDesktopManager.Business.Entities.DeleteHistoryFilter()
                        {
                            Scope = Daldevel.RemoteDesktopManager.Business.Entities.DeleteHistoryScope.Entry,
                            ConnectionID = Connection.ID,
                            HistoryID = x.ID,
                            HistoryUuid = x.Uuid
                        };
                        _dataSource.Log.DeleteHistory(filter);
                    }
                });

                this.RefreshData();
            });
        }

        private void mnuDeleteAll_Click(object sender, EventArgs e)
        {
            // Takes every row in ListModel, not just the selection; in deleted mode, this issues
            // one connection-wide delete per row.
            var histories = this.ListModel.ToList();

            if (histories.Count == 0)
                return;

            if (!UIManager.ShowConfirmationMessage(string.Format(MsgResources.DoYouReallyWantToDeleteXY, UIResources.lblAll.ToLower(), HeaderTitle.ToLower())))
                return;

            UIManager.ShowWaitProgress(MsgResources.Deleting, () =>
            {
                histories.ForEach(x =>
                {
                    // Logs that use the legacy methods take the ids directly; the others get the
                    // same DeleteHistoryFilter scopes that mnuDelete_Click builds.
                    if (_dataSource.Log.UseLegacyDeleteHistoryMethods)
                    {
                        if (DeleteMode)
                        {
                            ConnectionManager.DataSource.Log.EntriesDeleteHistoryLegacy(x.ConnectionID);
                        }
                        else
                        {
                            ConnectionManager.DataSource.Log.DeleteHistoryLegacy(x.ConnectionID, x.ID, x.Uuid);
                        }
                    }
                    else
                    {
                        if (DeleteMode)
                        {
                            var filter = new Daldevel.RemoteDesktopManager.Business.Entities.DeleteHistoryFilter()
                            {
                                Scope = _dataSource.PrivateVaultMode 
                                    ? Daldevel.RemoteDesktopManager.Business.Entities.DeleteHistoryScope.IncludingPrivateVault 
                                    : Daldevel.RemoteDesktopManager.Business.Entities.DeleteHistoryScope.IncludingHomeAndSharedVault,
                                ConnectionID = x.ConnectionID
                            };
                            _dataSource.Log.DeleteHistory(filter);
                        }
                        else
                        {
                            var filter = new Daldevel.RemoteDesktopManager.Business.Entities.DeleteHistoryFilter()
                            {
                                Scope = Daldevel.RemoteDesktopManager.Business.Entities.DeleteHistoryScope.Entry,
                                ConnectionID = Connection.ID,
                                HistoryID = x.ID,
                                HistoryUuid = x.Uuid
                            };

                            _dataSource.Log.DeleteHistory(filter);
                        }
                    }
                });
                
                this.RefreshData();
            });
        }

        private void mnuResurrectSession_Click(object sender, EventArgs e)
        {
            var list = CurrentConnectionHistories;

            if (list.Length == 0)
                return;

            // Rows whose ConnectionType equals 92 are left out. Each remaining row is paired with
            // its connection rebuilt from the log, plus the SharedTemplate and SecurityGroup
            // values read from the history row.
            List<(ConnectionHistoryEntityModel History, Connection HistoryConnection, bool ImportParameter, bool SharedTemplate, Guid? SecurityGroup)> connectionsToDelete = list.Where(h => h.ConnectionHistoryEntity.ConnectionType != 92).Select(h => (h, _dataSource.Log.GetConnectionFromHistory(h.ConnectionID, h.ID, h.Uuid), false, h.SharedTemplate, h.ConnectionHistoryEntity.SecurityGroup)).ToList();

            List<Connection> connectionsToImport = new List<Connection>();

            // Copies SharedTemplate onto the rebuilt connection, and SecurityGroup only when it
            // has a value. If a row throws, the error is logged and that connection is not
            // imported.
            connectionsToDelete.ForEach(cb =>
            {
                try
                {
                    cb.HistoryConnection.SharedTemplate = cb.SharedTemplate;

                    if (cb.SecurityGroup.HasValue)
                    {
                        cb.HistoryConnection.SecurityGroup = cb.SecurityGroup.Value;
                    }

                    connectionsToImport.Add(cb.HistoryConnection);
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex);
                }
            }
        );

            try
            {
                // A null result, or one with nothing added, ends the action silently, with no
                // message and no refresh.
                var result = Daldevel.RemoteDesktopManager.Managers.ImportExportManager.ImportFromRDMFile(null, connectionsToImport.ToArray(), false);

                if (result == null)
                    return;

                if (result.Added.IsNullOrEmpty())
                    return;

                // The attachment hook receives the connection ids of every collected row,
                // including any whose preparation failed.
                if (ConnectionManager.DataSource.Attachment.IsSupported)
                    ConnectionManager.DataSource.Attachment.DoAfterSessionResurrected(connectionsToDelete.Select(x => x.HistoryConnection.ConnectionID).ToArray());
                
                // The failed count is the selection size minus the added count, so rows left out
                // or that failed preparation count as failed: 3 selected and 2 added reports 2
                // resurrected and 1 failed.
                UIManager.ShowMessage(String.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.XConnectionsWereResurrectedAndYConnectionsFailed, result.Added.Count(), list.Length - result.Added.Length));

                this.RefreshData();
                NeedRefresh = true;
            }
            catch (Exception ex)
            {
                // Any exception from the import or the follow-up steps is logged silently, with no
                // message to the user.
                LogManager.LogSilentError(ex, true);
            }
        }

        #endregion

        private void mnuRevert_Click(object sender, EventArgs e)
        {
            // Acts on a single history: the clicked row, or else the first selected row.
            var connection = this.CurrentOrClickedConnectionHistory;

            if (connection == null)
                return;

            // Falls back to the current UI engine's data source when the handle or coder
            // constructors left _dataSource null.
            var dataSource = _dataSource ?? Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.CurrentUIEngine.DataSource;

            // When the log supports its own revert, it receives the history entity directly;
            // otherwise the historical connection is rebuilt and saved.
            if (dataSource.Log.IsCustomRevertSupported)
            {
                dataSource.Log.RevertEntry(connection.ConnectionHistoryEntity);
                this.RefreshData();
                NeedRefresh = true;
            }
            else
            {
                var historyConnection = dataSource.Log.GetConnectionFromHistory(connection.ConnectionID, connection.ID, connection.Uuid);

                try
                {
                    // Retrieve Embedded Attachment if supported
                    if (dataSource.AttachmentHistorySupported)
                    {
                        // Embedded document data is not inside the rebuilt connection, so it is
                        // fetched from attachment history by AttachmentHistoryID and reattached.
                        if (ConnectionDefinitionManager.IsDocumentType(historyConnection, false))
                        {
                            if (historyConnection.Document.DocumentDataMode == DocumentDataMode.EmbeddedData)
                            {
                                var attachment = dataSource.Attachment.GetDocument(connection.ConnectionHistoryEntity.AttachmentHistoryID);
                                historyConnection.EmbeddedDataInfo = new global::RemoteDesktopManager.AddOn.EmbeddedDataInfo(attachment, string.Empty);
                            }
                        }
                    }

                    // Saves the rebuilt historical connection through the chosen data source
                    // before confirming and reloading.
                    ConnectionManager.SaveConnection(dataSource, historyConnection);
                    UIManager.ShowMessage(MsgResources.TheSessionHasBeenReverted);

                    this.RefreshData();
                    NeedRefresh = true;
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex);
                    UIManager.ShowErrorMessage(MsgResources.UnableToResurrectTheSession);
                }
            }
        }
    }
}
