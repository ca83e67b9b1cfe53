/*
 * Lists the online backup history of one data source in a sortable GTK tree and lets the user
 * star, annotate, delete or pick backups. LoadBackupHistory fills storeBackup, one row per backup,
 * and keeps the data source name so the refresh handler can reload it. Each handler that changes
 * data on the server then emits a click on butRefresh to rebuild the list. The constructor wires
 * Manage mode to favorites and the button box, and Restore mode to single selection with a dialog
 * response.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class RDMOBackupHistoryWindow : BaseModalDialog
    {
        /// <summary>
        /// Column indexes into storeBackup; their order must match the argument order of the
        /// AppendValues call in LoadBackupHistory.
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
        /// <summary>
        /// Holds the RDMOBackupHistory object itself, which the selection properties and the
        /// favorite sort read back.
        /// </summary>
        private const int MODEL_COLUMN_VALUE = 9;
        private const int MODEL_COLUMN_ISFAVORITE = 10;

        #pragma warning disable CS0169
        #pragma warning disable CS0649
        #pragma warning disable IDE0044

        [Builder.Object] private readonly TreeView listBackup;
        [Builder.Object] private readonly TreeModelSort sortBackup;
        [Builder.Object] private readonly ListStore storeBackup;
        [Builder.Object] private readonly Button butFavorite;
        [Builder.Object] private readonly Button butRestore;
        [Builder.Object] private readonly Button butRefresh;
        [Builder.Object] private readonly Button butCancel;
        [Builder.Object] private readonly Button butSelect;
        [Builder.Object] private readonly SizeGroup sgButtons;
        [Builder.Object] private readonly Box boxButtons;
        [Builder.Object] private readonly Menu menu;
        [Builder.Object] private readonly MenuItem mnuRestore;
        /// <summary>
        /// Manage shows the button box and toggles the star when a row is activated; Restore allows
        /// a single selection and answers the dialog with Ok when a row is activated.
        /// </summary>
        public enum BackupHistoryMode
        {
            Manage,
            Restore
        }

        /// <summary>
        /// Creates the builder here so that the same builder supplies both the window object and
        /// the fields that Autoconnect fills.
        /// </summary>
        public RDMOBackupHistoryWindow(BackupHistoryMode mode = BackupHistoryMode.Manage) : this(mode, BuilderHelper.CreateBuilder()) { }

        private RDMOBackupHistoryWindow(BackupHistoryMode mode, Builder builder) : base(builder.GetRawOwnedObject("RDMOBackupHistoryWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();
            menu.Translate();

            // Mode is set before the lines below, which choose button visibility and the
            // RowActivated handler from it.
            Mode = mode;

            // Sorts by date by parsing the local date text built in LoadBackupHistory; if either
            // value fails to parse, the rows compare as equal and keep their relative order.
            sortBackup.SetSortFunc(2, (model, iter1, iter2) =>
            {
                String d = model.GetValue(iter1, MODEL_COLUMN_DATE) as String;
                String dd = model.GetValue(iter2, MODEL_COLUMN_DATE) as String;
                DateTime date;
                DateTime dateNext;
                if (DateTime.TryParse(d, out date) && DateTime.TryParse(dd, out dateNext))
                    return date.CompareTo(dateNext);

                return 0;
            });

            // Compares the other row's star with this row's star, so in ascending order a starred
            // row sorts before an unstarred one; a missing value in the second row gives -1.
            sortBackup.SetSortFunc(0, (model, iter1, iter2) =>
            {
                RDMOBackupHistory i = model.GetValue(iter1, MODEL_COLUMN_VALUE) as RDMOBackupHistory;
                RDMOBackupHistory ii = model.GetValue(iter2, MODEL_COLUMN_VALUE) as RDMOBackupHistory;
                return (ii == null ? -1 : ii.Star.CompareTo(i?.Star == true));
            });

            // Sort id 1 has no custom function, so the default comparison of the ID text applies;
            // the IDs are zero-padded to five digits, so 42 becomes "00042" and text order matches
            // numeric order.
            sortBackup.SetSortColumnId(1, Gtk.SortType.Ascending);

            boxButtons.Visible = Mode is BackupHistoryMode.Manage;
            butSelect.Visible = Mode is BackupHistoryMode.Restore;

            if (Mode is BackupHistoryMode.Manage)
            {
                butCancel.Label = UIResources.lblClose;
                listBackup.RowActivated += OnFavorite;
            }
            else
            {
                listBackup.Selection.Mode = Gtk.SelectionMode.Single;
                listBackup.RowActivated += OnRestore;
            }
        }

        /// <summary>
        /// Collects the backup objects of every selected row, in selection order; the result is
        /// empty when nothing is selected.
        /// </summary>
        public RDMOBackupHistory[] SelectedBackupHistory
        {
            get
            {
                List<RDMOBackupHistory> returnBackupHistories = new List<RDMOBackupHistory>();

                listBackup.Selection.SelectedForeach((model, path, iter) =>
                {
                    returnBackupHistories.Add(model.GetValue(iter, MODEL_COLUMN_VALUE) as RDMOBackupHistory);
                });

                return returnBackupHistories.ToArray();
            }
        }

        /// <summary>
        /// ID of the first selected backup, or -1 when nothing is selected; callers use -1 as the
        /// "no selection" test.
        /// </summary>
        private int SelectedId
        {
            get
            {
                foreach (RDMOBackupHistory backupHistory in SelectedBackupHistory)
                    return backupHistory.ID;

                return -1;
            }
        }

        /// <summary>
        /// Note of the first selected backup, or an empty string when nothing is selected.
        /// </summary>
        private string SelectedNote
        {
            get
            {
                foreach (RDMOBackupHistory backupHistory in SelectedBackupHistory)
                    return backupHistory.Note;

                return string.Empty;
            }
        }

        private string DataSourceName { get; set; }

        private BackupHistoryMode Mode { get; }

        public void LoadBackupHistory(string dataSourceName)
        {
            // Stored so that OnRefresh and the server calls in the other handlers target the same
            // data source.
            DataSourceName = dataSourceName;

            RDMOBackupHistory[] backupHistories = OnlineBackupManager.GetBackupHistory(dataSourceName, false);

            // A null or empty result becomes an empty array, so the store is still cleared and the
            // loop below simply adds no rows.
            if (backupHistories == null || backupHistories.Length == 0)
                backupHistories = new RDMOBackupHistory[0];

            // Reverses the array as returned by GetBackupHistory before the rows are appended.
            Array.Reverse(backupHistories);

            storeBackup.Clear();

            foreach (RDMOBackupHistory backupHistory in backupHistories)
            {
                // Every row shows the favorites image; column 10 holds the star flag, column 9
                // holds the object, and the date joins the configured date format with the short
                // local time.
                storeBackup.AppendValues(
                    ImageResources.RibbonFavoritesSmall.ToPixbuf(),
                    backupHistory.ID.ToString(CultureInfo.InvariantCulture).PadLeft(5, '0'),
                    $@"{backupHistory.UtcDate.ToLocalTime().ToString(FormatManager.GetDateFormat(false))} {backupHistory.UtcDate.ToLocalTime().ToShortTimeString()}",
                    backupHistory.UserName,
                    backupHistory.MachineName,
                    backupHistory.Note,
                    backupHistory.EntryCount,
                    backupHistory.ItemCount,
                    backupHistory.ManualBackup ? UIResources.lblManual : UIResources.lblAutomatic,
                    backupHistory,
                    backupHistory.Star
                );
            }

            // Selects the first row of the sorted model, when there is one, so the selection-based
            // handlers have a default target.
            if (sortBackup.GetIterFirst(out TreeIter iter))
                listBackup.Selection.SelectIter(iter);
        }

        private void OnFavorite(object sender, EventArgs args)
        {
            if (this.SelectedBackupHistory.Length < 1)
                return;

            // Flips the star of each selected backup separately, so a mixed selection ends up with
            // every star inverted rather than all set to one value.
            foreach (RDMOBackupHistory backupHistory in this.SelectedBackupHistory)
                OnlineBackupManager.StarBackupHistory(this.DataSourceName, backupHistory.ID, !backupHistory.Star, false);

            // Emits a click on butRefresh rather than calling LoadBackupHistory directly; the
            // reload drops the current selection except for the first row.
            this.butRefresh.Click();
        }

        private void OnEditNote(object sender, EventArgs args)
        {
            if (SelectedId < 0)
                return;

            // The editor starts with the note of the first selected row, but the saved note is
            // written to every selected backup.
            RDMOBackupNoteWindow addNoteWindow = new RDMOBackupNoteWindow();
            addNoteWindow.Note = this.SelectedNote;

            try
            {
                // -5 is GTK's Ok response; any other result, such as Cancel or closing the window,
                // leaves the notes unchanged.
                if (addNoteWindow.Run() != -5)
                    return;

                foreach (RDMOBackupHistory backupHistory in this.SelectedBackupHistory)
                    OnlineBackupManager.SaveBackupHistoryNote(DataSourceName, backupHistory.ID, addNoteWindow.Note, false);

                butRefresh.Click();
            }
            finally
            {
                // Disposed in finally so the note window is released on every path, including the
                // early return.
                addNoteWindow.Dispose();
            }
        }

        private void OnRestore(object sender, EventArgs args)
        {
            // Acts only when exactly one backup is selected, which leaves that single backup
            // readable through SelectedBackupHistory after the response.
            if (this.SelectedBackupHistory.Length != 1)
                return;

            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnDelete(object sender, EventArgs args)
        {
            if (SelectedId < 0)
                return;

            // With several rows selected the generic message is used; with one row the ID is
            // padded to five digits to match the list.
            string message = listBackup.Selection.CountSelectedRows() != 1
                             ? MsgResources.DoYouReallyWantToDeleteTheSelectedBackups
                             : string.Format(MsgResources.DoYouReallyWantToDeleteTheBackupX, SelectedId.ToString().PadLeft(5, '0'));

            // Nothing is deleted unless the user confirms.
            if (!UIManager.ShowConfirmationMessage(message, false, System.Windows.Forms.MessageBoxIcon.Warning))
                return;

            foreach (RDMOBackupHistory backupHistory in this.SelectedBackupHistory)
                OnlineBackupManager.DeleteBackupHistory(DataSourceName, backupHistory.ID, false);

            butRefresh.Click();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            LoadBackupHistory(DataSourceName);
        }

        private void OnRightClick(object sender, ButtonReleaseEventArgs args)
        {
            // Button 3 is the right mouse button; the context menu appears only in Manage mode and
            // only when at least one row is selected.
            if (Mode != BackupHistoryMode.Manage || args.Event.Button != 3 || SelectedBackupHistory.Length < 1)
                return;

            menu.Popup();
        }

        private void SetSensitiveWhenSelected(Widget widget)
        {
            // Enables the widget only while at least one row is selected.
            widget.Sensitive = SelectedId != -1;
        }

        #pragma warning restore CS0169
        #pragma warning restore CS0649
        #pragma warning restore IDE0044
    }
}
