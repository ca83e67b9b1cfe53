/*
 * A drop-down button whose popover lists vaults in a sorted tree, grouped under bold headers, or
 * as a flat list of team folders in PAM vault mode. RefreshRepositories rebuilds the whole store
 * from a list of entities and then selects the vault the managers report as current. Activating a
 * row either switches vault through the managers or, on the last column, toggles that vault's
 * favorite flag and rebuilds the list. The selection handler is attached when the button is
 * toggled and detached when the popover closes. The row-activation handler is detached while the
 * tree is rebuilt or selected from code.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using GLib;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Controls
{
    public class FavoriteRepositoryMenu : MenuButton
    {
        /// <summary>
        /// Column indices into storeRepository; they must match the order of the types given to the
        /// TreeStore built in RefreshRepositories and the values returned by RepositoryToValues,
        /// which fills only 0 to 4.
        /// </summary>
        private const int REPO_LIST_MODEL_IMAGE = 0;
        private const int REPO_LIST_MODEL_NAME = 1;
        private const int REPO_LIST_MODEL_OBJECT = 2;
        private const int REPO_LIST_MODEL_CAN_FAVORITE = 3;
        private const int REPO_LIST_MODEL_FAVORITE_ICON = 4;
        private const int REPO_LIST_MODEL_WEIGHT = 5;
        private const int REPO_LIST_MODEL_WEIGHT_ISSET = 6;

        [UI] private readonly Popover popRepositoryMenu = null;
        [UI] private readonly Image imgSelectedEntity = null;
        [UI] private readonly TreeView tvRepositoryList = null;
        [UI] private readonly TreeViewColumn colFavoriteImage = null;
        [UI] private TreeStore storeRepository = null;

        // Whether or not this is a PAM vault location
        private readonly bool isPAMVaultMode;

        // Hashmap containing group names bound to tree path
        Dictionary<string, TreeIter> groupNameSortDictionary;
        /// <summary>
        /// Filled from ConnectionManager.DataSource on the first refresh only, then reused when
        /// adding or removing favorites.
        /// </summary>
        BaseConnectionDataSource currentDataSource; // cache; do not use unless you're 100% confident it did not change
        /// <summary>
        /// Iter of the current vault row; set only when a refresh matches it, and reselected on
        /// each toggle if still valid in the store.
        /// </summary>
        TreeIter currentRepositoryIter = TreeIter.Zero;
        /// <summary>
        /// Row whose favorite toggle is currently forced visible by OnRepositorySelectionChanged.
        /// </summary>
        TreeIter previouslySelectedRepositoryIter = TreeIter.Zero;
        /// <summary>
        /// Kept so the same comparison can be reinstalled on every new store that
        /// RefreshRepositories creates.
        /// </summary>
        TreeIterCompareFunc repositorySortFunc;

        public FavoriteRepositoryMenu(bool isPamVaultMode = false) : this(isPamVaultMode, BuilderHelper.CreateBuilder()) { }

        private FavoriteRepositoryMenu(bool isPamVaultMode, Builder builder) : base(builder.GetRawOwnedObject("FavoriteRepositoryMenu"))
        {
            builder.Autoconnect(this);
            this.Translate();
            this.isPAMVaultMode = isPamVaultMode;

            // Sorts tree store by IsFavorite first in the users favorite order, and then by
            // sort proprity and then alphabetically
            storeRepository.SetSortFunc(0, repositorySortFunc = (model, iter1, iter2) =>
            {
                // Group header rows hold no entity, so they count as non-favorite with priority 0
                // and an empty name.
                FavoriteVaultEntity a = model.GetValue(iter1, REPO_LIST_MODEL_OBJECT) as FavoriteVaultEntity;
                FavoriteVaultEntity b = model.GetValue(iter2, REPO_LIST_MODEL_OBJECT) as FavoriteVaultEntity;
                var aIsFavorite = a?.IsFavorite ?? false;
                var bIsFavorite = b?.IsFavorite ?? false;
                // The favorite flag decides first: true.CompareTo(false) is 1, and the sign is
                // flipped when the first view column's SortOrder is not Ascending.
                if (aIsFavorite != bIsFavorite)
                {
                    var res = aIsFavorite.CompareTo(bIsFavorite);
                    // We apply the rule to false so we want to reverse it
                    return tvRepositoryList.Columns[0].SortOrder != SortType.Ascending ? -res : res;
                }

                int aPriority = a?.Repository?.RepositorySettings.SortPriority ?? 0;
                int bPriority = b?.Repository?.RepositorySettings.SortPriority ?? 0;
                if (aPriority != bPriority)
                {
                    var res = aPriority.CompareTo(bPriority);
                    // We apply the rule to false so we want to reverse it
                    return tvRepositoryList.Columns[0].SortOrder != SortType.Ascending ? -res : res;
                }

                // Names are compared b against a, the reverse of the steps above: for "Alpha" and
                // "Beta" this returns a positive value.
                return ((b?.Name ?? string.Empty) as IComparable).CompareTo(a?.Name ?? string.Empty);
            });

            // Sort column id 0 activates the custom function registered above rather than ordering
            // by a model column's values.
            storeRepository.SetSortColumnId(0, SortType.Descending);

            tvRepositoryList.RowActivated += OnRepositoryChanged;

            // Each click rebuilds the list from RepositoryManager.UIEntities, in both modes.
            Clicked += (object sender, EventArgs args) => { RefreshRepositories(RepositoryManager.UIEntities, true); };
        }

        /// <summary>
        /// Reads the selected row's entity, which is null when nothing or a group header is
        /// selected. Setting null clears the selection. Any other value selects the first row with
        /// the same IDString and updates the button; an unmatched value changes nothing.
        /// </summary>
        public FavoriteVaultEntity CurrentRepository
        {
            get
            {
                if (!tvRepositoryList.Selection.GetSelected(out TreeIter iter))
                {
                    return null;
                }

                return storeRepository?.GetValue(iter, REPO_LIST_MODEL_OBJECT) as FavoriteVaultEntity;
            }
            set
            {
                if (value is null)
                {
                    tvRepositoryList.Selection.UnselectAll();
                    return;
                }

                storeRepository.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, REPO_LIST_MODEL_OBJECT) is not FavoriteVaultEntity entity)
                        return false;

                    if (entity.IDString != value.IDString)
                        return false;

                    tvRepositoryList.Selection.SelectIter(iter);
                    UpdateButtonInfo(entity);
                    // Returning true stops Foreach at the first match.
                    return true;
                });
            }
        }

        /// <summary>
        ///     Refreshes the tree's existing item with new values, adding new entries completely.
        ///     Deleted entries are removed.
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="reload">Relaods all datasources before refresh</param>
        public void RefreshRepositories(IEnumerable<FavoriteVaultEntity> entities, bool reload = false)
        {
            // In PAM vault mode a null list leaves the current tree untouched.
            if (isPAMVaultMode && entities == null)
            {
                return;
            }

            // Row activation is detached for the rebuild and reattached as the final step.
            tvRepositoryList.RowActivated -= OnRepositoryChanged;

            if (currentDataSource is null)
            {
                currentDataSource = ConnectionManager.DataSource;
            }

            // Materialised once because the sequence is walked twice, once for group keys and once
            // for rows.
            var entitiesArray = entities as FavoriteVaultEntity[] ?? entities.ToArray();

            // One header per distinct GroupNameSort value, in ascending string order.
            IEnumerable<string> groupNameSortWithoutRepositoryKeys = entitiesArray
                .DistinctBy(entity => { return entity.GroupNameSort; }).Select(entity => entity.GroupNameSort).Order();

            // The old store is disposed and replaced rather than cleared, so iters taken from it
            // belong to the old model.
            storeRepository.Dispose();
            storeRepository = new TreeStore(
                typeof(Pixbuf),
                typeof(string),
                typeof(GLib.Value),
                typeof(bool),
                typeof(Pixbuf),
                typeof(int),
                typeof(bool));
            storeRepository.SetSortFunc(0, repositorySortFunc);
            storeRepository.SetSortColumnId(0, SortType.Descending);
            tvRepositoryList.Model = storeRepository;

            groupNameSortDictionary = new Dictionary<string, TreeIter>();

            // Top level Repo headers (only for favourite repos dropdown)
            if (!isPAMVaultMode)
            {
                foreach (var groupName in groupNameSortWithoutRepositoryKeys)
                {
                    // The header text is the part after the first dot: "2.Team.X" shows "Team".
                    var headerName = groupName.Split('.')[1];
                    var group = storeRepository.AppendNode();
                    groupNameSortDictionary.Add(groupName, group);
                    storeRepository.SetValue(group, REPO_LIST_MODEL_NAME, headerName);
                    // Weight 700 is Pango's bold; weight-set must be true for the renderer to
                    // apply it.
                    storeRepository.SetValue(group, REPO_LIST_MODEL_WEIGHT, 700);
                    storeRepository.SetValue(group, REPO_LIST_MODEL_WEIGHT_ISSET, true);

                    // Binds the name cell's text and weight to store columns; vault rows leave the
                    // weight columns at their defaults, so only headers render bold.
                    tvRepositoryList.Columns[REPO_LIST_MODEL_IMAGE].SetAttributes(tvRepositoryList.Columns[REPO_LIST_MODEL_IMAGE].Cells[REPO_LIST_MODEL_NAME], "weight-set", REPO_LIST_MODEL_WEIGHT_ISSET, "weight", REPO_LIST_MODEL_WEIGHT, "text", REPO_LIST_MODEL_NAME);
                }
            }

            // Add all favourite vaults to treeview
            foreach (var fav in entitiesArray)
            {
                // Rows whose group has no header, as in PAM vault mode, get TreeIter.Zero as
                // parent.
                var fileIter =
                    AddFavoriteVaultToTreeView(groupNameSortDictionary.GetValueOrDefault(fav.GroupNameSort, TreeIter.Zero), fav);

                if (fav.ID == CurrentRepository?.ID)
                {
                    currentRepositoryIter = previouslySelectedRepositoryIter = fileIter;
                    UpdateButtonInfo(fav);
                    if (storeRepository.IterIsValid(fileIter))
                    {
                        tvRepositoryList.Selection.SelectIter(fileIter);
                    }
                }
            }

            // Headers are expanded so every vault is visible. The assignment that follows selects
            // the row of the vault the managers hold as current and sets the button label and
            // image; if that vault is not listed, the selection stays empty.
            tvRepositoryList.ExpandAll();

            // Load the correct button information
            CurrentRepository = isPAMVaultMode
                ? new FavoriteVaultEntity(PamVaultManager.CurrentTeamFolder)
                : new FavoriteVaultEntity(RepositoryManager.Repository);

            tvRepositoryList.RowActivated += OnRepositoryChanged;
        }

        /// <summary>
        /// Selects the vault with the given ID and handles it as if the user had activated it,
        /// switching the current vault. A null ID falls back to the entity in the store's first
        /// top-level row.
        /// </summary>
        public void SetRepositoryById(object sender, Guid? repoID)
        {
            tvRepositoryList.RowActivated -= OnRepositoryChanged;
            // Sets default to the first entry if no repoID was supplied
            if (repoID is null)
            {
                if (!storeRepository.GetIterFirst(out var defaultIter))
                {
                    // Reattached before the early return so an empty store does not leave
                    // activation disconnected.
                    tvRepositoryList.RowActivated += OnRepositoryChanged;
                    return;
                }

                repoID = (storeRepository.GetValue(defaultIter,
                    REPO_LIST_MODEL_OBJECT) as FavoriteVaultEntity)?.ID;
            }

            storeRepository.Foreach((model, path, iter) =>
            {
                if (model.GetValue(iter, REPO_LIST_MODEL_OBJECT) is not FavoriteVaultEntity entity)
                    return false;

                if (entity.ID != repoID)
                    return false;

                tvRepositoryList.Selection.SelectIter(iter);
                // Activation is detached here, so the handler is called directly with the row's
                // path and the first column. Because that is not the last column, it is treated as
                // a switch, not a favorite toggle.
                OnRepositoryChanged(sender, new RowActivatedArgs
                {
                    Args = new object[]
                    {
                        storeRepository.GetPath(iter), tvRepositoryList.Columns[REPO_LIST_MODEL_IMAGE]
                    }
                });
                return true;
            });
            tvRepositoryList.RowActivated += OnRepositoryChanged;
        }

        protected override void Dispose(bool disposing)
        {
            // This control creates and replaces the store itself, so it disposes it along with the
            // widget.
            storeRepository.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Appends the entity's row under iterParent and returns its iter. In PAM vault mode the
        /// parent is ignored and the row goes to the top level; TreeIter.Zero is returned if the
        /// store is null.
        /// </summary>
        private TreeIter AddFavoriteVaultToTreeView(TreeIter iterParent, FavoriteVaultEntity entity)
        {
            if (isPAMVaultMode)
            {
                // We cant have parents appended, so just make it a child
                return storeRepository?.AppendValues(RepositoryToValues(entity)) ?? TreeIter.Zero;

            }
            return storeRepository?.AppendValues(iterParent, RepositoryToValues(entity)) ?? TreeIter.Zero;
        }

        /// <summary>
        /// Undoes the selection handler attached by OnToggleRepositoryButton and hides the popover
        /// if it is still shown; OnRepositoryChanged also calls this after a switch.
        /// </summary>
        private void OnPopClosed(object sender, EventArgs args)
        {
            tvRepositoryList.Selection.Changed -= OnRepositorySelectionChanged;

            if (popRepositoryMenu.Visible)
                popRepositoryMenu.Popdown();
        }

        /// <summary>
        /// Moves the forced favorite toggle from the previously selected row to the newly selected
        /// one, so a non-favorite vault shows it only while selected.
        /// </summary>
        private void OnRepositorySelectionChanged(object sender, EventArgs args)
        {
            // An empty store has no rows to update.
            if (storeRepository.IterNChildren() <= 0)
            {
                return;
            }

            if (storeRepository.IterIsValid(previouslySelectedRepositoryIter))
                SetFavoriteRepositoryStatus(previouslySelectedRepositoryIter, false);

            if (!tvRepositoryList.Selection.GetSelected(out previouslySelectedRepositoryIter))
                return;

            SetFavoriteRepositoryStatus(previouslySelectedRepositoryIter, true);
        }

        private void OnRepositoryChanged(object sender, RowActivatedArgs args)
        {
            if (!storeRepository.GetIter(out TreeIter iter, args.Path))
                return;

            if (!storeRepository.IterIsValid(iter) || iter.Equals(TreeIter.Zero))
            {
                return;
            }

            // Group headers carry no entity and are ignored.
            if (storeRepository.GetValue(iter, REPO_LIST_MODEL_OBJECT) is not FavoriteVaultEntity entity)
                return;

            if (!isPAMVaultMode)
            {
                // Activating the last column toggles the favorite. The change is saved and the
                // whole list rebuilt, and the current vault is not switched.
                if (args.Column == tvRepositoryList.Columns[tvRepositoryList.Columns.Length - 1])
                {
                    if (entity.IsFavorite)
                        RepositoryManager.RemoveFromFavorites(entity.IDString, currentDataSource);
                    else
                        RepositoryManager.AddToFavorites(entity.IDString, currentDataSource);

                    RepositoryManager.SaveFavoriteRepositories();
                    RefreshRepositories(RepositoryManager.UIEntities);
                    return;
                }
            }

            // Otherwise the popover closes, the row becomes CurrentRepository, which updates the
            // button, and the matching manager switches to it.
            OnPopClosed(sender, args);
            CurrentRepository = entity;
            if (isPAMVaultMode)
            {
                PamVaultManager.ChangeTeamFolder(CurrentRepository.PamVault);
            }
            else
            {
                RepositoryManager.ChangeRepository(CurrentRepository.ID);
            }
        }

        /// <summary>
        /// Prepares the list each time the button is toggled. Favorites cannot be toggled while
        /// offline. The current vault row is reselected if its iter is still valid, and selection
        /// tracking stays attached until OnPopClosed removes it.
        /// </summary>
        private void OnToggleRepositoryButton(object sender, EventArgs args)
        {
            // Reset visibility of the to-be-favorited column
            colFavoriteImage.Visible = !OfflineManager.IsOffline;

            if (storeRepository.IterIsValid(currentRepositoryIter))
                tvRepositoryList.Selection.SelectIter(currentRepositoryIter);

            tvRepositoryList.QueueResize();

            // without it you lose the select since lost of connection in remote DataStore
            tvRepositoryList.Selection.Changed += OnRepositorySelectionChanged;
        }

        /// <summary>
        /// Builds values for store columns 0 to 4, in order: image, name, entity, can-favorite flag
        /// and favorite icon. The flag starts true only for supported favorites outside PAM vault
        /// mode, and PAM rows always use the PAM credential icon.
        /// </summary>
        private object[] RepositoryToValues(FavoriteVaultEntity entity)
        {
            var pixbuf = isPAMVaultMode
                ? ImageResources.CredentialPAMSmall.ToPixbuf()
                : entity.SmallImage.ToPixbuf();
            Pixbuf icon = entity.FavoriteImage.ToPixbuf();

            return new object[]
            {
                pixbuf,
                entity.Name,
                entity,
                !isPAMVaultMode && entity.IsFavoriteSupported && entity.IsFavorite,
                icon
            };
        }

        /// <summary>
        /// Shows the favorite toggle when the vault supports favorites and either is a favorite or
        /// favoriteStatus is true. For example, a supported non-favorite gets true when selected
        /// and false when deselected, while a favorite stays true. Does nothing in PAM vault mode.
        /// </summary>
        private void SetFavoriteRepositoryStatus(TreeIter iter, bool favoriteStatus)
        {
            if (isPAMVaultMode || !storeRepository.IterIsValid(iter))
                return;

            if (storeRepository.GetValue(iter, REPO_LIST_MODEL_OBJECT) is not FavoriteVaultEntity entity)
                return;

            storeRepository.SetValue(iter, REPO_LIST_MODEL_CAN_FAVORITE,
                entity.IsFavoriteSupported && (entity.IsFavorite || favoriteStatus));
        }

        /// <summary>
        /// Puts the entity's DisplayName on the first Label found inside the button and a
        /// mode-specific icon on imgSelectedEntity; the entity's own image is not used here.
        /// </summary>
        private void UpdateButtonInfo(FavoriteVaultEntity entity)
        {
            WidgetUtils.GetFirstChildOfType<Label>(this).Text = entity.DisplayName;

            imgSelectedEntity.Pixbuf = isPAMVaultMode
                ? ImageResources.CredentialPAMSmall.ToPixbuf()
                : ImageResources.RibbonRepositorySmall.ToPixbuf();
        }
    }
}
