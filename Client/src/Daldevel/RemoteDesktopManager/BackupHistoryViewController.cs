/*
 * Shows the backup history of the engine's data source in a table and lets the user star,
 * annotate, delete or pick a backup. LoadBackupHistory fetches the histories, turns each into a
 * row of a nine-column DataTable and publishes it through the listModel key, while AwakeFromNib
 * binds the table columns to that model. Toolbar buttons and the dialog OK button are enabled
 * through bindings on hasSelection, which SetControlStates re-announces whenever the array
 * controller's selection changes. Each action finds its target through SelectedRows, acts via
 * BackupManager and then reloads everything with RefreshData. The Mode set at load time decides
 * whether OK closes the dialog or returns a chosen backup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

using Client;
using Client.Controls;
using Core;

using Daldevel.Drawing;
using EventHandler = System.EventHandler;
using RemoteDesktopManager.Color;
using StaticResources = Daldevel.RemoteDesktopManager.Properties.StaticResources;
using Daldevel.Utils;
using ObjCRuntime;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("BackupHistoryViewController")]
	public class BackupHistoryViewController : BaseViewController
	{
		/// <summary>
		/// Manage lets the user star, annotate and delete backups and turns OK into Close; Restore
		/// is for picking one backup, and starring is ignored in it.
		/// </summary>
		public enum BackupHistoryMode
		{
			Manage,
			Restore
		}

		public BackupHistoryViewController (NativeHandle handle) : base (handle)
		{

		}

		[Export ("initWithCoder:")]
		public BackupHistoryViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Loads the BackupHistoryView nib from the main bundle and passes the engine to the base
		/// controller.
		/// </summary>
		public BackupHistoryViewController (ConnectionEngine engine) : base(engine, "BackupHistoryView", NSBundle.MainBundle)
		{
		}


		/// <summary>
		/// Typed access to the base view; the cast throws if the nib's root view is of another
		/// class.
		/// </summary>
		public BackupHistoryView View
		{
			get { return (BackupHistoryView) base.View; }
		}

		#region Outlets

		[Outlet]
		private NSArrayController acList { get; set; }

		[Outlet]
		private ActionBar actionBar { get; set; }

		[Outlet]
		private HeaderView headerView { get; set; }

		[Outlet]
		private NSTableView tvList { get; set; }

		#endregion

		#region Properties

        /// <summary>
        /// The setter wraps the assignment in WillChangeValue/DidChangeValue so any binding on
        /// failedToLoadLabelVisible sees the change; listModel and sortDescriptors follow the same
        /// pattern.
        /// </summary>
        [Export("failedToLoadLabelVisible")]
        private bool FailedToLoadLabelVisible
        {
            get
            {
                return this.failedToLoadLabelVisible;
            }

            set
            {
                this.WillChangeValue("failedToLoadLabelVisible");
                this.failedToLoadLabelVisible = value;
                this.DidChangeValue("failedToLoadLabelVisible");
            }
        }

        /// <summary>
        /// Computed from the array controller, so it has no setter to raise notifications;
        /// SetControlStates announces changes to the bound buttons instead.
        /// </summary>
        [Export("hasSelection")]
        private bool HasSelection
        {
            get
            {
                return acList.SelectedObjects.Any();
            }
        }

        /// <summary>
        /// ClickedRow is -1 unless the user clicked a row, for example to open a context menu, so
        /// this is also true for a clicked row that is not selected.
        /// </summary>
        [Export("hasSelectionOrClickedRow")]
        private bool HasSelectionOrClickedRow
        {
            get
            {
                return tvList.ClickedRow > -1 || acList.SelectedObjects.Any();
            }
        }

        [Export("isManageMode")]
        private bool IsManageMode
        {
            get
            {
                return this.Mode == BackupHistoryMode.Manage;
            }
        }

        /// <summary>
        /// Bound key for the table data; replacing the model raises KVO so bound controls pick up
        /// the new rows.
        /// </summary>
        [Export("listModel")]
		private DataTableModel ListModel
		{
			get
			{
				return this.listModel;
			}

			set
			{
                this.WillChangeValue("listModel");
                this.listModel = value;
                this.DidChangeValue("listModel");
			}
		}

        /// <summary>
        /// Set by butRestoreClick just before the dialog closes with OK, so the caller can read the
        /// chosen backup afterwards; it is null if nothing was resolved.
        /// </summary>
        public BackupHistory LastSelectedBackupHistory { get; set; }

        /// <summary>
        /// Defaults to Manage, the first enum value, until LoadBackupHistory sets it.
        /// </summary>
        private BackupHistoryMode Mode { get; set; }

		/// <summary>
		/// Matches the ID cell of the first selected row against IDString of the loaded histories;
		/// null when nothing is selected or no history matches.
		/// </summary>
		public BackupHistory SelectedBackupHistory
        {
            get
            {
                if (!string.IsNullOrEmpty(this.SelectedId))
                {
                    return this.backupHistories.FirstOrDefault(h => h.IDString == this.SelectedId);
                }

                return null;
            }
        }

        /// <summary>
        /// ID text of the first row from SelectedRows, or an empty string when there is none.
        /// </summary>
        public string SelectedId
        {
            get
            {
                if (this.SelectedRows.Length > 0)
                {
                    return this.SelectedRows[0]["ID"].ToString();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// A clicked row wins over the selection when at most one object is selected:
        /// right-clicking row 3 while row 1 is selected yields row 3's dictionary. With two or more
        /// selected objects, all of them are returned in the order the array controller lists them.
        /// Missing outlets give an empty array.
        /// </summary>
        private NSDictionary[] SelectedRows
        {
            get
            {
                if (HasSelectionOrClickedRow && tvList != null && acList != null)
                {
                    if ((tvList.ClickedRow > -1) && (acList.SelectedObjects.Length < 2))
                    {
                        // ArrangedObjects holds BindingNode wrappers whose ContentObject is the
                        // row dictionary.
                        var clickedRow = acList.ArrangedObjects()[tvList.ClickedRow];
                        var selectedItem = (NSDictionary)((BindingNode)clickedRow).ContentObject;
                        if (selectedItem != null)
                        {
                            return new NSDictionary[] { selectedItem };
                        }
                    }

                    List<NSDictionary> rows = new List<NSDictionary>();
                    acList.SelectedObjects.Cast<BindingNode>().ForEach(bn => rows.Add((NSDictionary)bn.ContentObject));
                    return rows.ToArray();
                }

                // Returns an empty array rather than null, so callers can test Length directly.
                return new NSDictionary[0];
            }
        }

        /// <summary>
        /// Exposed to bindings under sortDescriptors; it starts as an empty array.
        /// </summary>
        [Export("sortDescriptors")]
        private NSSortDescriptor[] SortDescriptors
        {
            get
            {
                return this.sortDescriptors;
            }
            set
            {
                this.WillChangeValue("sortDescriptors");
                this.sortDescriptors = value;
                this.DidChangeValue("sortDescriptors");
            }
        }



		private string DataSourceName { get; set; }

        /// <summary>
        /// Note text of the first row from SelectedRows, used to prefill the note editor; empty
        /// when nothing is selected.
        /// </summary>
        public string SelectedNote
        {
            get
            {
                if (this.SelectedRows.Length > 0)
                {
                    return this.SelectedRows[0]["Note"].ToString();
                }

                return string.Empty;
            }
        }

		#endregion

		#region Override/Events

		#region NSViewController Override

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.headerView.Title = StaticResources.DaldevelBackup;
            this.headerView.Image = ImageResources.RibbonRDMOBackupLarge;

			// Each DataPropertyName names a column of the DataTable built in LoadBackupHistory, so
			// renaming one side requires changing the other.
			ColumnBinding[] columnBindings =
			{
				new ImageColumnBinding{ Name = "colStar", HeaderText = string.Empty, DataPropertyName = "Star", Width = 16 },
				new ColumnBinding{ Name = "colID", HeaderText = UIResources.lblID, DataPropertyName = "ID", Width = 50 },
				new ColumnBinding{ Name = "colDate", HeaderText = UIResources.lblDate, DataPropertyName = "Date", Width = 130 },
				new ColumnBinding{ Name = "colUserName", HeaderText = UIResources.lblUserName, DataPropertyName = "UserName", Width = 100 },
				new ColumnBinding{ Name = "colMachineName", HeaderText = UIResources.lblMachineName, DataPropertyName = "MachineName", Width = 130 },
                new ColumnBinding{ Name = "colNote", HeaderText = UIResources.lblNote, DataPropertyName = "Note", Width = 120 },
				new ColumnBinding{ Name = "colEntryCount", HeaderText = UIResources.lblEntryCount, DataPropertyName = "EntryCount", Width = 65 },
				new ColumnBinding{ Name = "colItemCount", HeaderText = UIResources.lblItemCount, DataPropertyName = "ItemCount", Width = 65 },
				new ColumnBinding{ Name = "colMode", HeaderText = UIResources.lblMode, DataPropertyName = "Mode", Width = 80 }
			};

			columnBindings.ForEach(cb => ModelBinder.BindColumn(tvList, this.acList, cb));

			tvList.DoubleClick += this.tvList_DoubleClick;

			// The star, note, restore and delete buttons send their selectors to this controller
			// and are enabled only while the array controller has a selection; the refresh button
			// uses an event handler and is not bound.
			var startButton = this.actionBar.AddActionButton(this, new Selector("butStarClick:"), (NSImage)Daldevel.RemoteDesktopManager.Properties.Resources.FavoriteTemplate, UIResources.butStar_ToolTip);
			startButton.Bind("enabled", this, "hasSelection", null);

            var butNote = this.actionBar.AddActionButton(this, new Selector("butNoteClick:"), (NSImage)Daldevel.RemoteDesktopManager.Properties.Resources.NoteTemplate, UIResources.butEditBackupNote);
            butNote.Bind("enabled", this, "hasSelection", null);

            var butRestore = this.actionBar.AddActionButton(this, new Selector("butRestoreClick:"), (NSImage)Daldevel.RemoteDesktopManager.Properties.Resources.BackupRestoreTemplate, UIResources.lblRestoreBackup);
            butRestore.Bind("enabled", this, "hasSelection", null);

			var deleteButton = this.actionBar.AddActionButton(this, new Selector("butDeleteClick:"), AppKit.NSImage.ImageNamed(AppKit.NSImageName.RemoveTemplate), UIResources.butDeleteBackup);
			deleteButton.Bind("enabled", this, "hasSelection", null);

            this.actionBar.AddActionButton(this.butRefreshClick, AppKit.NSImage.ImageNamed(AppKit.NSImageName.RefreshTemplate), UIResources.lblRefresh);

            // These use Mode as it stands when the nib awakes: in Manage the Cancel button is
            // hidden and OK is titled Close.
            this.DialogHost.CancelButton.Hidden = IsManageMode;
            this.DialogHost.OKButton.Title = IsManageMode ? UIResources.lblClose : UIResources.butOk;

            // In Restore, OK needs a selected backup, and an empty menu replaces any context menu
            // on the table.
            if (!IsManageMode)
            {
                this.DialogHost.OKButton.Bind("enabled".ToNSString(), this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
                this.tvList.Menu = new NSMenu();
            }

            // Re-announces the computed selection keys each time the selected indexes change, then
            // once now for the initial state.
            ObservingHandler.StartObserving(this.acList, "selectionIndexes", NSKeyValueObservingOptions.New, SetControlStates);

            SetControlStates();
		}
		#endregion

		/// <summary>
		/// Reloads everything from the engine's data source; RefreshData also takes this path after
		/// each change, reusing the current Mode.
		/// </summary>
		public void LoadBackupHistory(ConnectionEngine engine, BackupHistoryMode mode = BackupHistoryMode.Manage)
		{
			EngineCurrencyManager.AssertNotNull(ref engine);
            LoadEngine(engine);
            this.Mode = mode;

            // A null result becomes an empty array, so the table shows no rows.
            this.backupHistories = BackupManager.GetBackupHistory(this.Engine.DataSource) ?? new BackupHistory[0];
            if (this.backupHistories == null)
            {
                this.FailedToLoadLabelVisible = true;
                this.backupHistories = new BackupHistory[0];
            }
            else
            {
                this.FailedToLoadLabelVisible = false;
                // Rows are built in the reverse of the order BackupManager returns.
                Array.Reverse(this.backupHistories);
            }

			// The column order here fixes the order of the values that AddBackupHistory passes to
			// Rows.Add.
			DataTable dt = new DataTable();

			dt.Columns.Add(new DataColumn("Star", typeof(NSImage)));
			dt.Columns.Add(new DataColumn("ID"));
			dt.Columns.Add(new DataColumn("Date"));
			dt.Columns.Add(new DataColumn("UserName"));
			dt.Columns.Add(new DataColumn("MachineName"));
            dt.Columns.Add(new DataColumn("Note"));
            dt.Columns.Add(new DataColumn("EntryCount"));
			dt.Columns.Add(new DataColumn("ItemCount"));
			dt.Columns.Add(new DataColumn("Mode"));

			foreach (var backupHistory in this.backupHistories)
			{
				this.AddBackupHistory(backupHistory, dt);
			}

			// Publishing the new model through the KVO setter replaces the table contents;
			// SetControlStates then refreshes button states, since the old selection may no longer
			// exist.
			ListModel = new DataTableModel(dt);
            SetControlStates();
        }

        /// <summary>
        /// In Manage, OK acts as Close: the dialog closes with Cancel, and returning false stops
        /// the normal OK path. In Restore, it returns true once the base check passes.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            var valid = base.OnBeforeOKClick();
            if (!valid)
            {
                return false;
            }

            if (this.Mode == BackupHistoryMode.Manage)
            {
                this.DialogHost.Close(DialogResult.Cancel);
                return false;
            }

            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Turns one history into row values in DataTable column order; a null history yields empty
        /// text, zero counts and the Automatic label.
        /// </summary>
        private void AddBackupHistory(BackupHistory backupHistory, DataTable dataTable)
		{
            Daldevel.Drawing.Image img = (backupHistory?.Star ?? false) ? Daldevel.RemoteDesktopManager.Properties.Resources.FavoriteTemplate : null;
			// IDs are zero-padded to five characters, so 42 becomes 00042; longer IDs stay as they
			// are.
			string id = (backupHistory?.IDString ?? string.Empty).PadLeft(5, '0');
			string date = string.Empty;
			// DateTime.MinValue means there is no date and leaves the cell empty. Otherwise the
			// UTC value is converted to local time and shown with the configured date format, or
			// yyyy-MM-dd when none is set, followed by the short time.
			if ((backupHistory?.UtcDate ?? DateTime.MinValue) != DateTime.MinValue)
			{
				var dt = backupHistory.UtcDate.ToLocalTime();
				var fmt = FormatManager.GetDateFormat(false);
				date = dt.ToString(fmt ?? "yyyy-MM-dd") + " " + dt.ToShortTimeString();
			}
			string user = backupHistory?.UserName ?? string.Empty;
			string machine = backupHistory?.MachineName ?? string.Empty;
			string notes = backupHistory?.Note ?? string.Empty;
			// Counts use the invariant culture, so their digits do not depend on the user's
			// locale.
			string entryCount = (backupHistory?.EntryCount ?? 0).ToString(CultureInfo.InvariantCulture);
			string itemCount = (backupHistory?.ItemCount ?? 0).ToString(CultureInfo.InvariantCulture);
            string mode = (backupHistory?.ManualBackup ?? false) ? UIResources.lblManual : UIResources.lblAutomatic;

            dataTable.Rows.Add(img, id, date, user, machine, notes, entryCount, itemCount, mode);
		}



        private void butRefreshClick(object sender, System.EventArgs args)
        {
            this.RefreshData();
        }

		[Action ("butDeleteClick:")]
		private void butDeleteClick(NSObject sender)
		{
			// Does nothing without a resolved backup; the confirmation message shows the padded ID
			// from the table.
			var backupToRemove = this.SelectedBackupHistory;
			if (backupToRemove == null)
			{
				return;
			}

			var result = Managers.UIManager.ShowConfirmationMessage(string.Format(MsgResources.DoYouReallyWantToDeleteTheBackupX, SelectedId));
			if (result)
			{
                // Deletes only after confirmation, then reloads the list.
                BackupManager.DeleteBackupHistory(this.Engine.DataSource, backupToRemove);
                RefreshData();
			}
		}

        [Action ("butNoteClick:")]
        private void butNoteClick(NSObject sender)
        {
            if (SelectedBackupHistory == null)
            {
                return;
            }

            // Edits the note in a sheet prefilled with the current note; only an OK result saves
            // it and reloads.
            var vc = new BackupNoteViewController(this.Engine);
            vc.Note = this.SelectedNote;
            var dlgResult = DialogHelper.RunSheetForController(vc, true);
            if (dlgResult == System.Windows.Forms.DialogResult.OK)
            {
                BackupManager.SaveBackupHistoryNote(this.Engine.DataSource, this.SelectedBackupHistory, vc.Note);
                this.RefreshData();
            }
        }

		[Action ("butRestoreClick:")]
		private void butRestoreClick(NSObject sender)
		{
            // Stores the selection for the caller and closes the dialog with OK.
            this.LastSelectedBackupHistory = this.SelectedBackupHistory;
            this.DialogHost.Close(DialogResult.OK);
        }

		[Action ("butStarClick:")]
		private void butStarClick(NSObject sender)
		{
			this.ToggleStar();
		}

        /// <summary>
        /// Full reload that keeps the current Mode, so the model and the selection-dependent states
        /// are rebuilt.
        /// </summary>
        private void RefreshData()
        {
            this.LoadBackupHistory(this.Engine, this.Mode);
        }

        /// <summary>
        /// hasSelection and hasSelectionOrClickedRow are computed, so these empty Will/Did pairs
        /// make the bound enabled states re-read them.
        /// </summary>
        private void SetControlStates()
        {
            this.WillChangeValue("hasSelection");
            this.DidChangeValue("hasSelection");

            this.WillChangeValue("hasSelectionOrClickedRow");
            this.DidChangeValue("hasSelectionOrClickedRow");
        }

		/// <summary>
		/// Ignored in Restore; in Manage it flips the Star flag of the resolved backup through
		/// BackupManager and reloads to show the new icon.
		/// </summary>
		private void ToggleStar()
		{
			if (this.Mode == BackupHistoryMode.Restore)
			{
				return;
			}

            var backupHistory = this.SelectedBackupHistory;
            if (backupHistory == null)
            {
                return;
            }

            BackupManager.StarBackupHistory(this.Engine.DataSource, SelectedBackupHistory, !this.SelectedBackupHistory.Star);
			this.RefreshData();
		}
		
		private void tvList_DoubleClick(object sender, System.EventArgs args)
		{
            // A double-click with ClickedRow -1, on the header or an empty area, is ignored.
            var tableView = sender as NSTableView;
            if(tableView != null && tableView.ClickedRow.ToInt32() == -1)
            { return; }

			// In Restore, double-clicking with a selection acts like pressing OK; in Manage it
			// toggles the star.
			if (this.Mode == BackupHistoryMode.Restore)
			{
				if (this.HasSelection)
				{
					this.DialogHost.OKButton.PerformClick(this);
				}
			}
			else
			{
				this.ToggleStar();
			}
		}

		/// <summary>
		/// Disposes each outlet that is set and clears it.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (acList != null)
			{
				acList.Dispose();
				acList = null;
			}

			if (actionBar != null)
			{
				actionBar.Dispose();
				actionBar = null;
			}

			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (tvList != null)
			{
				tvList.Dispose();
				tvList = null;
			}
		}

		#endregion

		#region Members

		/// <summary>
		/// Starts empty so lookups work before the first load; each LoadBackupHistory call replaces
		/// it.
		/// </summary>
		BackupHistory[] backupHistories = new BackupHistory[0];

        private bool failedToLoadLabelVisible;

        DataTableModel listModel;

        NSSortDescriptor[] sortDescriptors = new NSSortDescriptor[0];

		#endregion
	}
}
