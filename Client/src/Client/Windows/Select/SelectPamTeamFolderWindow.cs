/*
 * Presents team-folder entries in a searchable, sorted list and lets the user pick one or toggle
 * its favourite state. LoadData asks RepositoryManager to load the vaults for the current data
 * source and appends one row per FavoriteVaultEntity to storePamTeamFolder. The view reads those
 * rows through filterPamTeamFolder (name search) and then sortPamTeamFolder (favourites first,
 * then name), so iterators and paths are converted across both layers wherever store and view
 * meet. Activating the last column toggles a favourite, and activating the selected row again
 * within the timer's window confirms the dialog.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using System;
using System.Timers;
using Application = Gtk.Application;
using UI = Gtk.Builder.ObjectAttribute;
using Window = Gtk.Window;

namespace Client.Windows.Select
{
    public class SelectPamTeamFolderWindow : BaseModalDialog
    {
        /// <summary>
        /// Store columns: icon, name, FavoriteVaultEntity, favourite image, and whether the
        /// favourite cell is shown. Column 2 is also read below through the literal index.
        /// </summary>
        private const int MODEL_COLUMN_VALUE = 2;
        private const int MODEL_COLUMN_CAN_FAVORITE = 4;

        #region private

        [UI] private readonly Button butOk;
        [UI] private readonly Entry txtSearch;
        [UI] private readonly TreeView tvPamTeamFolder;
        [UI] private readonly TreeModelSort sortPamTeamFolder;
        [UI] private readonly TreeModelFilter filterPamTeamFolder;
        [UI] private readonly ListStore storePamTeamFolder;
        private readonly BaseConnectionDataSource currentDataSource;
        private readonly bool showFavorites;

        #endregion

        public SelectPamTeamFolderWindow(bool showFavorites = false) : this(showFavorites, BuilderHelper.CreateBuilder(GetFilePath()))
        {
        }

        /// <summary>
        /// This is the 125 ms window in which a further activation of the selected row counts as
        /// confirmation. The Elapsed handler closes the window.
        /// </summary>
        private Timer timDoubleclick = new Timer(125);
        /// <summary>
        /// Store-level iterator of the row last selected, kept so its favourite cell can be reset
        /// when the selection moves.
        /// </summary>
        private TreeIter previouslySelectedRepositoryIter = TreeIter.Zero;

        private SelectPamTeamFolderWindow(bool showFavorites, Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectPamTeamFolderWindow)))
        {
            builder.Autoconnect(this);
            this.Translate();

            currentDataSource = ConnectionManager.DataSource;
            this.showFavorites = showFavorites;
            // The last view column holds the favourite toggle and is hidden unless favourites were
            // requested.
            tvPamTeamFolder.Columns[tvPamTeamFolder.Columns.Length - 1].Visible = this.showFavorites;
            sortPamTeamFolder.SetSortColumnId(1, SortType.Ascending);
            sortPamTeamFolder.SetSortFunc(1, Compare);

            filterPamTeamFolder.VisibleFunc = (model, iter) =>
            {
                var entity = model.GetValue(iter, 2) as FavoriteVaultEntity;
                // Rows without an entity are hidden, and an empty search shows every entity row.
                return entity != null && entity.Name.Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase);
            };

            timDoubleclick.Elapsed += (sender, args) =>
            {
                timDoubleclick.Stop();
                timDoubleclick.Enabled = false;
            };
        }

        public PamTeamFolderViewModel TeamFolder
        {
            get
            {
                return TeamFolderFavoriteVaultEntity?.PamVault;
            }
            set
            {
                TeamFolderFavoriteVaultEntity = new FavoriteVaultEntity(value);
            }
        }

        public FavoriteVaultEntity TeamFolderFavoriteVaultEntity
        {
            get
            {
                if (tvPamTeamFolder.Selection.GetSelected(out var model, out var iter))
                {
                    return model.GetValue(iter, 2) as FavoriteVaultEntity;
                }

                return null;
            }
            set
            {
                if (value == null) return;

                // Foreach stops when the callback returns true, which happens on the matching row
                // after it is selected and also at the first row without an entity. A non-matching
                // ID returns false, so the walk continues.
                storePamTeamFolder.Foreach((model, path, iter) =>
                {
                    if (!(model.GetValue(iter, 2) is FavoriteVaultEntity folder)) return true;
                    if (folder.IDString != value.IDString) return false;
                    tvPamTeamFolder.Selection.UnselectAll();
                    tvPamTeamFolder.Selection.SelectIter(sortPamTeamFolder.ConvertChildIterToIter(filterPamTeamFolder.ConvertChildIterToIter(iter)));
                    return true;
                });
            }
        }

        /// <summary>
        /// Call this after construction to fill the list. The favourite flag is true only for
        /// entities that both support favourites and are favourites.
        /// </summary>
        public void LoadData(PamTeamFolderViewModel[] folders, bool reloadFavorite = false)
        {
            RepositoryManager.LoadPamVaults(currentDataSource, folders, reloadFavorite, string.Empty, true);
            foreach (var entity in RepositoryManager.FavoriteVaultEntities)
            {
                storePamTeamFolder.AppendValues(ImageResources.CredentialPAMSmall.ToPixbuf(), entity.Name, entity, entity.FavoriteImage.ToPixbuf(), entity.IsFavoriteSupported && entity.IsFavorite);
            }
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            butOk.Sensitive = TeamFolder != null;
            if (storePamTeamFolder.IterNChildren() <= 0) return;
            // The previous row's flag is cleared before that iterator is replaced, so only
            // favourites and the current selection keep the cell shown.
            SetFavoriteRepositoryStatus(previouslySelectedRepositoryIter, false);
            if (!tvPamTeamFolder.Selection.GetSelected(out var iterTreeFilter)) return;
            previouslySelectedRepositoryIter = filterPamTeamFolder.ConvertIterToChildIter(sortPamTeamFolder.ConvertIterToChildIter(iterTreeFilter));
            SetFavoriteRepositoryStatus(previouslySelectedRepositoryIter, true);
        }

        private void SetFavoriteRepositoryStatus(TreeIter iter, bool favoriteStatus)
        {
            if (!(storePamTeamFolder.GetValue(iter, 2) is FavoriteVaultEntity entity)) return;
            // For example, a supported non-favourite entity gets true while selected and false
            // once deselected, while a favourite stays true either way.
            storePamTeamFolder.SetValue(iter, MODEL_COLUMN_CAN_FAVORITE, entity.IsFavoriteSupported && (entity.IsFavorite || favoriteStatus));
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            filterPamTeamFolder.Refilter();
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            var path = sortPamTeamFolder.ConvertPathToChildPath(args.Path);
            if (!storePamTeamFolder.GetIter(out var iter, filterPamTeamFolder.ConvertPathToChildPath(path))) return;
            if (iter.Equals(TreeIter.Zero)) return;

            // A click on the favourite column toggles the favourite through RepositoryManager and
            // rewrites the whole row from the entity, without touching the confirmation timer.
            if (args.Column == tvPamTeamFolder.Columns[tvPamTeamFolder.Columns.Length - 1])
            {
                if (!(storePamTeamFolder.GetValue(iter, MODEL_COLUMN_VALUE) is FavoriteVaultEntity entity)) return;
                if (entity.IsFavorite)
                {
                    RepositoryManager.RemoveFromFavorites(entity.IDString, currentDataSource);
                }
                else
                {
                    RepositoryManager.AddToFavorites(entity.IDString, currentDataSource);
                }
                storePamTeamFolder.SetValues(iter, entity.SmallImage.ToPixbuf(), entity.Name, entity, entity.FavoriteImage.ToPixbuf(), entity.IsFavoriteSupported && entity.IsFavorite);
                return;
            }

            // Confirms only when OK is enabled, the timer is still running from an earlier
            // activation, and this row is the selected one. Otherwise the timer starts, which
            // opens the window for the next activation.
            if (butOk.Sensitive && timDoubleclick.Enabled && previouslySelectedRepositoryIter.Equals(iter))
            {
                butOk.Click();
            }
            else
            {
                timDoubleclick.Start();
                timDoubleclick.Enabled = true;
            }
        }

        private int Compare(ITreeModel model, TreeIter a, TreeIter b)
        {
            var rA = model.GetValue(a, 2) as FavoriteVaultEntity;
            var rB = model.GetValue(b, 2) as FavoriteVaultEntity;

            // Reversed operands put favourites first: if A is a favourite and B is not,
            // false.CompareTo(true) is -1, so A sorts before B. Ties fall back to an ordinal name
            // comparison, which is case-sensitive, so "B" precedes "a".
            var result = rB?.IsFavorite.CompareTo(rA?.IsFavorite) ?? 0;

            if (result == 0)
            {
                result = string.Compare(rA?.Name, rB?.Name, StringComparison.Ordinal);
            }

            // The sort model reverses the result when the column is descending, so favourites and
            // names flip together.
            return result;
        }
    }
}
