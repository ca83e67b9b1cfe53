/*
 * Shows a data source's backup history in a sortable list and lets the user act on it in one of
 * three modes, fixed at construction. The constructor hides columns and wires row activation for
 * the chosen mode, then LoadBackupHistory fills the ListStore. The list is viewed through a
 * TreeModelSort, so the date and favorite columns use custom comparers. SelectedBackupHistory
 * reads back the BackupHistory objects stored in the selected rows. The manage handlers (star,
 * note, delete) write through BackupManager and then click butRefresh, which rebuilds the whole
 * store.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using Builder = Gtk.Builder;

namespace Client.Windows
{
    public partial class BackupHistoryWindow : BaseModalDialog
    {
        [Builder.Object] private readonly TreeView listBackup;
        [Builder.Object] private readonly TreeModelSort sortBackup;
        [Builder.Object] private readonly ListStore storeBackup;
        [Builder.Object] private readonly Button butFavorite;
        [Builder.Object] private readonly Button butRestore;
        [Builder.Object] private readonly Button butRefresh;
        [Builder.Object] private readonly Button butCancel;
        [Builder.Object] private readonly Button butSelect;
        [Builder.Object] private readonly SizeGroup sgButtons;
        [Builder.Object] private readonly Gtk.Box boxButtons;
        [Builder.Object] private readonly Gtk.Menu menu;
        [Builder.Object] private readonly MenuItem mnuRestore;
        [Builder.Object] private readonly Label lblTitle;

        /// <summary>
        /// These indices must match the ListStore's column order and the argument order of
        /// AppendValues in LoadBackupHistory; VALUE holds the BackupHistory object itself, which
        /// the selection and migration properties read back.
        /// </summary>
        private const int MODEL_COLUMN_IMAGE = 0;
        private const int MODEL_COLUMN_ID = 1;     
        private const int MODEL_COLUMN_DATE = 2;
        private const int MODEL_COLUMN_USERNAME = 3;
        private const int MODEL_COLUMN_MACHINENAME = 4;
        private const int MODEL_COLUMN_NOTE = 5;
        private const int MODEL_COLUMN_ENTRYCOUNT = 6;
        private const int MODEL_COLUMN_ITEMCOUNT = 7;
        private const int MODEL_COLUMN_MODE = 8;
        private const int MODEL_COLUMN_VALUE = 9;
        private const int MODEL_COLUMN_ISFAVORITE = 10;
        private const int MODEL_COLUMN_ISSELECTED = 11;

        private readonly BaseConnectionDataSource dataSource;

        public BackupHistoryWindow(BaseConnectionDataSource dataSource, BackupHistoryMode mode) : base()  
        {
            BuilderHelper.Translate(menu);
            
            this.dataSource = dataSource;
            Mode = mode;

            if (BackupManager.GetBackupDescriptor(this.dataSource) is FileExportBackupDescriptor)
            {
                // TreeView columns are indexed by their position in the view, not by the
                // MODEL_COLUMN constants, so this hides the third visible column for file export
                // backups.
                listBackup.Columns[2].Visible = false;
            }

            if (Mode != BackupHistoryMode.Migrate)
            {
                // The first view column is only shown in Migrate mode.
                listBackup.Columns[0].Visible = false;
            }

            // Dates are stored as formatted text, so plain string order would put the tenth of a
            // month before the ninth; both values are parsed back to DateTime, and if either fails
            // to parse the rows compare as equal (0).
            sortBackup.SetSortFunc(MODEL_COLUMN_DATE, (model, iter1, iter2) =>
            {
                string s1 = model.GetValue(iter1, MODEL_COLUMN_DATE) as string;
                string s2 = model.GetValue(iter2, MODEL_COLUMN_DATE) as string;

                if (!DateTime.TryParse(s1, out var dt1) || !DateTime.TryParse(s2, out var dt2))
                {
                    return 0;
                }

                return dt1.CompareTo(dt2);
            });

            // Sorts by the Star flag of the stored BackupHistory: with h1 starred and h2 not,
            // false.CompareTo(true) gives -1, so starred rows come first in ascending order; a
            // null h2 gives -1 and a null h1 counts as not starred.
            sortBackup.SetSortFunc(MODEL_COLUMN_IMAGE, (model, iter1, iter2) =>
            {
                BackupHistory h1 = model.GetValue(iter1, MODEL_COLUMN_VALUE) as BackupHistory;
                BackupHistory h2 = model.GetValue(iter2, MODEL_COLUMN_VALUE) as BackupHistory;                
                return h2 == null ? -1 : h2.Star.CompareTo(h1?.Star ?? false);
            });

            // Initial view order is the ID column ascending, whatever order the rows were appended
            // in.
            sortBackup.SetSortColumnId(MODEL_COLUMN_ID, SortType.Ascending);

            boxButtons.Visible = true;
            // The action button box is visible only in Manage mode, and the select button only in
            // Restore mode.
            boxButtons.Visible = Mode == BackupHistoryMode.Manage;
            butSelect.Visible = Mode == BackupHistoryMode.Restore;
            
            // Each mode attaches a different row activation handler: in Restore, with single
            // selection, activating a row confirms it; in Manage it toggles the star; in Migrate
            // it goes to OnMigrateRowActivated.
            switch (Mode)
            {
                case BackupHistoryMode.Restore:
                    listBackup.Selection.Mode = SelectionMode.Single;
                    listBackup.RowActivated += OnRestore;
                    break;
                case BackupHistoryMode.Manage:
                    butCancel.Label = UIResources.lblClose;
                    listBackup.RowActivated += OnFavoriteRowActivated;
                    break;
                case BackupHistoryMode.Migrate:
                    listBackup.RowActivated += OnMigrateRowActivated;
                    break;
            }

            if (BackupManager.GetBackupDescriptor(dataSource) is OnlineBackupDescriptor)
            {
                lblTitle.Text = StaticResources.DaldevelOnlineBackup;
            }
            else
            {
                lblTitle.Text = UIResources.lblBackup;
            }

            // Loading runs last, after the mode, columns and sort functions are in place.
            LoadBackupHistory();
        }

        /// <summary>
        /// Builds a new array from the VALUE column of each selected row on every read, so handlers
        /// that read it several times walk the selection each time.
        /// </summary>
        public BackupHistory[] SelectedBackupHistory
        {
            get
            {
                List<BackupHistory> returnBackupHistories = new List<BackupHistory>();

                listBackup.Selection.SelectedForeach((model, path, iter) =>
                {
                    returnBackupHistories.Add(model.GetValue(iter, MODEL_COLUMN_VALUE) as BackupHistory);
                });

                return returnBackupHistories.ToArray();
            }
        }
        
        /// <summary>
        /// Outside Migrate mode this is always empty; otherwise it visits every row and collects
        /// those whose ISSELECTED flag is true, skipping rows without a BackupHistory. Returning
        /// false from the Foreach callback lets the walk continue.
        /// </summary>
        public BackupHistory[] BackupHistoriesToMigrate
        {
            get
            {
                if (Mode != BackupHistoryMode.Migrate)
                {
                    return Array.Empty<BackupHistory>();
                }

                List<BackupHistory> returnBackupHistories = new List<BackupHistory>();

                listBackup.Model.Foreach((model, path, iter) =>
                {
                    object o = model.GetValue(iter, MODEL_COLUMN_ISSELECTED);
                    if (o is bool && (bool)o)
                    {
                        BackupHistory h = model.GetValue(iter, MODEL_COLUMN_VALUE) as BackupHistory;

                        if (h != null)
                        {
                            returnBackupHistories.Add(h);
                        }
                    }

                    return false;
                });

                return returnBackupHistories.ToArray();
            }
        }

        /// <summary>
        /// ID of the first selected history, or null when nothing is selected; the handlers use it
        /// as their "anything selected" test.
        /// </summary>
        private string SelectedId => SelectedBackupHistory.Select(history => history.IDString).FirstOrDefault();

        /// <summary>
        /// Note of the first selected history, since the loop returns on its first element, or
        /// empty when nothing is selected.
        /// </summary>
        private string SelectedNote
        {
            get
            {
                foreach (BackupHistory h in SelectedBackupHistory)
                {
                    return h.Note;
                }

                return string.Empty;
            }
        }

        public enum BackupHistoryMode
        {
            Manage,
            Restore,
            Migrate
        }

        private BackupHistoryMode Mode { get; }

        /// <summary>
        /// Clears the store and appends one row per history, in reversed order. ISSELECTED starts
        /// false on every row, so migration choices are lost on each reload. The date shows local
        /// time using the app's date format plus the short time.
        /// </summary>
        public void LoadBackupHistory()
        {
            BackupHistory[] history = BackupManager.GetBackupHistory(dataSource);

            Array.Reverse(history);

            storeBackup.Clear();

            foreach (BackupHistory h in history)
            {
                storeBackup.AppendValues(
                    ImageResources.RibbonFavoritesSmall.ToPixbuf(),
                    h.IDString,
                    h.UtcDate.ToLocalTime().ToString(FormatManager.GetDateFormat(false)) + " " + h.UtcDate.ToLocalTime().ToShortTimeString(),
                    h.UserName,
                    h.MachineName,
                    h.Note,
                    h.EntryCount,
                    h.ItemCount,
                    h.ManualBackup ? UIResources.lblManual : UIResources.lblAutomatic,
                    h,
                    h.Star,
                    false);
            }

            // Selects the first row of the sorted model, not the first row appended, so a row is
            // selected after each load; an empty history leaves no selection.
            if (sortBackup.GetIterFirst(out TreeIter iter))
            {
                listBackup.Selection.SelectIter(iter);
            }
        }

        /// <summary>
        /// Flips Star on every selected history, then reloads through the refresh button so the
        /// list shows the new flags.
        /// </summary>
        private void OnFavoriteRowActivated(object sender, EventArgs args)
        {
            if (SelectedBackupHistory.Length < 1)
            {
                return;
            }

            foreach (BackupHistory h in SelectedBackupHistory)
            {
                BackupManager.StarBackupHistory(dataSource, h, !h.Star);
            }

            butRefresh.Click();
        }

        /// <summary>
        /// The favorite button reuses the row activation toggle.
        /// </summary>
        private void OnFavorite(object sender, EventArgs args)
        {
            OnFavoriteRowActivated(sender, args);
        }

        /// <summary>
        /// The note dialog starts with the first selected history's note, but on OK that one note
        /// is saved to every selected history; the dialog is disposed in finally, whatever Run
        /// returns or throws.
        /// </summary>
        private void OnEditNote(object sender, EventArgs args)
        {
            if (SelectedId == null)
            {
                return;
            }

            RDMOBackupNoteWindow w = new RDMOBackupNoteWindow();
            w.Note = SelectedNote;

            try
            {
                if (w.Run() == (int)ResponseType.Ok)
                {
                    foreach (BackupHistory h in SelectedBackupHistory)
                    {
                        BackupManager.SaveBackupHistoryNote(dataSource, h, w.Note);
                    }

                    butRefresh.Click();
                }
            }
            finally
            {
                w?.Dispose();
            }
        }

        /// <summary>
        /// Needs exactly one selected row; the dialog then answers Ok and hides.
        /// </summary>
        private void OnRestore(object sender, EventArgs args)
        {
            if (SelectedBackupHistory.Length != 1)
            {
                return;
            }

            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnSelectedRow(object sender, ToggledArgs args)
        {
        }

        /// <summary>
        /// With one row selected the prompt shows the ID padded to five digits (ID 42 shows as
        /// 00042); with several it uses a generic prompt. Declining returns without deleting, and
        /// deletion goes through BackupManager.Current.
        /// </summary>
        private void OnDelete(object sender, EventArgs args)
        {
            if (SelectedId == null)
            {
                return;
            }


            if (!UIManager.ShowConfirmationMessage(listBackup.Selection.CountSelectedRows() == 1
                    ? string.Format(MsgResources.DoYouReallyWantToDeleteTheBackupX, SelectedId.ToString().PadLeft(5, '0'))
                    : MsgResources.DoYouReallyWantToDeleteTheSelectedBackups)
                    )
            {
                return;
            }

            foreach (BackupHistory h in SelectedBackupHistory)
            {
                BackupManager.Current.DeleteBackupHistory(h);
            }

            butRefresh.Click();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            LoadBackupHistory();
        }

        /// <summary>
        /// The context menu opens only in Manage mode, on release of mouse button 3, and only while
        /// a row is selected.
        /// </summary>
        private void OnRightClick(object sender, ButtonReleaseEventArgs args)
        {
            if (Mode != BackupHistoryMode.Manage || args.Event.Button != 3 || SelectedBackupHistory.Length < 1)
            {
                return;
            }
            
            menu.Popup();
        }


        /// <summary>
        /// Enables the widget only while some row is selected.
        /// </summary>
        private void SetSensitiveWhenSelected(Widget widget) => widget.Sensitive = SelectedId != null;
    }
}
