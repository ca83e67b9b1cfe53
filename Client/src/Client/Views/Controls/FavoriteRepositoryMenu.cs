/*
 * Shows a menu button whose popover lists repositories (or team folders in PAM vault mode) in a
 * sorted tree, where the user can switch to one or mark it as a favorite. Each press of the button
 * rebuilds the tree store from RepositoryManager.UIEntities through RefreshRepositories. Outside
 * PAM mode that rebuild nests rows under bold group header rows, and it then reselects the
 * engine's repository. Activating a row either toggles its favorite state, saves and rebuilds, or
 * closes the popover and asks the managers to change repository or team folder. Selection tracking
 * is attached by OnToggleRepositoryButton and detached by OnPopClosed.
 */
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using Action = System.Action;
using File = System.IO.File;


namespace Client.Views.Controls
{
    public class FavoriteRepositoryMenu : MenuButton, IEngine
    {
        public FavoriteRepositoryMenu(bool isPamVaultMode = false) : this(isPamVaultMode, Helpers.BuilderHelper.CreateBuilder(Helpers.BuilderHelper.GetCallingFile()))
        {
        }

        /// <summary>
        /// Column indexes of storeRepository; the order must match the seven types passed to the
        /// TreeStore constructor in RefreshRepositories and the first five values built by
        /// RepositoryToValues.
        /// </summary>
        private const int REPO_LIST_MODEL_IMAGE = 0;
        private const int REPO_LIST_MODEL_NAME = 1;
        private const int REPO_LIST_MODEL_OBJECT = 2;
        private const int REPO_LIST_MODEL_CAN_FAVORITE = 3;
        private const int REPO_LIST_MODEL_FAVORITE_ICON = 4;
        /// <summary>
        /// The weight columns are filled only for group header rows, so only those render bold.
        /// </summary>
        private const int REPO_LIST_MODEL_WEIGHT = 5;
        private const int REPO_LIST_MODEL_WEIGHT_ISSET = 6;

        /// <summary>
        /// Iter of the row matching the selected repository, found during the last rebuild;
        /// OnToggleRepositoryButton reselects it when it is still valid in the current store.
        /// </summary>
        private TreeIter currentRepositoryIter = TreeIter.Zero;
        /// <summary>
        /// Row whose favorite icon is currently shown because it is selected;
        /// OnRepositorySelectionChanged hides it again when the selection moves.
        /// </summary>
        private TreeIter previouslySelectedRepositoryIter = TreeIter.Zero;

        #region Builder widgets

        [Builder.Object] private readonly Popover popRepositoryMenu;
        [Builder.Object] private readonly Image imgSelectedEntity;
        [Builder.Object] private readonly TreeView tvRepositoryList; // TreeView for Pop
        [Builder.Object] private readonly TreeViewColumn colFavoriteImage;
        [Builder.Object] private TreeStore storeRepository; // Model for TreeView

        #endregion

        private bool isPAMVaultMode = false;

        /// <summary>
        /// Maps each GroupNameSort value to its header row so entities can be appended beneath it;
        /// recreated on every rebuild.
        /// </summary>
        private Dictionary<string, TreeIter> groupNameSortDictionary;
        private BaseConnectionDataSource? currentDataSource;
        /// <summary>
        /// Kept in a field so each new TreeStore made by RefreshRepositories can reuse the same
        /// comparison.
        /// </summary>
        private TreeIterCompareFunc sortRepositoryFunc;

        private FavoriteRepositoryMenu(bool isPamVaultMode, Builder builder) : base(builder.GetRawOwnedObject(nameof(FavoriteRepositoryMenu)))
        {
            builder.Autoconnect(this);

            Helpers.BuilderHelper.Translate(this);

            this.isPAMVaultMode = isPamVaultMode;

            // Orders by favorite flag, then by repository SortPriority, then by name; group header
            // rows carry no entity and count as non-favorite with priority 0 and an empty name.
            this.storeRepository.SetSortFunc(0, this.sortRepositoryFunc = (model, iter1, iter2) =>
            {
                var entity1 = model.GetValue(iter1, REPO_LIST_MODEL_OBJECT) as FavoriteVaultEntity;
                var entity2 = model.GetValue(iter2, REPO_LIST_MODEL_OBJECT) as FavoriteVaultEntity;

                var isFavorite1 = entity1?.IsFavorite ?? false;
                var isFavorite2 = entity2?.IsFavorite ?? false;

                // false compares below true, so with ascending order a non-favorite sorts before a
                // favorite; a non-ascending first column reverses this.
                if (isFavorite1 != isFavorite2)
                {
                    var cmp1 = isFavorite1.CompareTo(isFavorite2);
                    return tvRepositoryList.Columns[0].SortOrder != SortType.Ascending ? -cmp1 : cmp1;
                }

                var sortPriority1 = entity1?.Repository?.RepositorySettings.SortPriority ?? 0;
                var sortPriority2 = entity2?.Repository?.RepositorySettings.SortPriority ?? 0;

                if (sortPriority1 != sortPriority2)
                {
                    var cmp2 = sortPriority1.CompareTo(sortPriority2);
                    return tvRepositoryList.Columns[0].SortOrder != SortType.Ascending ? -cmp2 : cmp2;
                }


                // The operands are swapped, so names compare in reverse: for "Alpha" and "Beta",
                // "Beta".CompareTo("Alpha") is positive and Alpha is placed after Beta.
                return (entity2?.Name ?? string.Empty).CompareTo(entity1?.Name ?? string.Empty);
            });
            this.storeRepository.SetSortColumnId(0, SortType.Ascending);
            this.tvRepositoryList.RowActivated += OnRepositoryChanged;

            // Every press rebuilds the list from the manager's current entities.
            Pressed += (sender, args) => RefreshRepositories(RepositoryManager.UIEntities, true);
        }

