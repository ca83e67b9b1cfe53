/*
 * Shows the saved history of one connection, or the list of deleted connections, in an AppKit
 * table, and lets the user compare, revert, delete or resurrect entries. Which of the two modes
 * applies is fixed by the constructor used and stored in _deleteMode. RefreshData fills _list from
 * the data source log, and ListModel_OnListChanged copies the list into the array controller as
 * wrapped models. Selection changes in the array controller reach ObserveValue, which updates the
 * current entry and calls RefreshViews to notify the key-value bindings the dialog buttons depend
 * on. Each action works on CurrentConnectionHistories and ends by reloading through RefreshData.
 */
using AppKit;
using Client;
using RemoteDesktopManager;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;
using Client.Scaffolds;
using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionHistoryViewController")]
    public class ConnectionHistoryViewController : BaseViewController
    {
        /// <summary>
        /// Data source captured at construction; it stays null when the controller is built through
        /// the handle or coder constructors, which is why RevertEntry falls back to the current
        /// engine's source.
        /// </summary>
        readonly BaseConnectionDataSource _datasource;
        /// <summary>
        /// True lists deleted connections for all entries; false lists the history of the single
        /// Connection passed in.
        /// </summary>
        readonly bool _deleteMode;
        bool _canCompare;
        ConnectionHistoryEntityModel _currentConnectionHistories;
        bool _hasContent;
        Connection _connection;
        readonly NSButton btnCompare = new NSButton();
        readonly NSButton btnDelete = new NSButton();
        readonly NSButton btnDeleteAll = new NSButton();
        readonly NSButton btnResurrect = new NSButton();
        readonly NSButton btnRevert = new NSButton();
        /// <summary>
        /// Source list for the table; changes to it are copied into acList by
        /// ListModel_OnListChanged.
        /// </summary>
        ObservableList<ConnectionHistoryEntity> _list = new ObservableList<ConnectionHistoryEntity>();
        /// <summary>
        /// Default ordering is by ModifiedDate, newest first (ascending is false).
        /// </summary>
        NSSortDescriptor[] _sortStatus = { new NSSortDescriptor("ModifiedDate", false) };
        public ConnectionHistoryViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionHistoryViewController(NSCoder coder) : base(coder)
        {
            
        }
        
        /// <summary>
        /// Parameterless construction selects delete mode, so RefreshData loads deleted entries and
        /// no Connection is needed.
        /// </summary>
        public ConnectionHistoryViewController() : base("ConnectionHistoryViewController", NSBundle.MainBundle)
        {
            _deleteMode = true;
			_datasource = Managers.EngineCurrencyManager.CurrentUIEngine.DataSource;
        }

        /// <summary>
        /// Connection construction selects history mode; RefreshData then reads the history for
        /// connection.ID, so the argument must not be null.
        /// </summary>
        public ConnectionHistoryViewController(Connection connection) : base("ConnectionHistoryViewController", NSBundle.MainBundle)
        {
            Connection = connection;
            _deleteMode = false;
			_datasource = Managers.EngineCurrencyManager.CurrentUIEngine.DataSource;
        }

        [Outlet]
        NSArrayController acList { get; set; }

        [Outlet]
        HeaderView headerView { get; set; }

        [Outlet]
        NSTableView tvList { get; set; }

        /// <summary>
        /// Each exported action forwards to the event handler overload of the same name, so menu
        /// items and the dialog buttons share one code path.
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
        /// Disposes each outlet that is still set and clears it, so a second call finds nulls and
        /// does nothing.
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

        /// <summary>
        /// Extra buttons placed in the host dialog: delete mode offers resurrect, delete and delete
        /// all; history mode offers compare, delete, delete all and revert.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
	            return _deleteMode ? 
		            new[] { btnResurrect, btnDelete, btnDeleteAll } 
		            : new[] { btnCompare, btnDelete, btnDeleteAll, btnRevert };
            }
        }

		[Export("canCompare")]
		public bool CanCompare
		{
			get => _canCompare;
            set
            {
                // The will/did change pair is what lets the bound Compare button see the new
                // value; setting the field alone would not update the binding.
                this.WillChangeValue("canCompare");
                _canCompare = value;
                this.DidChangeValue("canCompare");
            }
		}

        [Export("canDeleteHistory")]
        public bool CanDeleteHistory
        {
	        // Computed on every read from the connection service's log; RefreshViews sends change
	        // notifications for this key because nothing else signals when it changes.
	        get => Kernel.ConnectionService.DataSource.Log.IsVersionHistoryDeleteSupported;
        }

        public Connection Connection
        {
            get => _connection;
            private set => _connection = value;
        }

        /// <summary>
        /// Entries the actions work on. A clicked row (for example from a context menu) wins when
        /// fewer than two rows are selected: with row 4 clicked and one other row selected, only
        /// row 4 is returned. With two or more selected rows, the selection is returned even if a
        /// row was clicked. Empty when nothing is selected or clicked, or when the outlets are not
        /// yet connected.
        /// </summary>
        public ConnectionHistoryEntityModel[] CurrentConnectionHistories
        {
            get
            {
                if (HasSelectionOrClickedRow)
                {
                    if (tvList != null && acList != null)
                    {
                        if (tvList.ClickedRow > -1)
                        {
                            if (acList.SelectedObjects.Length < 2)
                            {
                                if (acList.ArrangedObjects()[tvList.ClickedRow] is ConnectionHistoryEntityModel entity)
                                {
                                    return new[] { entity };
                                }
                            }
                        }

                        return acList.SelectedObjects.Cast<ConnectionHistoryEntityModel>().ToArray();
                    }
                }

	            return new ConnectionHistoryEntityModel[] { };
            }
        }

        [Export("currentConnectionHistory")]
        public ConnectionHistoryEntityModel CurrentConnectionHistory
        {
            get => _currentConnectionHistories;
            set
            {
                this.WillChangeValue("currentConnectionHistory");
                _currentConnectionHistories = value;
                this.DidChangeValue("currentConnectionHistory");
            }
        }

        /// <summary>
        /// First entry of CurrentConnectionHistories, or null when it is empty; RevertEntry works
        /// on this single entry.
        /// </summary>
        public ConnectionHistoryEntityModel CurrentOrClickedConnectionHistory => CurrentConnectionHistories.Length == 0 ? null : CurrentConnectionHistories[0];

		[Export("deleteMode")]
        public bool DeleteMode => _deleteMode;

        [Export("hasContent")]
        public bool HasContent
        {
            get => _hasContent;
            set
            {
                this.WillChangeValue("hasContent");
                _hasContent = value;
                this.DidChangeValue("hasContent");
            }
        }

        [Export("hasSelection")]
        public bool HasSelection => acList.SelectedObjects.Any();

		/// <summary>
		/// Computed value without a backing field; RefreshViews posts manual change notifications
		/// so bound controls re-read it.
		/// </summary>
		[Export("hasSelectionOrClickedRow")]
        public bool HasSelectionOrClickedRow => (tvList.ClickedRow > -1) || acList.SelectedObjects.Any();

        [Export("headerImage")]
        public NSImage HeaderImage => _deleteMode ? (NSImage)ImageResources.RibbonTrashLarge : (NSImage)ImageResources.RibbonEntryHistoryLarge;

        [Export("headerTitle")]
        public string HeaderTitle => _deleteMode ? UIResources.FrmConnectionViewDelted_WizardTitle : UIResources.FrmConnectionViewHistory_WizardTitle;

        public ObservableList<ConnectionHistoryEntity> ListModel => _list;

        /// <summary>
        /// Set after a successful revert or resurrect so the caller can tell that connection data
        /// changed.
        /// </summary>
        public bool NeedRefresh { get; private set; }

        /// <summary>
        /// A new set of descriptors is stored only when it has no ModifiedDate key; when it does,
        /// _sortStatus is kept, but the change notifications are still sent.
        /// </summary>
        [Export("sortDescriptors")]
        public NSSortDescriptor[] SortDescriptors
        {
            get => _sortStatus;
            set
            {
                this.WillChangeValue("sortDescriptors");
                if (value.Cast<NSSortDescriptor>().FirstOrDefault(d => d.Key == "ModifiedDate") == null)
                {
                    _sortStatus = value;
                }
                this.DidChangeValue("sortDescriptors");
            }
        }

        public new ConnectionHistoryView View => (ConnectionHistoryView)base.View;
        public bool ViewDeletedMode { get; set; } = false;

        /// <summary>
        /// Configures the host dialog and the extra buttons, then starts observing the array
        /// controller and the list before the first RefreshData, so the initial load already
        /// reaches the table.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = UIResources.FrmConnectionViewHistory_WizardTitle;
            headerView.Image = ImageResources.RibbonEntryHistoryLarge;

            // Only a close button is kept when hosted in a dialog: Cancel is hidden and OK is
            // relabelled.
            if (DialogHost != null)
            {
                DialogHost.CancelButton.Hidden = true;
                DialogHost.OKButton.Title = UIResources.butClose;
            }

            btnCompare.Title = UIResources.butCompare;
            btnCompare.BezelStyle = NSBezelStyle.Rounded;
            btnCompare.Activated += mnuCompare_Click;
            // Each button's enabled and hidden states are bound by key name to exported properties
            // of this controller, so those properties must raise change notifications for the
            // buttons to update.
            btnCompare.Bind(AppkitConstants.ContentEnabled.ToNSString(), this, "canCompare", ObjectHelper.NSDictionaryEmpty);
            btnCompare.Bind(AppkitConstants.Hidden.ToNSString(), this, "deleteMode", ObjectHelper.NSDictionaryEmpty);

            btnDelete.Title = UIResources.butDelete;
            btnDelete.BezelStyle = NSBezelStyle.Rounded;
            btnDelete.Activated += mnuDelete_Click;
            btnDelete.Bind(AppkitConstants.ContentEnabled.ToNSString(),  this, "hasSelectionOrClickedRow", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            btnDelete.Bind(AppkitConstants.ContentValueBinding.ToNSString(),  this, "canDeleteHistory", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            btnDelete.Bind(AppkitConstants.Hidden.ToNSString(),  this, "hasSelection", ObjectHelper.NSDictionaryEmpty);

            btnDeleteAll.Title = UIResources.butDeleteAll;
            btnDeleteAll.BezelStyle = NSBezelStyle.Rounded;
            btnDeleteAll.Activated += mnuDeleteAll_Click;
            btnDeleteAll.Bind(AppkitConstants.ContentEnabled.ToNSString(),  this, "canDeleteHistory", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            btnDeleteAll.Bind(AppkitConstants.ContentValueBinding.ToNSString(),  this, "canDeleteHistory", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            btnDeleteAll.Bind(AppkitConstants.Hidden.ToNSString(), this, "hasContent", ObjectHelper.NSDictionaryEmpty);

            btnResurrect.Title = UIResources.butResurrectSession;
            btnResurrect.BezelStyle = NSBezelStyle.Rounded;
            btnResurrect.Activated += mnuResurrectSession_Click;
            btnResurrect.Bind(AppkitConstants.ContentEnabled.ToNSString(), this, "canDeleteHistory", ObjectHelper.NSDictionaryEmpty);
            btnResurrect.Bind(AppkitConstants.Hidden.ToNSString(), this, "deleteMode", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            btnRevert.Title = UIResources.butRevert;
            btnRevert.BezelStyle = NSBezelStyle.Rounded;
            btnRevert.Activated += mnuRevert_Click;
            btnRevert.Bind(AppkitConstants.ContentEnabled.ToNSString(), this, "canDeleteHistory", ObjectHelper.NSDictionaryEmpty);
            btnRevert.Bind(AppkitConstants.Hidden.ToNSString(), this, "deleteMode", ObjectHelper.NSDictionaryEmpty);

            // Registers for selection changes; the matching RemoveObserver is in Release, so the
            // two must stay paired.
            acList.AddObserver(this, new NSString("selectedIndex"), NSKeyValueObservingOptions.New, IntPtr.Zero);
            // From here on, changes to the list are copied into acList.
            ListModel.OnListChanged += ListModel_OnListChanged;

            RefreshData();
        }

        /// <summary>
        /// Only selectedIndex changes coming from acList are handled here; every other notification
        /// is passed to the base implementation.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            if ((string)keyPath == "selectedIndex")
            {
                if (ofObject == acList)
                {
                    // Keeps CurrentConnectionHistory equal to the first current entry, or null
                    // when nothing is selected or clicked.
                    if (CurrentConnectionHistories.Length == 0)
                    {
                        CurrentConnectionHistory = null;
                    }
                    else
                    {
                        CurrentConnectionHistory = CurrentConnectionHistories[0];
                    }

					// Refreshes the button states for the new selection, including whether exactly
					// two entries can be compared.
					RefreshViews();
                    return;
                }
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        /// <summary>
        /// Reloads the entries from the log. Returns without changing anything when the log, the
        /// list or the table is missing, or when the log returns null. An empty array still clears
        /// the list.
        /// </summary>
        public void RefreshData()
        {
            if (Managers.ConnectionManager.DataSource?.Log == null || _list == null || tvList == null)
            {
                return;
            }

            ConnectionHistoryEntity[] lOriginalHistoryArray;

            // Delete mode reads every deleted entry; history mode reads only the entries of
            // Connection.ID.
            if (_deleteMode)
            {
                lOriginalHistoryArray = Managers.ConnectionManager.DataSource.Log.GetHistoryDeleted();
            }
            else
            {
                lOriginalHistoryArray = Managers.ConnectionManager.DataSource.Log.GetHistory(Connection.ID);
            }

            if (lOriginalHistoryArray == null) { return; }

            // Clearing first replaces the old entries instead of appending to them;
            // ListModel_OnListChanged rebuilds acList from the whole list each time.
            _list.Clear();

            _list.AddRange(lOriginalHistoryArray);
            tvList.ReloadData();

			RefreshViews();
        }

        /// <summary>
        /// The observer is removed only after the base release succeeds; when it fails, the
        /// registration stays in place and false is returned.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }
            acList.RemoveObserver(this, new NSString("selectedIndex"), IntPtr.Zero);

            return true;
        }

        //btnCompare
		private void mnuCompare_Click(object sender, EventArgs e)
        {
            CompareEntries();

        }

        //btnDelete
        private void mnuDelete_Click(object sender, EventArgs e)
        {
            // Snapshot taken before the dialog opens, so the deleted entries are exactly those
            // current when the button was pressed.
            var selections = CurrentConnectionHistories.Cast<ConnectionHistoryEntityModel>().ToList();

            if (selections.Count == 0)
            {
                return;
            }

            // The confirmation text receives the entry count and the lower-cased header title, for
            // example 3 and the history title.
            if (!Daldevel.Utils.AppKitUtils.ShowConfirmMessage(string.Format(MsgResources.DoYouReallyWantToDeleteXY, selections.Count, HeaderTitle.ToLower())))
            {
                 return;
            }

            // Deletion runs inside a progress dialog; each entry is tried on its own, a failure is
            // logged and the loop goes on, and RefreshData runs once after all entries.
            Daldevel.Utils.AppKitUtils.ShowMessageTaskDialog(MsgResources.Deleting, () =>
            {
                selections.ForEach(ch =>
                {
                    try
                    {
                        // The log decides between the legacy calls and the filter-based
                        // DeleteHistory call.
                        if (_datasource.Log.UseLegacyDeleteHistoryMethods)
                        {
	                        if (_deleteMode)
	                        {
		                        Managers.ConnectionManager.DataSource.Log.EntriesDeleteHistoryLegacy(ch.ConnectionID);
	                        }
	                        else
	                        {
		                        Managers.ConnectionManager.DataSource.Log.DeleteHistoryLegacy(ch.ConnectionID, ch.ID, ch.Uuid);
	                        }
                        }
                        else
                        {
	                        // In delete mode an entry stands for a whole deleted connection, so
	                        // the filter covers all history of ch.ConnectionID: only the owner's
	                        // vault in private vault mode, otherwise all vaults.
	                        if (_deleteMode)
	                        {
		                        _datasource.Log.DeleteHistory(new DeleteHistoryFilter()
		                        {
			                        Scope = _datasource.PrivateVaultMode ? DeleteHistoryScope.OwnerVaultOnly : DeleteHistoryScope.All,
			                        ConnectionID = ch.ConnectionID
		                        });
	                        }
	                        else
	                        {
                                // In history mode the filter names one history entry by connection
                                // ID, history ID and UUID.
                                var lReturn = _datasource.Log.DeleteHistory(new DeleteHistoryFilter()
                                {
				                    Scope = DeleteHistoryScope.ByConnectionIdAndHistoryId,
				                    ConnectionID = Connection.ID,
									HistoryID = ch.ID,
									HistoryUuid = ch.Uuid
                                });
	                        }
                        }
                    }
                    catch (Exception exception)
                    {
                        LogManager.LogError(exception);
                    }
                });

                RefreshData();
            });
        }

        //btnDeleteAll
        private void mnuDeleteAll_Click(object sender, EventArgs e)
        {
            // Delete all works on every loaded entry, not on the selection, and uses the same
            // per-entry deletion as mnuDelete_Click.
            var selections = ListModel.ToList();

            if (selections.Count == 0)
            {
                return;
            }

            // The confirmation text uses the lower-cased "all" label where mnuDelete_Click uses
            // the count.
            if (!Daldevel.Utils.AppKitUtils.ShowConfirmMessage(string.Format(MsgResources.DoYouReallyWantToDeleteXY, UIResources.lblAll.ToLower(), HeaderTitle.ToLower())))
            {
                return;
            }

            Daldevel.Utils.AppKitUtils.ShowMessageTaskDialog(MsgResources.Deleting, () =>
            {
                selections.ForEach(ch =>
                {
                    try
                    {
                        if (_datasource.Log.UseLegacyDeleteHistoryMethods)
                        {
	                        if (_deleteMode)
	                        {
		                        Managers.ConnectionManager.DataSource.Log.EntriesDeleteHistoryLegacy(ch.ConnectionID);
	                        }
	                        else
	                        {
		                        Managers.ConnectionManager.DataSource.Log.DeleteHistoryLegacy(ch.ConnectionID, ch.ID, ch.Uuid);
	                        }
                        }
                        else
                        {
	                        if (_deleteMode)
	                        {
                                _datasource.Log.DeleteHistory(new DeleteHistoryFilter(){
	                                Scope = _datasource.PrivateVaultMode ? DeleteHistoryScope.OwnerVaultOnly : DeleteHistoryScope.All,
	                                ConnectionID = ch.ConnectionID
                                });
	                        }
	                        else
	                        {
		                        var lReturn = _datasource.Log.DeleteHistory(new DeleteHistoryFilter()
		                        {
									Scope = DeleteHistoryScope.ByConnectionIdAndHistoryId,
			                        ConnectionID = Connection.ID,
									HistoryID = ch.ID,
									HistoryUuid = ch.Uuid
		                        });
	                        }
                        }
                    }
                    catch (Exception exception)
                    {
						LogManager.LogError(exception);
                    }
                });

                RefreshData();
            });
        }

        //btnResurrect
        private void mnuResurrectSession_Click(object sender, EventArgs e)
        {
            ResurectSession();
        }

        //btnRevert
        private void mnuRevert_Click(object sender, EventArgs e)
        {
            RevertEntry();
        }

		/// <summary>
		/// Needs exactly two entries, which is the same condition RefreshViews uses to set
		/// CanCompare.
		/// </summary>
		private void CompareEntries()
        {
            if (CurrentConnectionHistories.Length != 2)
            {
                return;
            }
			// Sorted by ModifiedDate ascending, so index 0 is the entry with the earlier date and
			// index 1 the later one.
			var lOrderedSessions = CurrentConnectionHistories.OrderBy(x => x.ModifiedDate).ToList();
			var lRecentSession  = lOrderedSessions[0];
            if (lRecentSession == null)
            {
                return;
            }

            var oRecentSession = lOrderedSessions[1];
            if (oRecentSession == null)
            {
                return;
            }

            // Each side of the diff is the connection rebuilt from the log for that history entry
            // and serialized to a string.
            string lCompareRecentSession =
	            SerializationManager.SaveObjectToString(Managers.ConnectionManager.DataSource.Log.GetConnectionFromHistory(lRecentSession.ConnectionID, lRecentSession.ID, lRecentSession.Uuid));

			string lCompareOldSession =
				SerializationManager.SaveObjectToString(Managers.ConnectionManager.DataSource.Log.GetConnectionFromHistory(oRecentSession.ConnectionID, oRecentSession.ID, oRecentSession.Uuid));

			// Headers take the form "Name (ModifiedDate)" so the two sides can be told apart in
			// the diff view.
			var lRecentHeader = $"{lRecentSession.Name} ({lRecentSession.ModifiedDate})";
            var oRecentHeader = $"{oRecentSession.Name} ({oRecentSession.ModifiedDate})";

            // The two serialized versions are turned into diff HTML using the XmlSessionDiff.xslt
            // resource text, then shown in the compare view.
            var result = DiffPlexHelper.GenerateDiffHtml(lRecentHeader, lCompareRecentSession, oRecentHeader, lCompareOldSession, ManifestManager.GetText(@"XmlSessionDiff.xslt"));
            var diffDlg = Kernel.UIService.ShowCompareView(result);
        }

        /// <summary>
        /// Restores the connection as saved in the first current history entry.
        /// </summary>
        private void RevertEntry()
        {
            var currentSelection = CurrentOrClickedConnectionHistory;

            if (currentSelection == null)
            {
                return;
            }

	        var source = _datasource ?? Managers.EngineCurrencyManager.CurrentUIEngine.DataSource;
            var log = source.Log;

            // A log with its own revert handles the entry directly, and the generic save path
            // below is skipped.
            if (log.IsCustomRevertSupported)
            {
				log.RevertEntry(currentSelection.ConnectionHistoryEntity);
				RefreshData();
				NeedRefresh = true;
				return;
            }

			// Without a custom revert, the connection is rebuilt from the history entry and saved
			// back over the current one.
			var lConnection = source.Log.GetConnectionFromHistory(currentSelection.ConnectionID, currentSelection.ID, currentSelection.Uuid);

            try
            {
				// For document entries whose data is embedded in an attachment, the document bytes
				// are fetched by the entry's AttachmentHistoryID, so the saved connection carries
				// the matching version of the document.
				if (source.AttachmentHistorySupported)
				{
					if (ConnectionDefinitionManager.IsDocumentType(lConnection))
					{
						if (lConnection.Document.DocumentDataMode == DocumentDataMode.EmbeddedInAttachment)
						{
							byte[] lNewNotes = source.Attachment.GetDocument(currentSelection.ConnectionHistoryEntity.AttachmentHistoryID);
							lConnection.EmbeddedDataInfo = new EmbeddedDataInfo(lNewNotes, string.Empty);
						}
					}
				}

				// The save goes through the connection service, with
				// ConnectionDataSourceDestination.Auto for the destination.
				Kernel.ConnectionService.SaveConnection(source, lConnection, null, ConnectionDataSourceDestination.Auto, true);
				Daldevel.Utils.AppKitUtils.ShowMessage(MsgResources.TheSessionHasBeenReverted);
				RefreshData();
				NeedRefresh = true;
			}
            catch (Exception exception)
            {
				LogManager.LogError(exception);
				Daldevel.Utils.AppKitUtils.ShowMessage(MsgResources.UnableToResurrectTheSession);
				return;
			}
        }

        /// <summary>
        /// Recreates deleted connections from the current entries by importing the rebuilt
        /// connections back into the data source.
        /// </summary>
        private void ResurectSession()
        {
            if (CurrentConnectionHistories.Length == 0)
            {
                return;
            }

			// Each record pairs the connection rebuilt from the log with the history model it came
			// from.
			var records = CurrentConnectionHistories.Select(c => new { Connection = Managers.ConnectionManager.DataSource.Log.GetConnectionFromHistory(c.ConnectionID, c.ID, c.Uuid), CurrentConnection = c }).ToArray();

			var lConnList = new List<Connection>();
			// SharedTemplate is always copied from the history model, and the security group only
			// when the model has one. A record that throws here is logged and left out of the
			// import.
			records.ForEach(c =>
			{
				try
				{
					c.Connection.SharedTemplate = c.CurrentConnection.SharedTemplate;
					if (c.CurrentConnection.SecurityGroup != null)
					{
						c.Connection.SecurityGroup = c.CurrentConnection.SecurityGroup.Value;
					}
					lConnList.Add(c.Connection);
				}
				catch (Exception exception)
				{
					LogManager.LogError(exception);
				}
			});
			try
			{
				// Imports every connection that survived the loop in one call.
				var lImportResult = ImportExportManager.ImportFromRDMFile(connections: lConnList.ToArray());

				// Attachment post-processing runs only when at least one connection was added and
				// the data source supports attachments; it receives the IDs of all records, not
				// just the added ones.
				if (lImportResult != null && !lImportResult.Added.IsNullOrEmpty())
				{
					var lDataSource = ConnectionManager.DataSource;

					if (lDataSource.Attachment.IsSupported)
					{
						var lDataSouceAttachment = ConnectionManager.DataSource.Attachment;
						lDataSouceAttachment.DoAfterSessionResurrected(records.Select(r => r.Connection.ID).ToArray());
					}
				}

				// Reports successes and failures against the number of records: with 3 selected
				// entries and 2 added, the message shows 2 resurrected and 1 failed.
				Daldevel.Utils.AppKitUtils.ShowMessage(String.Format(MsgResources.XConnectionsWereResurrectedAndYConnectionsFailed, lImportResult.Added.Count(), records.Length - lImportResult.Added.Length));
				RefreshData();
				NeedRefresh = true;
			}
			catch (Exception e)
			{
				LogManager.LogSilentError(e);
			}
        }

        /// <summary>
        /// Updates the bound state after a reload or a selection change: hasContent from the
        /// arranged object count, empty change notifications for the two computed keys, and
        /// CanCompare true only when exactly two entries are current.
        /// </summary>
        private void RefreshViews()
        {
            HasContent = acList.ArrangedObjects().Length != 0;
            this.WillChangeValue("canDeleteHistory");
            this.DidChangeValue("canDeleteHistory");
            this.WillChangeValue("hasSelectionOrClickedRow");
            this.DidChangeValue("hasSelectionOrClickedRow");
	        CanCompare = CurrentConnectionHistories.Length == 2;
        }

        /// <summary>
        /// Rebuilds acList from the whole list on each change: first it removes every arranged
        /// object, then it adds one ConnectionHistoryEntityModel per entity, so models wrap
        /// entities from the latest state of the list.
        /// </summary>
        private void ListModel_OnListChanged(ObservableList<ConnectionHistoryEntity> obj)
        {
            var range = new NSRange(0, acList.ArrangedObjects().Count());
            var indexSet = NSIndexSet.FromNSRange(range);

            acList.Remove(indexSet);
            foreach (var historyEntity in ListModel)
            {
                acList.AddObject(new ConnectionHistoryEntityModel(historyEntity));
            }
        }
    }
}
