/*
 * Shows the backup history of one data source in a table inside a dialog host, and lets the user
 * delete a backup, edit its note, star it, or pick one to restore. LoadBackupHistory stores the
 * mode and data source name, fetches the histories, and publishes a DataTable through the
 * KVO-notified listModel; the table columns bound in AwakeFromNib display that model. Selection is
 * read back from the array controller as row dictionaries, and their "ID" text is parsed to find
 * the matching RDMOBackupHistory. Each change action calls RDMOManager and then Reload, which
 * rebuilds the whole table with the same source and mode.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AppKit;
using Core.Graphics;
using Core.Interfaces;
using Core;
using Daldevel.Mac;
using Client;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Exception = System.Exception;
using IntPtr = System.IntPtr;
using Enum = System.Enum;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register("RDMOBackupHistoryViewController")]
    public class RDMOBackupHistoryViewController : Client.BaseViewController
    {
        #region Variables

        Client.HeaderView __headerView;
        AppKit.NSArrayController __acList;
        AppKit.NSTableView __tvList;

        /// <summary>
        /// Set only by RestoreClick just before the dialog closes with OK; it is null if nothing
        /// matched the selection.
        /// </summary>
        RDMOBackupHistory __lastSelectedBackupHistory;
        DataTableModel __listModel;

        /// <summary>
        /// Null until LoadBackupHistory runs; Reload and every RDMOManager call reuse it.
        /// </summary>
        string __dataSourceName;
        public enum BackupHistoryMode
        {
            Manage,
            Restore
        }

        BackupHistoryMode __mode=BackupHistoryMode.Manage;
        /// <summary>
        /// Starts empty so SelectedBackupHistory returns null rather than failing before the first
        /// load.
        /// </summary>
        RDMOBackupHistory[] __backupHistories=new RDMOBackupHistory[0];

        Foundation.NSSortDescriptor[] __sortDescriptors=new Foundation.NSSortDescriptor[0];


        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public RDMOBackupHistoryViewController(IntPtr handle) : base(handle)
        {
        }
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public RDMOBackupHistoryViewController(NSCoder coder) : base(coder)
        {
        }

        public RDMOBackupHistoryViewController() : base("RDMOBackupHistoryViewController", Foundation.NSBundle.MainBundle)
        {
        }

        #endregion

        #region Properties

        [Outlet]
        AppKit.NSArrayController acList
        {
            get { return __acList; }
            set { __acList = value; }
        }

        [Outlet]
        Client.HeaderView headerView
        {
            get { return __headerView; }
            set { __headerView = value; }
        }

        [Outlet]
        AppKit.NSTableView tvList
        {
            get { return __tvList; }
            set { __tvList = value; }
        }

        [Action("butDeleteClick:")]
        void DeleteClick(Foundation.NSObject sender)
        {
            var id = SelectedId;
            if (id < 0)
                return;

            // The ID is padded to five digits to match the ID column, so 42 shows as "00042". The
            // manager's result is ignored and the list reloads either way.
            if (MessageBox.Confirm(string.Format(MsgResources.DoYouReallyWantToDeleteTheBackupX, id.ToString().PadLeft(5, '0'))))
            {
               	var res = RDMOManager.DeleteBackupHistory(DataSourceName, id);
                Reload();
            }
        }

        [Action("butNoteClick:")]
        void NoteClick(Foundation.NSObject sender)
        {
            var id = SelectedId;
            if (id < 0)
                return;

            // The sheet is seeded with the note of the first selected row, and the note is saved
            // only when the sheet returns OK.
            var vc = new RDMOBackupNoteViewController();

            var dial = vc;
            dial.Note = SelectedNote;
            if (DialogHelper.RunSheetForController(dial) == System.Windows.Forms.DialogResult.OK)
            {
            	var res = RDMOManager.SaveBackupHistoryNote(DataSourceName, id, dial.Note);
                Reload();
            }
        }

        [Action("butRefreshClick:")]
        void RefreshClick(Foundation.NSObject sender)
        {
            Reload();
        }

        [Action("butRestoreClick:")]
        void RestoreClick(Foundation.NSObject sender)
        {
            // Stores the selection, which may be null, so the caller can read it after the dialog
            // closes with OK.
            LastSelectedBackupHistory = SelectedBackupHistory;
            DialogHost.Close(System.Windows.Forms.DialogResult.OK);
        }

        [Action("butStarClick:")]
        void StarClick(Foundation.NSObject sender)
        {
            SelectedStar();
        }


        /// <summary>
        /// Each outlet is disposed and then nulled, so a second call skips it.
        /// </summary>
        void ReleaseUI()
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

        public RDMOBackupHistory LastSelectedBackupHistory
        {
            get { return __lastSelectedBackupHistory; }
            set { __lastSelectedBackupHistory = value; }
        }

        public RDMOBackupHistory SelectedBackupHistory
        {
            get
            {
                // -1 means no row; FirstOrDefault yields null if the parsed ID is not in the
                // fetched array.
                var id = SelectedId;
                if (id != -1)
                    return __backupHistories.FirstOrDefault(tank => tank.ID == id);

                return null;
            }
        }

        public int SelectedId
        {
        	get
        	{
        		// Only the first item counts; the text "00042" parses back to 42.
        		if (__selectedItems.Length > 0)
        			return int.Parse(__selectedItems[0]["ID"].ToString());

        		return -1;
        	}
        }

        public string SelectedNote
        {
        	get
        	{
        		if (__selectedItems.Length > 0)
        			return __selectedItems[0]["Note"].ToString();

        		return string.Empty;
        	}
        }

        public RDMOBackupHistoryView View
        {
            get { return (RDMOBackupHistoryView)base.View; }
        }

        string DataSourceName
        {
            get { return __dataSourceName; }
            set { __dataSourceName = value; }
        }

        [Export("hasSelection")]
        bool hasSelection
        {
            // Ignores a clicked row; in Restore mode the OK button's enabled state is bound to
            // this.
            get { return acList.SelectedObjects.Any(); }
        }

        [Export("hasSelectionOrClickedRow")]
        bool hasSelectionOrClickedRow
        {
        	get
        	{
        		// ClickedRow is -1 unless a row was clicked, for example when opening a context
        		// menu.
        		if (tvList.ClickedRow > -1)
        			return true;

        		return acList.SelectedObjects.Any();
        	}
        }

        [Export("isManageMode")]
        bool isManageMode
        {
            get { return Mode == BackupHistoryMode.Manage; }
        }

        [Export("listModel")]
        DataTableModel listModel
        {
            get { return __listModel; }
            set
            {
                // The change is announced by hand so bound views re-read the model.
                WillChangeValue("listModel");
                __listModel = value;
                DidChangeValue("listModel");
            }
        }

        BackupHistoryMode Mode
        {
            get { return __mode; }
            set { __mode = value; }
        }

        /// <summary>
        /// When a row was clicked and fewer than two rows are selected, only the clicked row is
        /// returned; otherwise all selected rows are returned. For example, with two rows selected,
        /// right-clicking a third returns the two selected rows. The result is empty when nothing
        /// is selected or an outlet is null.
        /// </summary>
        Foundation.NSDictionary[] __selectedItems
        {
        	get
        	{
        		if (hasSelectionOrClickedRow)
        		{
                    if (tvList != null && acList != null)
                    {

                        if (tvList.ClickedRow > -1)
                        {
                            if (acList.SelectedObjects.Length < 2)
                            {
                                // The clicked index is looked up in ArrangedObjects because table
                                // rows follow the arranged, sorted order, not the order of the
                                // underlying table.
                                var row = (Foundation.NSDictionary)((BindingNode)acList.ArrangedObjects()[(long)tvList.ClickedRow]).ContentObject;
                                if (row != null)
                                    return new []{row};
                            }
                        }

                        var selectedObjects = new System.Collections.Generic.List<Foundation.NSDictionary>();

                        acList.SelectedObjects.Cast<BindingNode>().ForEach(tank => selectedObjects.Add((Foundation.NSDictionary)tank.ContentObject));

                        return selectedObjects.ToArray();
                    }
        		}

        		return new Foundation.NSDictionary[]{};
        	}
        }

        [Export("sortDescriptors")]
        Foundation.NSSortDescriptor[] sortDescriptors
        {
            get { return __sortDescriptors; }
            set
            {
                WillChangeValue("sortDescriptors");
                __sortDescriptors = value;
                DidChangeValue("sortDescriptors");
            }
        }
        #endregion

        #region Methods

        #region Override Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.FrmRDMOBackupHistory_WizardTitle;
            headerView.Image = ImageResources.RibbonRDMOBackupLarge;

            // Each DataPropertyName must match a column name created in LoadBackupHistory.
            new []
            {
                new ImageColumnBinding{ Name = "Star", HeaderText = string.Empty, DataPropertyName = "Star", Width = 16 },
                new ColumnBinding{ Name = "ID", HeaderText = UIResources.gbId, DataPropertyName = "ID", Width = 50 },
                new ColumnBinding{ Name = "UtcDate", HeaderText = UIResources.gbDate, DataPropertyName = "UtcDate", Width = 130 },
                new ColumnBinding{ Name = "UserName", HeaderText = UIResources.gbUserName, DataPropertyName = "UserName", Width = 100 },
                new ColumnBinding{ Name = "MachineName", HeaderText = UIResources.gbMachineName, DataPropertyName = "MachineName", Width = 130 },
                new ColumnBinding{ Name = "Note", HeaderText = UIResources.gbNote, DataPropertyName = "Note", Width = 120 },
                new ColumnBinding{ Name = "EntryCount", HeaderText = UIResources.gbEntryCount, DataPropertyName = "EntryCount", Width = 65 },
                new ColumnBinding{ Name = "ItemCount", HeaderText = UIResources.gbItemCount, DataPropertyName = "ItemCount", Width = 65 },
                new ColumnBinding{ Name = "ManualBackup", HeaderText = UIResources.gbMode, DataPropertyName = "ManualBackup", Width = 80 }
            }.ForEach(column => ModelBinder.BindColumn(tvList, acList, column));

            // In Restore mode a double click acts as OK, but only while something is selected; in
            // Manage mode it toggles the star.
            tvList.DoubleClick += delegate(object sender, EventArgs e)
            {
                if (Mode == BackupHistoryMode.Restore)
                {
                    if (hasSelection)
                        DialogHost.OKButton.PerformClick(this);
                }
                else
                	SelectedStar();
            };

            // In Manage mode Cancel is hidden and OK is relabelled Close; Restore mode keeps
            // Cancel and binds OK to the selection.
            DialogHost.CancelButton.Hidden = isManageMode;
            DialogHost.OKButton.Title = !isManageMode ? UIResources.butOk : UIResources.butClose;

            if (!isManageMode)
            {
            	DialogHost.OKButton.Bind("enabled".ToNSString(), this, "hasSelection", ObjectHelper.NSDictionaryEmpty);

                // An empty menu replaces the table's context menu in Restore mode.
                tvList.Menu = new AppKit.NSMenu();
            }

            // The observer is removed in Release with the same key and context.
            acList.AddObserver(this, "selectionIndexes".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Raised once so bindings read the initial selection state.
            OnSelectionChanged();
        }

        public void LoadBackupHistory(string dataSourceName, BackupHistoryMode mode = BackupHistoryMode.Manage)
        {
            Mode = mode;

            DataSourceName = dataSourceName;

            // The array is reversed in place, so the table and the ID lookup both use the opposite
            // of the manager's order.
            __backupHistories = RDMOManager.GetBackupHistory(dataSourceName);
            
            Array.Reverse(__backupHistories);

            // These column names double as the keys that SelectedId and SelectedNote read ("ID",
            // "Note"); Star holds an image and the other columns hold text.
            var table = new Core.DataTable();

            table.Columns.Add(new DataColumn("Star", typeof(NSImage)));
            table.Columns.Add(new DataColumn("ID"));
            table.Columns.Add(new DataColumn("UtcDate"));
            table.Columns.Add(new DataColumn("UserName"));
            table.Columns.Add(new DataColumn("MachineName"));
            table.Columns.Add(new DataColumn("Note"));
            table.Columns.Add(new DataColumn("EntryCount"));
            table.Columns.Add(new DataColumn("ItemCount"));
            table.Columns.Add(new DataColumn("ManualBackup"));

            foreach (var info in __backupHistories)
                AddRow(info, table);

            // Assigning through the property raises the KVO notification the table binding needs.
            listModel = new DataTableModel(table);

            // Replacing the model can change the selection, so the computed selection properties
            // are refreshed.
            OnSelectionChanged();
        }


        public override void ObserveValue(Foundation.NSString keyPath, Foundation.NSObject ofObject, Foundation.NSDictionary change, IntPtr context)
        {
            // Only selectionIndexes changes from acList are handled here; everything else goes to
            // the base class.
            if ((string) keyPath == "selectionIndexes")
            {
                if (ofObject == acList)
                {
                    OnSelectionChanged();
                    return;
                }
            }
            base.ObserveValue(keyPath, ofObject, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // In Manage mode OK is labelled Close, so the dialog is closed with Cancel and false
            // is returned to stop the normal OK path.
            if (Mode == BackupHistoryMode.Manage)
            {
                DialogHost.Close(System.Windows.Forms.DialogResult.Cancel);

                return false;
            }

            return true;
        }

        /// <summary>
        /// The observer is removed only when the base release succeeds.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            acList.RemoveObserver(this, "selectionIndexes", IntPtr.Zero);

            return true;
        }

        #endregion

        /// <summary>
        /// Values must follow the column order set in LoadBackupHistory. A null Star leaves the
        /// cell blank, and the date is converted to local time and shown as the date format plus
        /// the short time.
        /// </summary>
        void AddRow(RDMOBackupHistory info, Core.DataTable dt)
        {
            var row = dt.Rows;

            row.Add(new object[] {
                !info.Star ? null : Resources.FavoriteTemplate,
                info.ID.ToString(CultureInfo.InvariantCulture).PadLeft(5, '0'),
                info.UtcDate.ToLocalTime().ToString(FormatManager.GetDateFormat(false)) + " " + info.UtcDate.ToLocalTime().ToShortTimeString(),
                info.UserName,
                info.MachineName,
                info.Note,
                info.EntryCount.ToString(CultureInfo.InvariantCulture),
                info.ItemCount.ToString(CultureInfo.InvariantCulture),
                info.ManualBackup ? UIResources.lblManual : UIResources.lblAutomatic,
            });
        }

        /// <summary>
        /// Values are not changed here; the empty Will/Did pair only makes bindings re-read the two
        /// computed properties.
        /// </summary>
        void OnSelectionChanged()
        {
            WillChangeValue("hasSelection");
            DidChangeValue("hasSelection");

            WillChangeValue("hasSelectionOrClickedRow");
            DidChangeValue("hasSelectionOrClickedRow");
        }

        /// <summary>
        /// Rebuilds the table from a fresh fetch, using the stored data source and mode.
        /// </summary>
        void Reload()
        {
        	LoadBackupHistory(DataSourceName, Mode);
        }

        /// <summary>
        /// Does nothing in Restore mode or when no history matches the selection; otherwise it
        /// flips that backup's Star flag.
        /// </summary>
        void SelectedStar()
        {
            var id = SelectedId;

            if (Mode == BackupHistoryMode.Restore)
                return;

            var item = SelectedBackupHistory;
            if (item == null)
                return;

            var res = RDMOManager.StarBackupHistory(DataSourceName, id, !item.Star);

            Reload();
        }

        #endregion

    }
}
