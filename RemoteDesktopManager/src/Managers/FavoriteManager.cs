using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Managers;

/// <summary>
/// Favorites connections.
/// </summary>
public static class FavoriteManager
{
    /// <summary>
    /// Stays null until LoadFolders, ImportFolderContainer or SaveFavoriteFolders assigns it.
    /// AddFolder, DeleteFolder and GetFolder(string) dereference it without a check.
    /// </summary>
    private static FavoriteFolderContainer folderContainer;

    /// <summary>
    /// Local favorites are allowed if the current data source settings do not disable them
    /// </summary>
    public static bool AllowLocalFavorites => !ConnectionManager.DataSourceSettings.DisableLocalFavorites;

    /// <summary>
    /// The empty property pattern is only a null check on the data source settings.
    /// </summary>
    public static bool IsCurrent => ConnectionManager.DataSourceSettings is
    {
    } && UIService.ViewMode == ViewMode.Favorites;

    /// <summary>
    /// Returns a new array, so callers can iterate while folders are added or removed. The folder
    /// objects are shared, so renaming one through this array changes the stored folder.
    /// </summary>
    public static ICustomConnectionFolder[] Folders =>
        folderContainer == null ? Array.Empty<ICustomConnectionFolder>() : folderContainer.Folders.ToArray();

    /// <summary>
    /// SaveFavoriteFolders writes this file, so once any save has happened, MigrateFolders no
    /// longer runs.
    /// </summary>
    private static bool HasRoamingFavorites => File.Exists(FileService.GetCurrentFavoriteFolderListFileName());

    public static void AddFolder(string currentGroup, string name)
    {
        folderContainer.Folders.Add(new FavoriteFolder(currentGroup, name));
    }

    /// <summary>
    /// Adds an existing folder to our favorite folders, usually intended to restore an existing folder structure 
    /// </summary>
    /// <param name="favFolder">Folder to be added</param>
    public static void AddFolder(FavoriteFolder favFolder)
    {
        folderContainer.Folders.Add(favFolder);
    }

    /// <summary>
    /// Used to add existing connections (e.g. git connections) to the local favorite connections
    /// </summary>
    /// <param name="connection"></param>
    public static void AddInRoot(Connection connection)
    {
        // The root folder is the one named by the empty string. It is created if missing.
        GetFolder(string.Empty).Add(connection);
    }

    /// <summary>
    /// Used to add any connection to our local favorites array
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="folderName"></param>
    public static void AddToFavorite(Connection connection, string folderName)
    {
        // A connection already in any local folder is left where it is, so this path never puts it
        // in a second folder.
        if (connection == null || IsLocalFavorite(connection))
        {
            return;
        }

        // Clear the favorite status if we're copying into the local only favorites, to ensure we don't
        // end up with sorting issues later on. Also, saving the favorites of the regular engine now cause the connection
        // to save into a bogus data file.
        connection.ClearFavoriteStatus();

        GetFolder(folderName).Add(connection);
        SaveFavoriteFolders();
    }

    /// <summary>
    /// Deletes a custom folder
    /// </summary>
    /// <param name="name"></param>
    /// <param name="subFolders">A list of sub folders to delete. If null, they will be removed from the favorite folder container.</param>
    /// <param name="isMove">True we are just deleting the original folder if it is moved</param>
    /// <returns></returns>
    public static bool DeleteFolder(string name, FavoriteFolder[] subFolders = null, bool isMove = false)
    {
        FavoriteFolder folder = folderContainer.Find(name);

        if (folder == null)
        {
            return false;
        }

        // Sub folders are matched by name prefix: the folder name plus a trailing separator.
        subFolders ??= GetCustomSubFolders(folder);

        if (!isMove)
        {
            // The prompt appears only when the folder or a sub folder holds entries. Cancelling
            // returns before anything is removed.
            if (!folder.IDs.IsNullOrEmpty() || subFolders.Any(x => !x.IDs.IsNullOrEmpty()))
            {
                (DialogResult result, int selectedButton) = UIService.ShowGenericCommandLinkPrompt(
                    ImageResources.GetSvgLargeImage(SvgNames.Warning, ImagePaletteType.Warning),
                    MsgResources.TheFavoriteFolderYouAreAboutToDeleteContainsFavoritedEntries, new[]
                    {
                        UIResources.lblMoveTheEntriesToTheParentFolder,
                        UIResources.lblRemoveTheEntriesFromYourFavorites
                    });

                if (result != DialogResult.OK)
                {
                    return false;
                }

                // Button 0 moves the entries up. Button 1 lets them go with the removed folders.
                if (selectedButton is 0)
                {
                    MoveToParent(folder, subFolders);
                }
            }
        }

        // Nothing is saved here, so the caller has to call SaveFavoriteFolders to persist the
        // removal.
        folderContainer.Folders.Remove(folder);
        subFolders.ForEach(x => folderContainer.Folders.Remove(x));

        return true;
    }