        #region Properties

        public FavoriteVaultEntity? CurrentRepository
        {
            get
            {
                // Yields null when nothing is selected and also when a group header row is
                // selected, because those rows hold no entity.
                if (!this.tvRepositoryList.Selection.GetSelected(out TreeIter iter))
                    return null;

                return this.storeRepository.GetValue(iter, REPO_LIST_MODEL_OBJECT) as FavoriteVaultEntity;
            }

            set
            {
                if (value == null)
                {
                    this.tvRepositoryList.Selection.UnselectAll();
                    return;
                }

                // Selects the first row whose IDString matches and updates the button caption,
                // then stops the walk; if no row matches, the selection is left as it was.
                this.storeRepository.Foreach((model, path, iter) =>
                {
                    var entity = model.GetValue(iter, REPO_LIST_MODEL_OBJECT) as FavoriteVaultEntity;
                    if (entity == null)
                        return false;

                    if (entity.IDString != value.IDString)
                        return false;

                    this.tvRepositoryList.Selection.SelectIter(iter);

                    UpdateButtonInfo(entity);
                    return true;
                });
            }
        }

        #endregion

        #region Public Methods

        public ConnectionEngine Engine { get; private set; }

        /// <summary>
        /// Replaces the engine with ConnectionEngine.Dummy; doOnEngineChanged is not read.
        /// </summary>
        public void ClearEngine(bool doOnEngineChanged = true)
        {
            this.Engine = ConnectionEngine.Dummy;
        }

        public void LoadEngine(ConnectionEngine engine)
        {
            this.Engine = engine;
        }

        /// <summary>
        /// Outside PAM vault mode entities must not be null, since it is enumerated with the
        /// null-forgiving operator.
        /// </summary>
        public void RefreshRepositories(IEnumerable<FavoriteVaultEntity>? entities, bool reload = false)
        {
            if (isPAMVaultMode && entities == null)
                return;

            // The activation handler is detached while the model is replaced and added back once
            // at the end, so it stays subscribed only once across the rebuild.
            this.tvRepositoryList.RowActivated -= OnRepositoryChanged;

            this.currentDataSource ??= ConnectionManager.DataSource;

            var vaultEntities = entities as FavoriteVaultEntity[] ?? entities!.ToArray();

            // One sorted entry per distinct GroupNameSort; each becomes a top-level header row.
            var allGroups = vaultEntities.DistinctBy(entity => entity.GroupNameSort).Select(entity => entity.GroupNameSort).Order();

            // The old store is disposed and a new one built rather than cleared, so the sort
            // function and sort column must be set again on it.
            this.storeRepository.Dispose();
            this.storeRepository = new TreeStore(typeof(Pixbuf), typeof(string), typeof(GLib.Value), typeof(bool), typeof(Pixbuf), typeof(int), typeof(bool)); // Last params are used to make group name text bold
            this.storeRepository.SetSortFunc(0, this.sortRepositoryFunc);
            this.storeRepository.SetSortColumnId(0, SortType.Ascending);

            this.tvRepositoryList.Model = this.storeRepository;

            this.groupNameSortDictionary = new Dictionary<string, TreeIter>();

            if (!this.isPAMVaultMode)
            {
                foreach (var groupNameSort in allGroups)
                {
                    // Each GroupNameSort must contain a dot; the header shows the segment after
                    // the first dot, e.g. "2.Production" displays "Production".
                    var groupName = groupNameSort.Split('.')[1];
                    var repoTreeIter = this.storeRepository.AppendNode();

                    this.groupNameSortDictionary.Add(groupNameSort, repoTreeIter);

                    this.storeRepository.SetValue(repoTreeIter, REPO_LIST_MODEL_NAME, groupName);
                    this.storeRepository.SetValue(repoTreeIter, REPO_LIST_MODEL_WEIGHT, 700); // Bold font
                    this.storeRepository.SetValue(repoTreeIter, REPO_LIST_MODEL_WEIGHT_ISSET, true);
                    // Binds the name cell's weight to the row's weight columns; repeated for each
                    // group, with the same binding each time.
                    this.tvRepositoryList.Columns[0].SetAttributes(this.tvRepositoryList.Columns[0].Cells[1],
                        "weight-set", REPO_LIST_MODEL_WEIGHT_ISSET,
                        "weight", REPO_LIST_MODEL_WEIGHT,
                        "text", REPO_LIST_MODEL_NAME);
                }
            }

            foreach (var repositoryEntry in vaultEntities)
            {
                // Entities whose group has no header row, which covers every entity in PAM mode,
                // are passed TreeIter.Zero as parent.
                var repo = this.AddFavoriteVaultToTreeView(this.groupNameSortDictionary.GetValueOrDefault(repositoryEntry.GroupNameSort, TreeIter.Zero), repositoryEntry);

                // Compares against the entity selected in the tree at this point of the rebuild.
                if (repositoryEntry.ID != CurrentRepository?.ID)
                    continue;

                this.currentRepositoryIter = repo;
                this.previouslySelectedRepositoryIter = repo;
                UpdateButtonInfo(repositoryEntry);

                if (this.storeRepository.IterIsValid(repo))
                    this.tvRepositoryList.Selection.SelectIter(repo);
            }

            this.tvRepositoryList.ExpandAll();

            // This runs after the loop, so the selection and caption end up on the engine's
            // repository or the current team folder, replacing whatever the loop selected.
            if (this.isPAMVaultMode)
                this.CurrentRepository = new FavoriteVaultEntity(PamVaultManager.CurrentTeamFolder);
            else
                this.CurrentRepository = new FavoriteVaultEntity(this.Engine.Repository);

            this.tvRepositoryList.RowActivated += OnRepositoryChanged;
        }

