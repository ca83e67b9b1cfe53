/*
 * A modal dialog that lets the user pick a repository (vault) from a grouped, searchable and
 * sortable tree, mark vaults as favorites, and, when asked to, request access to repositories they
 * are not assigned to. The vault tree is a chain of store, filter and sort models that LoadVaults
 * rebuilds from scratch at construction and after each favorite toggle, so iterators must be
 * converted along the chain and any stored store iterator reset. The access-request page has its
 * own list store, filter and sort, with pending requests sorted first. Page changes, selection
 * changes and row activation end in SetControlStates, which syncs button states and the favorite
 * cell of the selected row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using GLib;
using Gtk;
using Client.Helpers;
using Client.Utils;
using Signal = GLib.Signal;

namespace Client.Windows.Select
{
    public class SelectRepositoryWindow : BaseModalDialog
    {
        /// <summary>
        /// Column indices into storeVault: 0 small image, 1 name or group label, 2 description, 3
        /// the FavoriteVaultEntity. Columns 4 (favorite image), 6 (weight) and 7 (weight-set) are
        /// used by bare index.
        /// </summary>
        private const int VAULT_MODEL_IMAGE = 0;
        private const int VAULT_MODEL_NAME = 1;
        private const int VAULT_MODEL_DESCRIPTION = 2;
        private const int REPOSITORY_MODEL_VALUE = 3;
        private const int REPOSITORY_MODEL_CAN_FAVORITE = 5;
        /// <summary>
        /// Column indices of the access-request list store: 3 holds the pending icon and also
        /// serves as the pending sort column id, and 4 holds the RepositoryEntity.
        /// </summary>
        private const int VAULT_REQUEST_MODEL_PENDING = 3;
        private const int VAULT_REQUEST_MODEL_VALUE = 4;

        /// <summary>
        /// A second activation of the same row within this 125 ms window counts as a double click
        /// and confirms the dialog. The Elapsed handler stops the timer, so each start fires only
        /// once.
        /// </summary>
        readonly System.Timers.Timer timDoubleClick = new System.Timers.Timer(125);
        /// <summary>
        /// Store-level iterator, not a filter or sort iterator, of the selected vault row, so its
        /// favorite cell can be reset when the selection moves. It is set back to Zero whenever the
        /// store is rebuilt, because the old iterators no longer belong to the new store.
        /// </summary>
        private TreeIter previouslySelectedRepositoryIter = TreeIter.Zero;
        /// <summary>
        /// Maps each GroupNameSort key to its top-level group row in storeVault; the filter treats
        /// any iterator found among the values as a group row. It is static and replaced by each
        /// LoadVaults call.
        /// </summary>
        private static Dictionary<string, TreeIter> groupNameSortDictionary;

        [UI] private readonly Notebook notebook = null;
        [UI] private readonly Box boxVault = null;
        [UI] private readonly SearchEntry txtSearch = null;
        [UI] private readonly TreeView tvVault = null;
        [UI] private readonly Box boxVaultForAccessRequest = null;
        [UI] private readonly SearchEntry txtSearchVaultForAccessRequest = null;
        [UI] private readonly TreeView tvVaultsForAccessRequests = null;
        [UI] private readonly TreeViewColumn colFavoriteImage = null;
        [UI] private readonly TreeModelSort sortVaultsForAccessRequests = null;
        [UI] private readonly TreeModelFilter filterVaultsForAccessRequests = null;
        [UI] private readonly ListStore storeVaultsForAccessRequests = null;
        [UI] private readonly Button butSendAccessRequest = null;
        [UI] private readonly Button butOk = null;

        /// <summary>
        /// Not readonly because LoadVaults swaps these for new instances.
        /// </summary>
        [UI] private TreeModelSort sortVault = null;
        [UI] private TreeModelFilter filterVault = null;
        [UI] private TreeStore storeVault = null;

        private readonly bool showAccessRequests;
        private readonly bool isFavoriteSupported;
        private readonly ConnectionEngine engine;

        private BaseConnectionDataSource currentDataSource;
        private RepositoryEntity[] repositoryEntities;
        

        public SelectRepositoryWindow(ConnectionEngine engine, RepositoryEntity[] repositories, RepositoryEntity initialSelection, bool showAccessRequests = false, bool showFavorite = false) : this(engine, repositories, initialSelection, showAccessRequests, showFavorite, BuilderHelper.CreateBuilder())
        {
        }

        private SelectRepositoryWindow(ConnectionEngine engine, RepositoryEntity[] repositories, RepositoryEntity initialSelection, bool showAccessRequests, bool showFavorite, Builder builder) : base(builder.GetRawOwnedObject("SelectRepositoryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.engine = engine;
            repositoryEntities = repositories;
            this.showAccessRequests = showAccessRequests;
            // Favorites are offered only when the caller asks for them and RepositoryManager
            // reports more than the none repository.
            this.isFavoriteSupported = !RepositoryManager.HasOnlyNoneRepository() & showFavorite;

            // These functions go onto the builder's models; LoadVaults disposes those models and
            // installs the same functions on the new ones.
            filterVault.VisibleFunc = (model, iter) => VisibleFunctionFavoriteVaultEntity(model, iter, REPOSITORY_MODEL_VALUE, txtSearch);
            filterVaultsForAccessRequests.VisibleFunc = (model, iter) => VisibleFunctionRepositoryEntity(model, iter, VAULT_REQUEST_MODEL_VALUE, txtSearchVaultForAccessRequest);
            // false sorts before true here, so with the descending order set below, pending
            // requests come first.
            sortVaultsForAccessRequests.SetSortFunc(VAULT_REQUEST_MODEL_PENDING, (model, iter1, iter2) =>
            {
                var isPending1 = false;
                var isPending2 = false;

                if (model.GetValue(iter1, VAULT_REQUEST_MODEL_VALUE) is RepositoryEntity vaultAccessRequest1)
                {
                    isPending1 = vaultAccessRequest1.IsPending;
                }

                if (model.GetValue(iter2, VAULT_REQUEST_MODEL_VALUE) is RepositoryEntity vaultAccessRequest2)
                {
                    isPending2 = vaultAccessRequest2.IsPending;
                }

                return isPending1.CompareTo(isPending2);
            });

            sortVault.SetSortFunc(VAULT_MODEL_NAME, GetSortFunc(tvVault, VAULT_MODEL_NAME));
            sortVault.SetSortFunc(VAULT_MODEL_DESCRIPTION, GetSortFunc(tvVault, VAULT_MODEL_DESCRIPTION));
            
            // Besides filling the tree, LoadVaults sets currentDataSource, which the next
            // condition reads.
            LoadVaults(repositories, initialSelection);

            if (this.showAccessRequests && currentDataSource.IsVaultAccessRequestSupported)
            {
                // Repositories that already have a pending request from this user are flagged by
                // matching IDs, so they show the success icon and cannot be requested again.
                // Requests with no matching repository are ignored.
                RepositoryEntity[] availableForAccessRequestRepositores = ConnectionManager.DataSource.GetUnassignedAvailableRepositories();
                RepositoryAccessRequestEntity[] usersPendingAccessRequest = RepositoryAccessRequestManager.GetUsersPendingAccessRequests(this.engine.DataSource);

                for (int i = 0; i < usersPendingAccessRequest.Length; i++)
                {
                    RepositoryAccessRequestEntity vaultAccessRequest = usersPendingAccessRequest[i];

                    RepositoryEntity repositoryEntity = availableForAccessRequestRepositores.FirstOrDefault(v => v.ID == vaultAccessRequest.RepositoryID.ToGuid());
                    if (repositoryEntity is not null)
                    {
                        repositoryEntity.IsPending = true;
                    }
                }

                foreach (var repositoryEntity in availableForAccessRequestRepositores)
                {
                    // While offline, repositories not allowed offline are left out of the list.
                    if (repositoryEntity is null || (OfflineManager.IsOffline && !repositoryEntity.IsAllowedOffline))
                    {
                        continue;
                    }

                    // Values in store column order: image, name, description, pending icon (null
                    // when not pending), entity.
                    storeVaultsForAccessRequests.AppendValues(
                        repositoryEntity.SmallImage.ToPixbuf(),
                        repositoryEntity.Name,
                        repositoryEntity.Description,
                        repositoryEntity.IsPending ? ImageResources.GetSvgSmallImage(SvgNames.Success).ToPixbuf() : null,
                        repositoryEntity
                    );
                }
            }

            // Descending on the pending column puts pending rows (true) on top.
            sortVaultsForAccessRequests.SetSortColumnId(VAULT_REQUEST_MODEL_PENDING, SortType.Descending);

            // reset double click
            timDoubleClick.Elapsed += (sender, args) =>
            {
                // No SynchronizingObject is set, so this handler runs on a thread-pool thread; it
                // only touches the timer.
                timDoubleClick.Stop();
                timDoubleClick.Enabled = false;
            };

            
            // Sets the initial button states and highlights the favorite cell of the initial
            // selection.
            SetControlStates();
        }

        /// <summary>
        /// Null when nothing is selected or when a group row is selected.
        /// </summary>
        public RepositoryEntity Repository => FavoriteVaultEntity?.Repository;

        /// <summary>The selected row's vault; the rows hold FavoriteVaultEntity values (group rows hold none).</summary>
        public FavoriteVaultEntity FavoriteVaultEntity
        {
            get
            {
                // The iterator belongs to the sort model, and GetValue reads the entity through
                // it.
                if (!tvVault.Selection.GetSelected(out var model, out var iter))
                {
                    return null;
                }

                return model.GetValue(iter, REPOSITORY_MODEL_VALUE) as FavoriteVaultEntity;
            }
        }

        /// <summary>
        /// The selected repository on the access-request page, or null when none is selected.
        /// </summary>
        private RepositoryEntity SelectedVaultForAccessRequest
        {
            get
            {
                if (!tvVaultsForAccessRequests.Selection.GetSelected(out var model, out var iter))
                {
                    return null;
                }

                return model.GetValue(iter, VAULT_REQUEST_MODEL_VALUE) as RepositoryEntity;
            }
        }

        /// <summary>
        /// The lambda takes the column and search entry as extra arguments, and closures adapt it
        /// to VisibleFunc. A vault is shown when its name or description contains the search text,
        /// ignoring case in the current culture. Empty search text matches every vault, since
        /// Contains with an empty string is true.
        /// </summary>
        private Func<ITreeModel, TreeIter, int, Entry, bool> VisibleFunctionFavoriteVaultEntity
        {
            get
            {
                return (model, iter, columnIndex, searchTextBox) =>
                {
                    //Check if it's a group name
                    if (groupNameSortDictionary.ContainsValue(iter))
                    {
                        return true;
                    }

                    // Any other row without a FavoriteVaultEntity is hidden.
                    if (model.GetValue(iter, columnIndex) is not FavoriteVaultEntity vault)
                    {
                        return false;
                    }

                    return (vault.Name.Contains(searchTextBox.Text, StringComparison.CurrentCultureIgnoreCase) || vault.Description.Contains(searchTextBox.Text, StringComparison.CurrentCultureIgnoreCase));
                };
            }
        }

        /// <summary>
        /// Same matching rule for the flat access-request list, whose rows hold plain
        /// RepositoryEntity values.
        /// </summary>
        private Func<ITreeModel, TreeIter, int, Entry, bool> VisibleFunctionRepositoryEntity
        {
            get
            {
                return (model, iter, columnIndex, searchTextBox) =>
                {
                    if (model.GetValue(iter, columnIndex) is not RepositoryEntity vault)
                    {
                        return false;
                    }

                    return (vault.Name.Contains(searchTextBox.Text, StringComparison.CurrentCultureIgnoreCase) || vault.Description.Contains(searchTextBox.Text, StringComparison.CurrentCultureIgnoreCase));
                };
            }
        }

        /// <summary>
        /// Disposes the current model chain and the timer before the base dialog.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            sortVault.Dispose();
            filterVault.Dispose();
            storeVault.Dispose();

            timDoubleClick.Stop();
            timDoubleClick.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Orders sibling rows by favorite status first, then by higher SortPriority, then by the
        /// clicked column's text. Group rows have no entity and compare as non-favorite, priority 0
        /// and empty text.
        /// </summary>
        private static TreeIterCompareFunc GetSortFunc(TreeView tree, int column)
        {
            return (model, iter1, iter2) =>
            {
                var entity1 = model.GetValue(iter1, REPOSITORY_MODEL_VALUE) as FavoriteVaultEntity;
                var entity2 = model.GetValue(iter2, REPOSITORY_MODEL_VALUE) as FavoriteVaultEntity;

                var isFavorite1 = entity1?.IsFavorite ?? false;
                var isFavorite2 = entity2?.IsFavorite ?? false;

                if (isFavorite1 != isFavorite2)
                {
                    var result = isFavorite2.CompareTo(isFavorite1);

                    // Example: favorite A against non-favorite B gives -1 when ascending. When
                    // descending it becomes +1 and the sort model reverses it again, so favorites
                    // stay on top in both directions.
                    return tree.Columns[column].SortOrder != SortType.Ascending ? -result : result;
                }

                var sortPriority1 = entity1?.Repository?.RepositorySettings.SortPriority ?? 0;
                var sortPriority2 = entity2?.Repository?.RepositorySettings.SortPriority ?? 0;

                if (sortPriority1 != sortPriority2)
                {
                    // Higher SortPriority first, kept independent of the sort direction in the
                    // same way.
                    var result = sortPriority2.CompareTo(sortPriority1);

                    return tree.Columns[column].SortOrder != SortType.Ascending ? -result : result;
                }

                // Only this last tie-break follows the clicked direction.
                var f1 = GetVaultValue(entity1, column);
                var f2 = GetVaultValue(entity2, column);

                return f1.CompareTo(f2);
            };

            // Columns other than name and description yield an empty string, so those rows compare
            // equal.
            static IComparable GetVaultValue(FavoriteVaultEntity entity, int column)
            {
                if (entity == null)
                {
                    return string.Empty;
                }

                return column switch
                {
                    VAULT_MODEL_NAME => entity.Name,
                    VAULT_MODEL_DESCRIPTION => entity.Description,
                    _ => string.Empty
                };
            }
        }

        private void LoadVaults(RepositoryEntity[] repositories, RepositoryEntity initialSelection)
        {
            // A null list leaves the current tree and currentDataSource untouched.
            if (repositories is null)
            {
                return;
            }

            currentDataSource ??= ConnectionManager.DataSource;

            // The old models are discarded, and the stored iterator is reset because it pointed
            // into the old store.
            sortVault.Dispose();
            filterVault.Dispose();
            storeVault.Dispose();
            previouslySelectedRepositoryIter = TreeIter.Zero;

            // Fills RepositoryManager.UIEntities, which the code below reads.
            RepositoryManager.LoadVaults(DataSourceManager.CurrentUIDataSource, repositories, true, null, isFavoriteSupported);

            // Eight columns: image, name, description, entity (boxed as GLib.Value), favorite
            // image, can-favorite flag, font weight, weight-set flag.
            storeVault = new TreeStore(typeof(Gdk.Pixbuf), typeof(string), typeof(string), typeof(GLib.Value), typeof(Gdk.Pixbuf), typeof(bool), typeof(int), typeof(bool));

            // One top-level row per distinct group key, added in sorted key order.
            var groupNameList = RepositoryManager.UIEntities.DistinctBy(entity => entity.GroupNameSort).Select(entity => entity.GroupNameSort).Order();

            groupNameSortDictionary = new Dictionary<string, TreeIter>();

            foreach (var groupName in groupNameList)
            {
                // Each key must contain a dot, and the second dot-separated segment is shown, e.g.
                // "2.Production" gives "Production". A key without a dot throws
                // IndexOutOfRangeException.
                var groupNameToDisplay = groupName.Split('.')[1];

                var parent = storeVault.AppendNode();
                groupNameSortDictionary.Add(groupName, parent);
                storeVault.SetValue(parent, VAULT_MODEL_NAME, groupNameToDisplay);
                // Group rows get bold text through columns 6 and 7, which the binding below wires
                // to the name cell. Vault rows leave column 7 false and keep the default weight.
                storeVault.SetValue(parent, 6, (int)Pango.Weight.Bold);
                storeVault.SetValue(parent, 7, true);
                // Binds the name renderer's weight-set, weight and text to columns 7, 6 and 1; the
                // binding is the same on every pass.
                tvVault.Columns[VAULT_MODEL_NAME].SetAttributes(tvVault.Columns[VAULT_MODEL_NAME].Cells[0], "weight-set", 7, "weight", 6, "text", VAULT_MODEL_NAME);
            }

            var selectedEntityIter = TreeIter.Zero;

            foreach (var entity in RepositoryManager.UIEntities)
            {
                // Each vault becomes a child of its group row and fills columns 0 to 5. Column 5
                // starts true only for supported favorites.
                var iter = storeVault.AppendValues(groupNameSortDictionary.GetValueOrDefault(entity.GroupNameSort, TreeIter.Zero), entity.SmallImage.ToPixbuf(), entity.Name, entity.Description, entity, entity.FavoriteImage.ToPixbuf(), entity.IsFavoriteSupported && entity.IsFavorite);

                // Remembers the store iterator of the repository whose ID matches the initial
                // selection.
                if (entity.ID == initialSelection?.ID)
                {
                    selectedEntityIter = iter;
                }
            }

            // A null root makes the filter cover the whole store.
            filterVault = new TreeModelFilter(storeVault, null);

            sortVault = new TreeModelSort(filterVault);
            filterVault.VisibleFunc = (model, iter) => VisibleFunctionFavoriteVaultEntity(model, iter, REPOSITORY_MODEL_VALUE, txtSearch);
            sortVault.SetSortFunc(VAULT_MODEL_NAME, GetSortFunc(tvVault, VAULT_MODEL_NAME));
            sortVault.SetSortFunc(VAULT_MODEL_DESCRIPTION, GetSortFunc(tvVault, VAULT_MODEL_DESCRIPTION));

            // After the model swap, all groups are expanded so their vaults are visible.
            tvVault.Model = sortVault;
            tvVault.ExpandAll();

            // Without a match, nothing is selected.
            if (selectedEntityIter.Equals(TreeIter.Zero))
            {
                return;
            }

            //Iter is from the store, convert it to the filter model then to the sort model
            TreeIter outFilteredIter = filterVault.ConvertChildIterToIter(selectedEntityIter);
            TreeIter outSortIter = sortVault.ConvertChildIterToIter(outFilteredIter);
            tvVault.Selection.SelectIter(outSortIter);
        }

        private void SetControlStates()
        {
            // The favorite column is hidden while the data source is offline.
            colFavoriteImage.Visible = isFavoriteSupported && !currentDataSource.IsOffline;

            // OK appears only on the vault page and is enabled only when a vault row, not a group
            // row, is selected.
            butOk.Visible = notebook.CurrentPageWidget == boxVault;
            butOk.Sensitive = Repository != null;

            // The access-request box needs the flag, a non-administrator user and at least one
            // listed repository.
            boxVaultForAccessRequest.Visible = showAccessRequests && !Engine.Context.IsAdministrator && storeVaultsForAccessRequests.IterNChildren() > 0;
            // Send is enabled only for a selected repository that is not already pending.
            butSendAccessRequest.Sensitive = SelectedVaultForAccessRequest is { IsPending: false };

            // An empty tree needs no highlight bookkeeping.
            if (storeVault.IterNChildren() <= 0)
            {
                return;
            }

            // Clears the selection highlight from the previously selected row.
            if (!previouslySelectedRepositoryIter.Equals(TreeIter.Zero))
            {
                SetFavoriteRepositoryStatus(previouslySelectedRepositoryIter, false);
            }

            if (!tvVault.Selection.GetSelected(out var iter))
            {
                previouslySelectedRepositoryIter = iter;
                return;
            }

            // Converts sort to filter to store iterator, because SetFavoriteRepositoryStatus reads
            // storeVault directly.
            previouslySelectedRepositoryIter = filterVault.ConvertIterToChildIter(sortVault.ConvertIterToChildIter(iter));
            SetFavoriteRepositoryStatus(previouslySelectedRepositoryIter, true);
        }

        private void SetFavoriteRepositoryStatus(TreeIter iter, bool favoriteStatus)
        {
            if (storeVault.GetValue(iter, REPOSITORY_MODEL_VALUE) is not FavoriteVaultEntity entity)
            {
                return;
            }

            // Column 5 shows the favorite image for favorites and for the selected row. For
            // example, a non-favorite gets true when selected and false again when the selection
            // leaves it; unsupported entities always get false.
            storeVault.SetValue(iter, REPOSITORY_MODEL_CAN_FAVORITE, entity.IsFavoriteSupported && (entity.IsFavorite || favoriteStatus));
        }

        private void OnNotebookPageChange(object sender, SwitchPageArgs args)
        {
            SetControlStates();
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // args.Path is a sort-model path and is converted down to a store path.
            TreePath childPath = filterVault.ConvertPathToChildPath(sortVault.ConvertPathToChildPath(args.Path));

            if (!storeVault.GetIter(out var iter, childPath))
            {
                return;
            }

            if (iter.Equals(TreeIter.Zero))
            {
                return;
            }

            // Activating the favorite cell toggles the favorite, saves it, and rebuilds the tree
            // because favorites change order and images; the same repository is reselected.
            if (args.Column == colFavoriteImage)
            {
                if (storeVault.GetValue(iter, REPOSITORY_MODEL_VALUE) is not FavoriteVaultEntity entity)
                {
                    return;
                }

                if (entity.IsFavorite)
                {
                    RepositoryManager.RemoveFromFavorites(entity.IDString, currentDataSource);
                }
                else
                {
                    RepositoryManager.AddToFavorites(entity.IDString, currentDataSource);
                }
                
                RepositoryManager.SaveFavoriteRepositories();
                LoadVaults(repositoryEntities, entity.Repository);
            }
            else
            {
                // The same row activated again while the timer runs confirms the dialog.
                if (timDoubleClick.Enabled && previouslySelectedRepositoryIter.Equals(iter))
                {
                    OnOk(this, args);
                }
                else
                {
                    // Start and Enabled = true both start the timer, opening the double-click
                    // window.
                    timDoubleClick.Start();
                    timDoubleClick.Enabled = true;
                }
            }

            SetControlStates();
        }

        private void OnOk(object sender, EventArgs args)
        {
            // With no selection or a group row selected, the dialog does not respond.
            if (Repository == null)
            {
                return;
            }

            // The window is only hidden, not destroyed, so its selection can still be read.
            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnVaultSearchChanged(object sender, EventArgs args)
        {
            // Runs VisibleFunc again for every row after the search text changes.
            filterVault.Refilter();
        }

        private void OnVaultSelectionChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnSendAccessRequest(object sender, EventArgs args)
        {
            //Get the selected vault
            if (tvVaultsForAccessRequests.Selection.GetSelected(out var model, out var iter))
            {
                // Group-free flat list, but still guarded: a missing entity or an already pending
                // repository sends nothing.
                if (model.GetValue(iter, VAULT_REQUEST_MODEL_VALUE) is not RepositoryEntity vault || vault.IsPending)
                {
                    return;
                }

                //Send request for the vault
                try
                {
                    // A false result or a user cancel leaves the list unchanged.
                    if (!RepositoryAccessRequestManager.CreateRequest(vault, RepositoryAccessRequestType.AccessRequestVault, engine))
                    {
                        return;
                    }
                }
                catch (UserCancelConnectionException)
                {
                    return;
                }

                //Verify if the request has been sent
                var repositoryAccessRequestEntity = RepositoryAccessRequestManager.GetUsersPendingAccessRequests(engine.DataSource).FirstOrDefault(v => v.RepositoryID.ToGuid() == vault.ID);

                if (repositoryAccessRequestEntity is null)
                {
                    return;
                }

                vault.IsPending = true;

                //Mark the vault as pending
                storeVaultsForAccessRequests.SetValue(filterVaultsForAccessRequests.ConvertIterToChildIter(sortVaultsForAccessRequests.ConvertIterToChildIter(iter)), VAULT_REQUEST_MODEL_PENDING, ImageResources.GetSvgSmallImage(SvgNames.Success).ToPixbuf());

                // With no row selected, SelectedVaultForAccessRequest returns null, which
                // SetControlStates turns into a disabled send button.
                tvVaultsForAccessRequests.Selection.UnselectAll();
            }
        }

        private void OnVaultForAccessRequestSearchChanged(object sender, EventArgs args)
        {
            // Runs the access-request filter again for the new search text.
            filterVaultsForAccessRequests.Refilter();
        }

        private void OnVaultForAccessRequestSelectionChanged(object sender, EventArgs args)
        {
            // Updates the send button for the new selection.
            SetControlStates();
        }
    }
}