    public static bool FolderExists(string name)
    {
        return GetFolder(name, false) != null;
    }

    public static FavoriteFolder[] GetCustomSubFolders(FavoriteFolder folder)
    {
        if (folder == null)
        {
            return [];
        }

        return folderContainer.Folders.Where(x => x.Name.StartsWith(StringUtils.EnsureTraillingSlash(folder.Name), StringComparison.Ordinal)).ToArray();
    }

    /// <summary>
    /// Get the current local list of favorites
    /// </summary>
    /// <returns></returns>
    public static Connection[] GetFavorites(FavoriteView favoriteUI, ConnectionEngine engine = null)
    {
        engine ??= EngineCurrencyManager.DataSourceEngine;

        if (!ConnectionManager.IsReadyOrOffline(engine))
        {
            return [];
        }

        List<Connection> list = [];

        foreach (var connection in ConnectionManager.Connections)
        {
            if (IsFavorite(connection, favoriteUI))
            {
                // We show shortcuts with a dummy destination since we do not have any other way to link them to that favorite UI
                if (!connection.IsShortcut || !list.Exists(c => c.ID == connection.ID))
                {
                    list.Add(connection);
                }
            }
        }

        foreach (var connection in PrivateConnectionManager.Connections)
        {
            // Before #31565, when saving legacy favorites of the private vault when sharing with a group, we had a bug
            // with shortcut connection slots. This behavior was intended to prevent favorites from changing when 
            // saving other connections for sharing.
            if (connection.IsShortcut && !connection.IsShortcutRoot)
            {
                continue;
            }

            if (IsFavorite(connection, favoriteUI))
            {
                list.Add(connection);
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// The favorites of GetFavorites, each with the engine it comes from: the private vault's with the
    /// private vault's engine, the others with the engine asked for.
    /// </summary>
    public static ConnectionCollection GetFavoritesEx(ConnectionEngine engine = null, FavoriteView favoriteUI = FavoriteView.Default)
    {
        engine ??= EngineCurrencyManager.DataSourceEngine;
        var privateConnections = PrivateConnectionManager.Connections ?? [];
        var collection = new ConnectionCollection();
        foreach (var connection in GetFavorites(favoriteUI, engine))
        {
            collection.Add(Array.IndexOf(privateConnections, connection) >= 0 ? PrivateConnectionManager.Engine : engine, connection);
        }

        return collection;
    }

    public static FavoriteFolderContainer GetFolderContainer()
    {
        return folderContainer;
    }

    public static void ImportFolderContainer(FavoriteFolderContainer container)
    {
        folderContainer = container;
        SaveFavoriteFolders();
    }

    public static bool IsFavorite(Connection connection, FavoriteView favoriteUI, ConnectionEngine engine = null)
    {
        if (connection == null)
        {
            return false;
        }

        engine ??= EngineCurrencyManager.DataSourceEngine;

        // Each view enables one kind of favorite, and a disabled flag in the engine's settings
        // always hides it. All and Favorites both mean the local folder favorites.
        bool showSharedFavorites = !engine.DataSourceSettings.DisableSharedFavorites && favoriteUI == FavoriteView.Shared;
        bool showLocalFavorites = !engine.DataSourceSettings.DisableLocalFavorites && (favoriteUI == FavoriteView.All || favoriteUI == FavoriteView.Favorites);
        bool showLocalLegacyFavorites = !engine.DataSourceSettings.DisableLocalFavorites && favoriteUI == FavoriteView.LocalLegacy;

        if (showSharedFavorites && IsSharedFavorite(connection))
        {
            return true;
        }

        if (showLocalFavorites && IsLocalFavorite(connection))
        {
            return true;
        }

        if (showLocalLegacyFavorites && IsLocalLegacyFavorite(connection))
        {
            return true;
        }

        return false;
    }

    public static bool IsLocalFavorite(Connection connection)
    {
        if (connection == null)
        {
            return false;
        }

        // Folder IDs are compared in lower case, so the connection ID is lowered to match.
        var idString = connection.IDString.ToLowerInvariant();

        foreach (FavoriteFolder folder in Folders.OfType<FavoriteFolder>())
        {
            if (folder.IDs.Contains(idString))
            {
                return true;
            }
        }

        return false;
    }

    public static bool IsLocalLegacyFavorite(Connection connection)
    {
        if (connection == null)
        {
            return false;
        }

        return OptionManager.OptionExtension.UserFavorites.Contains(connection.ID);
    }

    public static bool IsSharedFavorite(Connection connection)
    {
        if (connection == null)
        {
            return false;
        }

        return connection.IncludeInFavorite;
    }

    public static void LoadFolders(ConnectionEngine engine)
    {
        if (engine == null)
        {
            return;
        }

        // This runs only for the current vault, so the container is never replaced with another
        // vault's folders.
        if (!engine.IsCurrentSharedVault(null))
        {
            // Only load folders from data source with the same uuid
            return;
        }

        // The container is reset before the readiness check. A source that isn't ready leaves an
        // empty container rather than the previous one.
        folderContainer = new FavoriteFolderContainer();

        var dataSource = engine.DataSource;

        if (!dataSource.IsReadyOrOffline)
        {
            return;
        }

        using (DebugStopwatchManager.Create("FavoriteManager.LoadFolders", true, writeStartMessage: false))
        {
            var cacheFilename = FileService.GetCurrentFavoriteFolderListFileName(dataSource);
            var usingLocalCache = false;

            if (File.Exists(cacheFilename))
            {
                folderContainer = SerializationManager.LoadObjectFromFile<FavoriteFolderContainer>(FileService.GetCurrentFavoriteFolderListFileName(dataSource), false);
                usingLocalCache = true;
            }

            //Ignore cache if user has changed datasource without unlocking
            if (engine.DataSource.SupportRoamingFolderFavorites && (ConnectionManager.IsReady && !RepositoryManager.IsLocked))
            {
                // The locally cached CacheID is sent along. A null or failed server result keeps
                // the local cache.
                var folderContainerFromServer = GetFolderContainerFromServer(engine.DataSource, folderContainer);
                if (folderContainerFromServer != null)
                {
                    folderContainer = folderContainerFromServer;
                }
            }

            // Legacy favorites are migrated only when no local cache file existed for this data
            // source.
            if (!usingLocalCache)
            {
                MigrateFolders();
            }

            // Order is important, always update local cache before updating payloads
            UpdatePayloads();
        }
    }

    public static void MigrateFolders()
    {
        if (!ConnectionManager.IsReady || RepositoryManager.IsLocked || OfflineManager.IsOffline)
        {
            return;
        }

        // After a first save the favorites file exists, so the legacy list is copied into the root
        // folder only once. The legacy list itself is never cleared.
        if (HasRoamingFavorites)
        {
            return;
        }

        // Migrate them to custom folder
        var connections = GetFavorites(FavoriteView.LocalLegacy);
        var favoriteFolder = GetFolder(string.Empty);
        foreach (var connection in connections)
        {
            favoriteFolder.Add(connection);
        }

        SaveFavoriteFolders();
    }

    /// <summary>
    /// Updates the IDs in FavoriteFolder after the private connections have been saved to the DB
    /// </summary>
    /// <param name="mappings"></param>
    public static void RemapFavorites(PrivateConnectionManager.MappingList mappings)
    {
        if (folderContainer is null)
        {
            return;
        }

        var modified = false;

        foreach (FavoriteFolder folder in folderContainer.Folders)
        {
            if (folder is null)
            {
                continue;
            }

            var ids = folder.IDs;

            for (int i = 0; i < ids.Length; i++)
            {
                // Only IDs that parse as GUIDs and have a mapping are replaced. Guid.ToString()
                // gives lower-case text, which matches the lower-case lookups.
                if (Guid.TryParse(ids[i], out var oldGuid) && mappings.TryGetNewID(oldGuid, out var newID))
                {
                    ids[i] = newID.ToString();
                    modified = true;
                }
            }

            folder.IDs = ids;
        }

        // The file is saved only when at least one ID changed.
        if (modified)
        {
            SaveFavoriteFolders();
        }
    }

    /// <summary>
    /// Remove the connection from the favorite.
    /// </summary>
    /// <param name="connection"></param>
    public static void RemoveFromFavorite(Connection connection)
    {
        if (connection == null)
        {
            return;
        }

        // The connection is removed from the first folder that holds it.
        var folder = GetFolder(connection);

        if (folder == null)
        {
            return;
        }

        // Clear the favorite status when we move out the local only favorites, to ensure we don't end up
        // with sorting issues later on. Also, the saving of favorites currently cause the entry to be dirty
        // (due to clearing the favorite), leading to saving it twice - including to its original vault, which
        // conflicts with sync.
        connection.ClearFavoriteStatus();

        folder.Remove(connection);

        SaveFavoriteFolders();
    }

    public static void Rename(FavoriteFolder folder, string name)
    {
        if (folder == null)
        {
            return;
        }

        // Sub folders have to be renamed before folder.Name changes, because the prefix check uses
        // the old name.
        foreach (var subFolder in Folders)
        {
            if (subFolder.Name != folder.Name && subFolder.Name.StartsWith(StringUtils.EnsureTraillingSlash(folder.Name), StringComparison.Ordinal))
            {
                // The old name is escaped so that regex characters in folder names match
                // literally. Only its first occurrence is replaced, e.g. "A\B" renamed to "C"
                // turns "A\B\D" into "C\B\D".
                Regex pattern = new Regex(Regex.Escape(folder.Name));
                subFolder.Name = pattern.Replace(subFolder.Name, _ => name, 1);
            }
        }

        folder.Name = name;
        SaveFavoriteFolders();
    }

    public static void SaveFavoriteFolders()
    {
        // Saving before any load starts from an empty container.
        folderContainer ??= new FavoriteFolderContainer();

        // CacheID is use to check if the current local cache need to be updated
        folderContainer.CacheID = Guid.NewGuid().ToString();

        // The local file is always written first. The server copy follows only when roaming is
        // supported.
        SerializationManager.SaveObjectToFile(FileService.GetCurrentFavoriteFolderListFileName(), folderContainer);

        //Save to server only if supported
        if (!ConnectionManager.DataSource.SupportRoamingFolderFavorites)
        {
            return;
        }

        var folderContainerAsString = SerializationManager.SaveObjectToString(folderContainer);

        ConnectionManager.DataSource.SaveUserRoamingSettings(UserRoamingSettingType.Favorites, folderContainer.CacheID, folderContainerAsString);
    }

    /// <summary>
    /// Local only favorites are supported if they are allowed, the connection's vault supports them and no PAM vault is current
    /// </summary>
    /// <param name="connection"></param>
    /// <returns></returns>
    public static bool SupportLocalFavorite(Connection connection)
    {
        return
            // Local favorites are only supported in the Private vault.
            (!EngineCurrencyManager.EngineOrDefault(connection).IsPrivate || ConnectionManager.DataSource.IsPrivateVaultFavoritesSupported)
            // Special case for PAM vaults being allowed to be current
            && !PamVaultManager.IsCurrent
            && AllowLocalFavorites
            // Special case, non support for Secret
            && connection is not null && connection.ConnectionType != ConnectionType.CredentialRSASecure;
    }

    #region Private Methods

    internal static void UpdatePayloads()
    {
        if (!ConnectionManager.IsReady || RepositoryManager.IsLocked || OfflineManager.IsOffline)
        {
            return;
        }

        if (folderContainer?.Folders is null)
        {
            return;
        }

        // Payloads are not refreshed during the main form's first load.
        if (UIService.FrmMain.ExecutingFirstLoad)
        {
            return;
        }

        var update = false;
        foreach (var favFolder in folderContainer.Folders)
        {
            if (favFolder?.IDs is null)
            {
                continue;
            }

            foreach (var id in favFolder.IDs)
            {
                var con = EngineCurrencyManager.DataSourceEngine?.FindConnection(id);
                if (con is not null)
                {
                    // The call comes before "|| update", so short-circuiting never skips
                    // UpdatePayload for later connections.
                    update = favFolder.UpdatePayload(con) || update;
                }
            }
        }

        if (update)
        {
            // Saved once, after every folder has been checked.
            SaveFavoriteFolders();
        }
    }

    private static FavoriteFolder GetFolder(string folderName, bool create = true)
    {
        // A null name means the root folder. Names are matched exactly and case-sensitively.
        folderName ??= string.Empty;

        foreach (var folder in folderContainer.Folders)
        {
            if (folder.Name == folderName)
            {
                return folder;
            }
        }

        if (!create)
        {
            return null;
        }

        // With create left true, an unknown name adds a new empty folder to the container.
        var newFolder = new FavoriteFolder(folderName);
        folderContainer.Folders.Add(newFolder);
        return newFolder;
    }

    private static FavoriteFolder GetFolder(Connection connection)
    {
        if (connection == null || folderContainer == null)
        {
            return null;
        }

        var idString = connection.IDString.ToLowerInvariant();

        foreach (var folder in folderContainer.Folders)
        {
            if (folder?.IDs is not null)
            {
                if (folder.IDs.Contains(idString))
                {
                    return folder;
                }
            }
        }

        return null;
    }

    private static FavoriteFolder GetParentFolder(FavoriteFolder folder)
    {
        if (folder == null)
        {
            return null;
        }

        // Example: "A\B\" becomes "A\B", whose parent is "A". A name without a separator has the
        // root "" as parent. Only the root parent is created here when missing.
        var folderContainerName = folder.Name.TrimEnd('\\');

        if (!folderContainerName.Contains('\\'))
        {
            return GetFolder(string.Empty);
        }

        return GetFolder(folderContainerName.Remove(folderContainerName.LastIndexOf('\\')), false);
    }

    /// <summary>
    /// Move connections from sub folder into the parent folder.
    /// </summary>
    private static void MoveToParent(FavoriteFolder folder, FavoriteFolder[] subFolders)
    {
        if (folder == null)
        {
            return;
        }

        var parentFolder = GetParentFolder(folder);

        if (parentFolder == null)
        {
            return;
        }

        // Entries are only copied up. They leave the old folders when DeleteFolder removes those
        // folders. IDs with no resolvable connection are skipped.
        foreach (var cid in folder.IDs)
        {
            var connection = folder.CreateFromPayload(cid);
            if (connection != null)
            {
                parentFolder.Add(connection);
            }
        }

        foreach (var subFolder in subFolders)
        {
            foreach (var cid in subFolder.IDs)
            {
                var connection = subFolder.CreateFromPayload(cid);
                if (connection != null)
                {
                    parentFolder.Add(connection);
                }
            }
        }
    }

    private static FavoriteFolderContainer GetFolderContainerFromServer(BaseConnectionDataSource dataSource, FavoriteFolderContainer current)
    {
        try
        {
            // With no current container, a fresh GUID is sent as the cache ID.
            var settings = dataSource.GetUserRoamingSettings(UserRoamingSettingType.Favorites, current?.CacheID ?? Guid.NewGuid().ToString());

            if (!string.IsNullOrEmpty(settings))
            {
                return SerializationManager.LoadObjectFromString<FavoriteFolderContainer>(settings, false);
            }
        }
        catch (Exception ex)
        {
            LogManager.LogDebug(ex, false, true);
        }

        return null;
    }

    #endregion
}