        /// <summary>
        /// Selects the row whose entity has repoID and runs the same handling as a user activation;
        /// with a null repoID the ID of the first top-level row's entity is used, and an empty
        /// store ends the call early.
        /// </summary>
        public void SetRepositoryById(object sender, Guid? repoID)
        {
            this.tvRepositoryList.RowActivated -= OnRepositoryChanged;

            if (repoID == null)
            {
                if (!this.storeRepository.GetIterFirst(out TreeIter repositoryIter))
                {
                    this.tvRepositoryList.RowActivated += OnRepositoryChanged;
                    return;
                }

                repoID = (this.storeRepository.GetValue(repositoryIter, REPO_LIST_MODEL_OBJECT) as FavoriteVaultEntity)?.ID;
            }

            this.storeRepository.Foreach((model, path, iter) =>
            {
                var entity = model.GetValue(iter, REPO_LIST_MODEL_OBJECT) as FavoriteVaultEntity;
                if (entity == null || entity.ID != repoID)
                    return false;

                this.tvRepositoryList.Selection.SelectIter(iter);
                // Passes the first column, not the last, so OnRepositoryChanged treats this as
                // choosing the repository rather than toggling its favorite.
                OnRepositoryChanged(sender, new RowActivatedArgs
                {
                    Args = [this.storeRepository.GetPath(iter), this.tvRepositoryList.Columns[0]],
                });

                return true;
            });

            this.tvRepositoryList.RowActivated += OnRepositoryChanged;
        }

        #endregion

        #region Private Methods

