/*
 * Shows backup records in a sortable list and, depending on the mode given to the constructor,
 * lets the user star, annotate or delete them, pick one to restore, or tick several to migrate.
 * The constructor sets up columns, sort functions and the row-activation handler for the mode. For
 * file-export backups, rows arrive in batches of 25 through a lazy loader and are appended on the
 * GTK idle loop; otherwise the whole history is fetched at once. The list stays empty until
 * LoadBackupHistory is called. After each Manage action writes through BackupManager, the window
 * clicks the refresh button to reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using static Client.Helpers.BuilderHelper;

namespace Client.Windows
{
    public partial class BackupHistoryWindow : BaseModalDialog
	{
		public enum BackupHistoryMode
		{
			Manage,
			Restore,
			Migrate
		}

		/// <summary>
		/// Column indexes into storeBackup; they must match the order of the values passed to
		/// AppendValues in LoadBackupInTreeView.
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

#pragma warning disable 649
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
        [Builder.Object] private readonly Label lblTitle;
		[Builder.Object] private readonly ScrolledWindow scrolledWindow;
#pragma warning restore 649

		/// <summary>
		/// Only created when the backup descriptor is a file export and null otherwise, which is
		/// why every use checks for null.
		/// </summary>
		private readonly LazyLoader<BackupHistory> lazyBackupLoader;
		/// <summary>
		/// Raised on every refreshing load; batch callbacks compare against it so rows from an
		/// earlier load are not appended after the store was cleared.
		/// </summary>
		private int loadGeneration;

		public BackupHistoryWindow(ConnectionEngine engine, BackupHistoryMode mode) : base(engine)
        {
			BuilderHelper.Translate(menu);
			Mode = mode;

			if (BackupManager.GetBackupDescriptor(Engine) is FileExportBackupDescriptor)
			{
				listBackup.Columns[(int)MODEL_COLUMN_DATE].Visible = false;

				lazyBackupLoader = new LazyLoader<BackupHistory>(25) { LoadFunc = () => BackupManager.GetBackupHistoryLazy(Engine.DataSource) };

				lazyBackupLoader.Finished += (sender, args) =>
				{
					UIManager.HideWaitProgress();
					scrolledWindow.Vadjustment.Value = 0;
				};

				lazyBackupLoader.BatchLoaded += (sender, args) =>
				{
					// The generation is captured when the batch arrives, not when the idle
					// callback runs. A refresh in between makes the two differ and the stale batch
					// is skipped; returning false runs the idle handler only once.
					var generation = loadGeneration;
					GLib.Idle.Add(() =>
					{
						if (generation == loadGeneration)
						{
							LoadBackupInTreeView(args.Items);
						}

						return false;
					});
				};
			}

			if (Mode != BackupHistoryMode.Migrate)
			{
				listBackup.Columns[(int)MODEL_COLUMN_IMAGE].Visible = false;
			}

			// Sorts on the displayed date text by parsing it back; if either string fails to
			// parse, the two rows compare as equal (0).
			sortBackup.SetSortFunc(MODEL_COLUMN_DATE, (model, iter1, iter2) =>
			{
				var date1 = model.GetValue(iter1, MODEL_COLUMN_DATE) as string;
				var date2 = model.GetValue(iter2, MODEL_COLUMN_DATE) as string;

				return !(DateTime.TryParse(date1, out var value1) && DateTime.TryParse(date2, out var value2)) ? 0 : value1.CompareTo(value2);
			});

			// Orders by the Star flag with the operands reversed, so starred rows come first in
			// ascending order. For example, item1 starred and item2 not gives
			// false.CompareTo(true) = -1, placing item1 first. A null item2 also puts item1 first,
			// and a null item1 counts as unstarred.
			sortBackup.SetSortFunc(MODEL_COLUMN_IMAGE, (model, iter1, iter2) =>
			{
				var item1 = model.GetValue(iter1, MODEL_COLUMN_VALUE) as BackupHistory;
				var item2 = model.GetValue(iter2, MODEL_COLUMN_VALUE) as BackupHistory;

				if (item2 is null)
				{
					return -1;
				}

				return (item2.Star).CompareTo(item1?.Star ?? false);
			});

			// The initial sort is on the favorite column, descending, so starred backups start at
			// the top.
			sortBackup.SetSortColumnId(MODEL_COLUMN_ISFAVORITE, SortType.Descending);

			// The management button box appears only in Manage mode, and the Select button only in
			// Restore mode.
			boxButtons.Visible = Mode == BackupHistoryMode.Manage;
			butSelect.Visible = Mode == BackupHistoryMode.Restore;

			switch (Mode)
			{
				case BackupHistoryMode.Restore:
				{
					listBackup.Selection.Mode = SelectionMode.Single;
					listBackup.RowActivated += OnRestore;
					break;
				}
				case BackupHistoryMode.Manage:
				{
					butCancel.Label = UIResources.lblClose;
					listBackup.RowActivated += OnFavoriteRowActivated;
					break;
				}
				case BackupHistoryMode.Migrate:
				{
					listBackup.RowActivated += OnMigrateRowActivated;
					break;
				}
			}

            lblTitle.Text = (BackupManager.GetBackupDescriptor(Engine) is OnlineBackupDescriptor)
                ? StaticResources.DaldevelOnlineBackup
                : UIResources.lblBackup;

            // The wait indicator is shown only if lazy loading is still running when the window
            // appears; the loader's Finished handler hides it again.
            Shown += (sender, args) =>
            {
	            if(lazyBackupLoader?.IsLoading is true)
				{
					UIManager.ShowWaitProgress(UIResources.lblLoading + "...");
				}
			};
		}

		/// <summary>
		/// Reads the BackupHistory stored in the value column of each selected row. An entry is
		/// null if a row holds something else, and the array is rebuilt on every access.
		/// </summary>
		public BackupHistory[] SelectedBackupHistory
		{
			get
			{
				var returnBackupHistories = new List<BackupHistory>();

				listBackup.Selection.SelectedForeach((model, path, iter) =>
				{
					returnBackupHistories.Add(model.GetValue(iter, MODEL_COLUMN_VALUE) as BackupHistory);
				});

				return returnBackupHistories.ToArray();
			}
		}

        /// <summary>
        /// Migrate mode tracks choices with the tick column rather than the row selection.
        /// Returning false from the Foreach callback keeps the walk going over every row.
        /// </summary>
        public BackupHistory[] BackupHistoriesToMigrate
        {
            get
            {
                if (Mode != BackupHistoryMode.Migrate)
                {
                    return Array.Empty<BackupHistory>();
                }

                var returnBackupHistories = new List<BackupHistory>();

                listBackup.Model.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, MODEL_COLUMN_ISSELECTED) is bool selected && selected)
                    {
                        if (model.GetValue(iter, MODEL_COLUMN_VALUE) is BackupHistory backupHistory)
                        {
                            returnBackupHistories.Add(backupHistory);
                        }
                    }
                    return false;
                });

                return returnBackupHistories.ToArray();
            }
		}

		/// <summary>
		/// The first selected row's ID, or null when nothing is selected; other methods use it as
		/// the "something is selected" test.
		/// </summary>
		private string SelectedId => SelectedBackupHistory.Select(history => history.IDString).FirstOrDefault();
        private string SelectedNote => SelectedBackupHistory.Select(history => history.Note).DefaultIfEmpty(string.Empty).First();

        private BackupHistoryMode Mode { get; }

		/// <summary>
		/// When refresh is true, any running lazy load is reset, pending batches are invalidated
		/// and the store is emptied before loading again.
		/// </summary>
		public void LoadBackupHistory(bool refresh = true)
		{
			if (refresh)
			{
				lazyBackupLoader?.Reset();
				loadGeneration++;
				storeBackup.Clear();
			}

			// With a loader, the call returns immediately and rows are added later by the
			// BatchLoaded handler; without one, the full history is loaded synchronously below.
			if (lazyBackupLoader is { })
			{
				lazyBackupLoader.LoadAllAsync();
				return;
			}

			LoadBackupInTreeView(BackupManager.GetBackupDescriptor(Engine).GetBackupHistory());
		}

		private void LoadBackupInTreeView(IEnumerable<BackupHistory> histories)
		{
			foreach (var history in histories)
			{
				// The date is converted to local time and shown as the date format plus the short
				// time, and the migrate tick column always starts unticked.
				storeBackup.AppendValues(
					Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgSmallImage(SvgNames.Favorites).ToPixbuf(),
					history.IDString,
					$"{history.UtcDate.ToLocalTime().ToString(FormatManager.GetDateFormat(false))} {history.UtcDate.ToLocalTime().ToShortTimeString()}",
					history.UserName,
					history.MachineName,
					history.Note,
					history.EntryCount,
					history.ItemCount,
					history.ManualBackup ? UIResources.lblManual : UIResources.lblAutomatic,
					history,
					history.Star,
					false);
			}
		}

		/// <summary>
		/// Flips the star on every selected backup, then reloads the list through the refresh
		/// button's click handler so the stars and sort order update.
		/// </summary>
		private void OnFavoriteRowActivated(object sender, EventArgs args)
		{
			if (SelectedBackupHistory.Length < 1)
			{
				return;
			}

			foreach (var backup in SelectedBackupHistory)
			{
				BackupManager.StarBackupHistory(Engine.DataSource, backup, !backup.Star);
			}

			butRefresh.Click();
		}

		/// <summary>
		/// Migrate mode: activating a row ticks or unticks it for migration.
		/// </summary>
		private void OnMigrateRowActivated(object sender, RowActivatedArgs args)
		{
			// args.Path refers to the sorted view, so it is converted to the path in the
			// underlying model, because only the ListStore can be written to.
			ITreeModel model = listBackup.Model;
			TreePath path = args.Path;
			if (model is TreeModelSort sort)
			{
				path = sort.ConvertPathToChildPath(path);
				model = sort.Model;
			}

			if (model is ListStore store && store.GetIter(out TreeIter iter, path))
			{
				// A missing or non-bool value counts as unticked, so the first activation ticks
				// the row.
				store.SetValue(iter, MODEL_COLUMN_ISSELECTED, !(store.GetValue(iter, MODEL_COLUMN_ISSELECTED) is bool selected && selected));
			}
		}

		private void OnFavorite(object sender, EventArgs args)
		{
			OnFavoriteRowActivated(sender, args);
		}

		private void OnEditNote(object sender, EventArgs args)
		{
			if(SelectedId == null)
			{
				return;
			}

			using var noteWindow = new RDMOBackupNoteWindow
			{
				Note = SelectedNote
			};

            if(noteWindow.Run() == (int)ResponseType.Ok)
            {
                foreach(var backup in SelectedBackupHistory)
                {
                    BackupManager.SaveBackupHistoryNote(Engine.DataSource, backup, noteWindow.Note);
                }

                butRefresh.Click();
            }
        }

		/// <summary>
		/// Accepts only when exactly one row is selected; the caller then reads
		/// SelectedBackupHistory.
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

		private void OnDelete(object sender, EventArgs args)
		{
			if(SelectedId == null)
			{
				return;
			}

			// A single selection names the ID left-padded to five characters with zeros, for
			// example "42" becomes "00042"; a multiple selection uses the generic message.
			if (!UIManager.ShowConfirmationMessage(listBackup.Selection.CountSelectedRows() == 1
				? string.Format(MsgResources.DoYouReallyWantToDeleteTheBackupX, SelectedId.ToString().PadLeft(5, '0'))
				: MsgResources.DoYouReallyWantToDeleteTheSelectedBackups))
			{
				return;
			}

			foreach (var backupHistory in SelectedBackupHistory)
			{
				BackupManager.DeleteBackupHistory(Engine.DataSource, backupHistory);
			}

			butRefresh.Click();
		}

		private void OnRefresh(object sender, EventArgs args)
		{
			LoadBackupHistory();
		}

		private void OnRightClick(object sender, ButtonReleaseEventArgs args)
		{
			// The context menu opens only for mouse button 3 in Manage mode, and only with at
			// least one row selected.
			if (Mode != BackupHistoryMode.Manage || args.Event.Button != 3 || SelectedBackupHistory.Length < 1)
			{
				return;
			}

			menu.Popup();
		}

		private void EdgeReached(object sender, EdgeReachedArgs args)
		{
			if (args.P0 == PositionType.Bottom && lazyBackupLoader != null)
			{
				var isEndReached = lazyBackupLoader.EndReached;
			}
		}

		/// <summary>
		/// Enables the widget only while at least one row is selected.
		/// </summary>
		private void ToggleSensitivity(Widget widget)
		{
			widget.Sensitive = SelectedId != null;
		}
	}
}