        protected override void Dispose(bool disposing)
        {
            this.storeRepository.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// In PAM mode rows are appended flat and iterParent is ignored; a null store yields
        /// TreeIter.Zero.
        /// </summary>
        private TreeIter AddFavoriteVaultToTreeView(TreeIter iterParent, FavoriteVaultEntity entity)
        {
            if (this.isPAMVaultMode)
                return this.storeRepository?.AppendValues(RepositoryToValues(entity)) ?? TreeIter.Zero;

            return this.storeRepository?.AppendValues(iterParent, RepositoryToValues(entity)) ?? TreeIter.Zero;
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Detaches the selection handler attached by OnToggleRepositoryButton and hides the
        /// popover if it is showing.
        /// </summary>
        private void OnPopClosed(object sender, EventArgs args)
        {
            this.tvRepositoryList.Selection.Changed -= OnRepositorySelectionChanged;

            if (this.popRepositoryMenu.Visible)
                this.popRepositoryMenu.Popdown();
        }

        /// <summary>
        /// Moves the favorite icon with the selection: it is hidden again on the previously
        /// selected row and shown on the new one.
        /// </summary>
        private void OnRepositorySelectionChanged(object sender, EventArgs args)
        {
            if (this.storeRepository.IterNChildren() <= 0)
                return;

            if (this.storeRepository.IterIsValid(this.previouslySelectedRepositoryIter))
                this.SetFavoriteRepositoryStatus(this.previouslySelectedRepositoryIter, false);

            // The out argument writes straight into the field, so the newly selected row becomes
            // the one hidden on the next change.
            if (!this.tvRepositoryList.Selection.GetSelected(out this.previouslySelectedRepositoryIter))
                return;

            this.SetFavoriteRepositoryStatus(this.previouslySelectedRepositoryIter, true);
        }

        /// <summary>
        /// Ignored while the engine is loading. A click in the last column (outside PAM mode) flips
        /// the favorite state, saves it and rebuilds the list without reselecting by activation;
        /// any other column closes the popover and switches repository or team folder.
        /// </summary>
        private void OnRepositoryChanged(object sender, RowActivatedArgs args)
        {
            if (Engine.Loading)
                return;

            if (!this.storeRepository.GetIter(out var iter, args.Path))
                return;

            if (!this.storeRepository.IterIsValid(iter) || iter.Equals(TreeIter.Zero))
                return;

            var selectedRepository = this.storeRepository.GetValue(iter, REPO_LIST_MODEL_OBJECT) as FavoriteVaultEntity;

            if (selectedRepository == null)
                return;

            if (!this.isPAMVaultMode && args.Column == this.tvRepositoryList.Columns[^1])
            {
                if (selectedRepository.IsFavorite)
                    RepositoryManager.RemoveFromFavorites(selectedRepository.IDString, this.currentDataSource);
                else
                    RepositoryManager.AddToFavorites(selectedRepository.IDString, this.currentDataSource);

                RepositoryManager.SaveFavoriteRepositories();
                this.RefreshRepositories(RepositoryManager.UIEntities, false);
            }
            else
            {
                this.OnPopClosed(sender, args);
                this.CurrentRepository = selectedRepository;

                if (this.isPAMVaultMode)
                    PamVaultManager.ChangeTeamFolder(this.CurrentRepository.PamVault);
                else
                    RepositoryManager.ChangeRepository(this.Engine, this.CurrentRepository.ID);
            }
        }

        private void OnToggleRepositoryButton(object sender, EventArgs args)
        {
            // The favorite column is hidden while the engine is offline.
            this.colFavoriteImage.Visible = !this.Engine.IsOffline;

            // Update the current selection
            if (this.storeRepository.IterIsValid(this.currentRepositoryIter))
                this.tvRepositoryList.Selection.SelectIter(this.currentRepositoryIter);

            this.tvRepositoryList.QueueResize();
            // Paired with the removal in OnPopClosed.
            this.tvRepositoryList.Selection.Changed += OnRepositorySelectionChanged;
        }
        #endregion

        /// <summary>
        /// Values for columns 0 to 4; the can-favorite column starts true only for supported
        /// favorites and never in PAM mode.
        /// </summary>
        private object[] RepositoryToValues(FavoriteVaultEntity entity)
        {
            return
            [
                isPAMVaultMode
                    ? ImageResources.GetSvgSmallImage(SvgNames.PAM, ImagePaletteType.TreeView).ToPixbuf()
                    : entity.SmallImage.ToPixbuf(),
                entity.Name,
                entity,
                !this.isPAMVaultMode && entity.IsFavoriteSupported && entity.IsFavorite,
                entity.FavoriteImage.ToPixbuf()
            ];
        }

        /// <summary>
        /// Sets can-favorite to IsFavoriteSupported and (IsFavorite or favoriteStatus): a supported
        /// non-favorite shows the icon only while selected, and a favorite keeps it either way.
        /// </summary>
        private void SetFavoriteRepositoryStatus(TreeIter iter, bool favoriteStatus)
        {
            if (this.isPAMVaultMode || !this.storeRepository.IterIsValid(iter) || this.storeRepository.GetValue(iter, REPO_LIST_MODEL_OBJECT) is not FavoriteVaultEntity entity)
                return;

            this.storeRepository.SetValue(iter, REPO_LIST_MODEL_CAN_FAVORITE, entity.IsFavoriteSupported && (entity.IsFavorite || favoriteStatus));
        }

        private void UpdateButtonInfo(FavoriteVaultEntity entity)
        {
            // Writes the name into the first Label found among the button's children.
            this.GetFirstChildOfType<Label>().Text = entity.DisplayName;

            this.imgSelectedEntity.Pixbuf = this.isPAMVaultMode
                ? ImageResources.GetSvgSmallImage(SvgNames.PAM, ImagePaletteType.TreeView).ToPixbuf()
                : ImageResources.GetSvgSmallImage(SvgNames.Repository, ImagePaletteType.Aqua).ToPixbuf();
        }
    }
}
