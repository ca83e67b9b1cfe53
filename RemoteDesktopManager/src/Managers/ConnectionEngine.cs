/*
 * Works out which offline capabilities the current data source and vault allow, restores or
 * captures the security state used while offline, and returns filtered views of the loaded
 * connection list such as contacts, credentials, certificates and computers. Offline flags are
 * intersected from policy, data source, vault, caching mode, loaded settings and custom security,
 * and AllowOffline and OfflineModeAvailable build on that result. Template, image and
 * document-template saves and deletes are sent to the global vault or parent data source where the
 * vault mode calls for it. The cached image and template arrays are patched in place or reset to
 * null, so later reads reload them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using Newtonsoft.Json.Linq;
using RemoteDesktopManager.AddOn;

// ReSharper disable InconsistentNaming

namespace Daldevel.RemoteDesktopManager.Managers
{
    public sealed partial class ConnectionEngine : IConnectionEngine
	{
		#region Private Variables  

		private bool disableLoadDataSourceSettingsFromOfflineIfNotYetLoaded = false;

		/// <summary>
		/// Used when a DataSource isn't linked to a Vault (NoVault)
		/// </summary>
		private string connectionCacheId;
		/// <summary>
		/// Read through ConnectionCacheVersion, which returns MinVersion instead when intelligent
		/// caching is off or this array is null or empty.
		/// </summary>
		private byte[] connectionCacheVersion;
        private Connection[] globalContacts;
        /// <summary>
        /// Image cache: null means not loaded. LoadImageCache replaces it wholesale, SaveImage and
        /// SaveImages reset it to null, and DeleteImage either removes the deleted entry or resets
        /// it.
        /// </summary>
        private Connection[] globalCustomImages;
        private Connection[] globalMacroScriptTools;
        private Connection[] globalPAMProviders;
        private Connection[] globalVPNs;
        private volatile int queueCount;
        private ConnectionEngineStats stats;

		/// <summary>
		/// Templates is the list used for display.
		/// </summary>
		private Connection[] templates;
		
        /// <summary>
        /// Held weakly, so this engine does not on its own keep the data source alive; the
        /// constructor also copies the data source ID into DataSourceID.
        /// </summary>
        private WeakReference<BaseConnectionDataSource> weakDataSource;
		/// <summary>
		/// SaveDocumentTemplate only looks for a stale embedded attachment to delete while this is
		/// false.
		/// </summary>
		private bool isNew = false;

		#endregion //Private Variables  

		#region Public Values

        /// <summary>
        /// Source list for most of the filtered arrays below; Contacts in a global vault and the
        /// sub-connection views read from elsewhere.
        /// </summary>
        public InternalConnectionList InternalConnectionList { get; } = new InternalConnectionList();

        //Connection pool for Web Player
        public Dictionary<string, WeakReference> VirtualGroupsDictionary { get; } = new Dictionary<string, WeakReference>();

        //Group pool for Native Player
        internal Dictionary<string, WeakReference> GroupsDictionary { get; } = new Dictionary<string, WeakReference>();

		#endregion

		#region Public SubEngines Properties

		/// <summary>
		/// Both sub-engines are built in the constructor with this engine passed in, before the
		/// data source fields are assigned.
		/// </summary>
		public RoleSubEngine Role { get; init; }
		public SecuritySubEngine Security { get; init; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Needs the SharedVaultEdit flag; when the last known mode is unknown the answer is false,
		/// because acceptUnknownLastKnownOfflineMode keeps its default.
		/// </summary>
		public bool AllowOfflineEdit => AllowOffline(OfflineMode.SharedVaultEdit);

		/// <summary>
		/// True when every flag of <paramref name="offlineMode"/> is allowed (<see cref="GetOfflineMode"/>). Before
		/// the data source settings are loaded, the mode last known for the data source limits the answer; when
		/// none is known the answer is <paramref name="acceptUnknownLastKnownOfflineMode"/>.
		/// </summary>
		public bool AllowOffline(OfflineMode offlineMode = OfflineMode.AllowOffline, bool acceptUnknownLastKnownOfflineMode = false, bool useLastKnownOfflineMode = true)
		{
			// Starts from the full intersection computed by GetOfflineMode, which can only narrow
			// further below.
			var allowed = GetOfflineMode();
			// Until the settings load, GetOfflineMode cannot apply DataSourceSettings.OfflineMode,
			// so the stored last known mode limits the result in its place.
			if (useLastKnownOfflineMode && DataSource != null && !Context.IsDataSourceSettingsLoaded)
			{
				// Default is treated as nothing recorded yet, so the caller decides through
				// acceptUnknownLastKnownOfflineMode.
				if (DataSource.LastKnownOfflineMode == OfflineMode.Default)
					return acceptUnknownLastKnownOfflineMode;
				allowed &= DataSource.LastKnownOfflineMode;
			}
			// Every requested bit must be present. Example: if allowed holds only the
			// SharedVaultView bits and SharedVaultEdit is asked for, the masked value differs from
			// the request and the result is false.
			return (allowed & offlineMode) == offlineMode;
		}

		public OfflineMode GetOfflineMode()
		{
			// Read once into a local so every check below uses the same instance; with no data
			// source, offline is disabled outright.
			BaseConnectionDataSource dataSource = DataSource;

			if (dataSource == null)
			{
				return OfflineMode.Disable;
			}

			// Each later step narrows by bitwise AND, so a source can remove capabilities but
			// never add them. Plain Cache mode yields Normal here, and this value is used wherever
			// the data source or vault does not support offline itself.
			OfflineMode localCacheMode = dataSource.CachingMode == CachingMode.Cache ? OfflineMode.Normal : OfflineMode.Disable;

			//Policy
			OfflineMode resultOfflineMode = PolicyManager.Policy.OfflineMode;

			//DS or Vault which is a DS
			resultOfflineMode &= dataSource.OfflineMode;

			//Global and Vault which is not a DS
            resultOfflineMode &= dataSource.SupportOfflineMode ? OfflineMode.All : localCacheMode;

			// Vault
            resultOfflineMode &= Repository?.IsAllowedOffline ?? true ? OfflineMode.All : localCacheMode;

			//DS-Cache
			resultOfflineMode &= dataSource.CachingMode switch
			{
				CachingMode.Cache => OfflineMode.SharedVaultView,
				CachingMode.Intelligent => OfflineMode.All,
				_ => OfflineMode.Disable,
			};

			// When DisableAllowOfflineCheck is true, the settings and custom-security limits are
			// both skipped.
			if (dataSource.DisableAllowOfflineCheck == false)
			{
				//Only availability in DataSourceSettings of the retained mode matters. Not the Availability of the DataSourceSettings.
				if (Context.IsDataSourceSettingsLoaded)
				{
					// Applied only once settings are loaded; before that, AllowOffline uses the
					// data source's last known mode instead.
					resultOfflineMode &= DataSourceSettings.OfflineMode;
				}

                //DS-AllowOffline and AllowOfflineEdit
                resultOfflineMode &= (dataSource.IsSecuritySupported ? Context.CustomSecurity?.OfflineMode ?? OfflineMode.All : OfflineMode.All);
			}

			// Example: with CachingMode.Cache and offline unsupported by the data source, the
			// result can be no wider than Normal combined with SharedVaultView, further limited by
			// policy and the data source's own mode.
			return resultOfflineMode;
		}

		/// <summary>
		/// Rebuilds security infos for offline.
		/// </summary>
		public SecurityInfo GetOfflineSecurityInfo()
		{
			// Snapshots the current context into a SecurityInfo for serializing;
			// SetOfflineSecurityInfo reads the same fields back into the context.
			ContextSubDataSource context = Context;
			BaseConnectionDataSource dataSource = DataSource;

			if (context.User.UserID.HasValue)
			{
				LogManager.LogDebug(DebugStopwatchManager.IndentMessage(context.User.UserID.ToString(), false));
			}

			// SerializeForOffline is set and the user override string is written as empty.
			// OfflineHash is not filled here, although SetOfflineSecurityInfo copies it onto the
			// offline engine.
			SecurityInfo securityInfo = new()
			{
				UserInfoID = context.User.UserID,

				CanAdd = context.AllowAdd,
				CanDelete = context.AllowDelete,
				CanEdit = context.AllowEdit,
				IsVaultOwner = dataSource.Engine.IsVaultOwner,

				CustomSecurity = context.CustomSecurity,
				SecurityValues = dataSource.GetOfflineValues(),
				Repositories = context.UserRepositoryInfos,
				IsChangePasswordAllowed = context.IsChangePasswordAllowed,
				CurrentRolesForOfflineOnly = context.Role.CurrentRoles,
				OfflineUserEntity = context.User.UserEntity,
				SerializeForOffline = true,
				UserOverrideString = string.Empty
			};

			// Null when either the user entity or its UserSecurity is missing.
			securityInfo.OfflineUser = securityInfo.OfflineUserEntity?.UserSecurity?.Name;

			return securityInfo;
		}

		/// <summary>
		/// This method is calling the Intelligent cache offline and dependant of tasks that needs to have been previously executed.
		/// ex: This code can be used only after the DataSource is Opened.
		/// </summary>
		/// <returns></returns>
		public bool LoadOfflineSecurity()
		{
			// Vaults other than the current shared vault need no offline security, so this reports
			// success without touching the context.
			if (!IsCurrentSharedVault())
			{
				return true;
			}

			// Defaults are set on the context before OfflineManager.LoadSecurity runs. Any field
			// the load does not overwrite keeps these values, with the add, delete and edit rights
			// all following AllowOfflineEdit.
			bool allowOfflineEdit = DataSource.AllowOfflineEdit;

			ContextSubDataSource context = Context;
			context.AllowAdd = allowOfflineEdit;
			context.AllowDelete = allowOfflineEdit;
			context.AllowEdit = allowOfflineEdit;

			context.IsVaultOwner = false;
			context.CustomSecurity = new CustomSecurity(false);
			context.UserRepositoryInfos = new[] { new Repository(Guid.Empty) };

			// On failure the refresh below is skipped and the context keeps the defaults set
			// above.
			if (!OfflineManager.LoadSecurity(this))
			{
				return false;
			}

			// Runs only after a successful load, so the refresh sees the loaded repository list.
			context.RefreshRepositories();

			return true;
		}

		/// <summary>
		/// Unlike AllowOffline, an unknown last known mode counts as available by default here.
		/// </summary>
		public bool OfflineModeAvailable(bool acceptUnknownLastKnownOfflineMode = true, string repoID = null)
		{
			ConnectionEngine engine = this;

			BaseConnectionDataSource dataSource = DataSource;

			// A different repository ID switches to that vault's engine, which can be null. The
			// custom-offline check below still uses this engine's data source.
			if (!string.IsNullOrEmpty(repoID) && RepositoryID != repoID)
			{
				engine = EngineCurrencyManager.Engine(engine.DataSource, repoID.ToGuid());
			}

			if (engine == null)
			{
				return false;
			}

			// Only view access is needed for offline mode to count as available.
			if (!engine.AllowOffline(OfflineMode.SharedVaultView, acceptUnknownLastKnownOfflineMode))
			{
				return false;
			}

			// Custom offline data sources report availability themselves, and the offline engine's
			// cache is not consulted.
			if (dataSource.IsCustomOffline)
			{
				return dataSource.IsCustomOfflineModeAvailable;
			}

			BaseOfflineEngine offlineEngine = engine.OfflineEngine;

			// The offline cache has to both exist and still be unexpired.
			return offlineEngine.Exists && !offlineEngine.IsExpired;
		}

		/// <summary>
		/// Used when we load Security for Offline.
		/// </summary>
		public void SetOfflineSecurityInfo(SecurityInfo securityInfo)
		{
			// A null snapshot leaves the current security state unchanged.
			if (securityInfo == null)
			{
				return;
			}

			Context.AllowAdd = securityInfo.CanAdd;
			Context.AllowDelete = securityInfo.CanDelete;
			Context.AllowEdit = securityInfo.CanEdit;
			IsVaultOwner = securityInfo.IsVaultOwner;

			Context.CustomSecurity = securityInfo.CustomSecurity;

			Context.Role.CurrentRoles = securityInfo.CurrentRolesForOfflineOnly;
			Context.UserRepositoryInfos = securityInfo.Repositories;
			Context.User.UserEntity = securityInfo.OfflineUserEntity;

			// When the snapshot carries no user entity, one is built from just the stored user ID,
			// so later code still finds a user.
			if (Context.User.UserEntity == null)
			{
				Context.User.UserEntity = new UserEntity(securityInfo.UserInfoID);
			}

			// Values are copied in the same groups that GetOfflineSecurityInfo filled them from.
			DataSource.SetOfflineValues(securityInfo.SecurityValues);

			// Hash and user name go onto the offline engine rather than the context.
			OfflineEngine.OfflineHash = securityInfo.OfflineHash;
			OfflineEngine.OfflineUserName = securityInfo.OfflineUser;
			Context.IsChangePasswordAllowed = securityInfo.IsChangePasswordAllowed;

			Context.UserOverride.ConnectionUserOverridesSaverString = securityInfo.UserOverrideString;
		}

		public Connection[] Contacts
		{
			get
			{
				try
				{
					// A global vault returns its own contact array; every other vault filters the
					// loaded list. Any exception is logged and yields an empty array.
					if (DataSource.VaultMode == VaultMode.Global)
					{
						return GlobalContacts;
					}

					return InternalConnectionList.List.Where(connection => ConnectionDefinitionManager.IsContactType(connection)).ToArray();
				}
				catch (Exception ex)
				{
					LogManager.LogDebug(ex);
					return Array.Empty<Connection>();
				}
			}
		}

		public Connection[] ContactCompanies => GetContacts(ContactConnectionType.Company);

		public Connection[] ContactSites => GetContacts(ContactConnectionType.Site);

		public Connection[] ContactTeams => GetContacts(ContactConnectionType.Team);

		public string ConnectionCacheID
		{
			// Created lazily as an upper-case GUID string. Setting null or empty generates a new
			// ID instead of storing an empty one, so the getter never returns null or empty.
			get => connectionCacheId ??= Guid.NewGuid().ToString().ToUpper();
			set => connectionCacheId = string.IsNullOrEmpty(value) ? Guid.NewGuid().ToString().ToUpper() : value;
		}

		public byte[] ConnectionCacheVersion
		{
			get
			{
				// Without intelligent caching, MinVersion is returned even when a version has been
				// stored.
				if (!DataSource.IsIntelligentCachingEnabled)
				{
					return MinVersion;
				}

				if (connectionCacheVersion.IsNullOrEmpty())
				{
					return MinVersion;
				}

				return connectionCacheVersion;
			}
			set => connectionCacheVersion = value;
		}

		/// <summary>
		/// Connections is the filtered, sorted list; ConnectionsAll skips filtering, and
		/// ConnectionsAllNotSorted also skips sorting.
		/// </summary>
		public Connection[] Connections => FilterConnections(ConnectionsAll);

		public Connection[] ConnectionsAll => GetConnectionsAll(true);

		public Connection[] ConnectionsAllNotSorted => GetConnectionsAll(false);

		/// <summary>
		/// Renamed "Credential" for "CredentialResolver" in ConnectionManager.ConnectionList.
		/// </summary>
		public Connection[] ConnectionStrings
		{
			get
			{
				try
				{
					// Keeps only credential resolvers of the ConnectionString kind, excluding
					// shared templates.
					return InternalConnectionList.List.Where((connection) => connection.ConnectionType == ConnectionType.CredentialResolver && connection.Credentials.CredentialType == CredentialResolverConnectionType.ConnectionString && !connection.SharedTemplate).ToArray();
				}
				catch (Exception ex)
				{
					LogManager.LogDebug(ex);
					return Array.Empty<Connection>();
				}
			}
		}

		public Connection[] ConnectionWithSubConnections
		{
			get
			{
				// Holds every filtered top-level entry, followed by the sorted children of each
				// entry whose HasChildrenLegacy is true. Children come after the whole top-level
				// list, not next to their parent.
				List<Connection> lst = new List<Connection>();

				Connection[] connections = Connections;

				// get also subconnections
				lst.AddRange(connections);

				foreach (Connection connection in connections.Where(c => c?.HasChildrenLegacy == true))
				{
					lst.AddRange(connection.GetChildrenSorted());
				}

				return lst.ToArray();
			}
		}

		public Connection[] Certificates
		{
			get
			{
				try
				{
					// Searches sub-connections too, and matches two kinds: certificate documents
					// and certificate credential resolvers. Shared templates are excluded.
					return ConnectionWithSubConnections.Where((connection) => !connection.SharedTemplate && (connection.ConnectionType == ConnectionType.Document && connection.Document.DocumentType == DocumentConnectionType.Certificate || connection.ConnectionType == ConnectionType.CredentialResolver && connection.Credentials.CredentialType == CredentialResolverConnectionType.Certificate)).ToArray();
				}
				catch (Exception ex)
				{
					LogManager.LogDebug(ex);
					return Array.Empty<Connection>();
				}
			}
		}

		/// <summary>
		/// Renamed "Credential" for "CredentialResolver" in ConnectionManager.ConnectionList.
		/// </summary>
		public Connection[] Credentials
		{
			get
			{
				try
				{
					// Top-level loaded entries only; CredentialsWithSubConnections below applies
					// the same test to the list that includes children.
					return InternalConnectionList.List.Where((connection) => ConnectionDefinitionManager.IsCredentialType(connection)).ToArray();
				}
				catch (Exception ex)
				{
					LogManager.LogDebug(ex);
					return Array.Empty<Connection>();
				}
			}
		}

		public Connection[] CredentialsWithSubConnections
		{
			get
			{
				try
				{
					return ConnectionWithSubConnections.Where((connection) => ConnectionDefinitionManager.IsCredentialType(connection)).ToArray();
				}
				catch (Exception ex)
				{
					LogManager.LogDebug(ex);
					return Array.Empty<Connection>();
				}
			}
		}

		public Connection[] DataEntries
		{
			get
			{
				try
				{
					return InternalConnectionList.List.Where((connection) => ConnectionDefinitionManager.IsDataEntryType(connection)).ToArray();
				}
				catch (Exception ex)
				{
					LogManager.LogDebug(ex);
					return Array.Empty<Connection>();
				}
			}
		}

		public Connection[] CredentialsAndCredentialDataEntries
		{
			get
			{
				try
				{
					// Includes every credential resolver, whatever its credential type, plus data
					// entries carrying the Credential type. Shared templates are left out.
					return ConnectionWithSubConnections.Where((connection) => !connection.SharedTemplate && (connection.ConnectionType == ConnectionType.CredentialResolver || (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.HasType(DataEntryConnectionType.Credential)))).ToArray();
				}
				catch (Exception ex)
				{
					LogManager.LogDebug(ex);
					return Array.Empty<Connection>();
				}
			}
		}

		/// <summary>
		/// We are calling computers all virtuals (Meta)
		/// </summary>
		public Connection[] Computers
		{
			get
			{
				try
				{
					// Null entries are skipped explicitly, along with shared templates.
					return InternalConnectionList.List.Where(connection => connection != null && connection.ConnectionType == ConnectionType.VirtualConnection && !connection.SharedTemplate).ToArray();
				}
				catch (Exception ex)
				{
					LogManager.LogDebug(ex);
					return Array.Empty<Connection>();
				}
			}
		}

		/// <summary>
		/// Comes from the data source, so it fails if the weakly held data source is gone.
		/// </summary>
		public ContextSubDataSource Context => DataSource.Context;

		#endregion

		#region Internal Methods

		/// <summary>
		/// The sub-engines receive this engine before DataSourceID, RepositoryID and Repository are
		/// assigned.
		/// </summary>
		internal ConnectionEngine(BaseConnectionDataSource dataSource, string repositoryID, RepositoryEntity repository)
		{
			Role = new RoleSubEngine(this);
			Security = new SecuritySubEngine(this);
			SecurityProvider = new SecurityProviderEngine(this);

			weakDataSource = new WeakReference<BaseConnectionDataSource>(dataSource);
			DataSourceID = dataSource.ID;
			RepositoryID = repositoryID;
			Repository = repository;
		}

		/// <summary>
		/// Outside the global vault, the delete is first forwarded to the global vault engine and
		/// then also applied to this data source.
		/// </summary>
		public void DeleteImage(Connection connection)
		{
			BaseConnectionDataSource dataSource = DataSource;

			if (dataSource.VaultMode != VaultMode.Global)
			{
				dataSource.GlobalVaultDataSource.Engine.DeleteImage(connection);
			}

			dataSource.CustomImage.Delete(connection);

			// When a global vault is supported, or the cache isn't loaded, the image cache is
			// dropped so it reloads. Otherwise the deleted entry is removed from the cached array.
			if (dataSource.IsGlobalVaultSupported || globalCustomImages == null)
			{
				globalCustomImages = null;
				return;
			}

			// Example: cache [A, B, C] and deleting B leaves [A, C].
			List<Connection> lst = globalCustomImages.ToList();
			lst.RemoveAll(c => c.ID == connection.ID);

			globalCustomImages = lst.ToArray();
		}

		/// <summary>
		/// With global vault support, a non-global vault forwards the delete and stops. Without it,
		/// any vault mode other than None forwards to the parent data source. Only the remaining
		/// cases delete locally.
		/// </summary>
		public void DeleteTemplate(Connection connection)
		{
			BaseConnectionDataSource dataSource = DataSource;

			if (dataSource.IsGlobalVaultSupported)
			{
				if (dataSource.VaultMode != VaultMode.Global)
				{
					dataSource.GlobalVaultDataSource.Engine.DeleteTemplate(connection);

					return;
				}
			}
			else if (dataSource.VaultMode != VaultMode.None)
			{
				dataSource.VaultModeParentDataSource.Engine.DeleteTemplate(connection);

				return;
			}

			dataSource.Template.Delete(connection);
		}

        /// <summary>
        /// Used by Pro to Admin only.
        /// </summary>
        /// <param name="connection"></param>
        public void LegacyAddTemplate(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            // Replaces any entry with the same ID and appends the new one. Example: [A, B] plus a
            // new B gives [A, new B].
            List<Connection> lst = templates?.ToList() ?? new List<Connection>();

            lst.RemoveAll(c => c.ID == connection.ID);
            lst.Add(connection);

            templates = lst.ToArray();
        }

        /// <summary>
        /// Used by Pro to Admin only. Check LegacyLoadCache.
        /// </summary>
        /// <param name="items"></param>
        public void LegacyLoadTemplates(Connection[] items)
        {
            // The given array becomes the cache directly, and a null clears it.
            templates = items;
        }

		/// <summary>
		/// Used by Pro to Admin only. Check LegacyLoadCache.
		/// </summary>
		/// <param name="items"></param>
		public void LoadImageCache(Connection[] items)
        {
            // Same as LegacyLoadTemplates, but for the image cache.
            globalCustomImages = items;
        }

        public void SaveDocumentTemplate(Connection connection)
        {
            BaseConnectionDataSource dataSource = DataSource;

            // Document templates are stored in the global vault whenever one is supported and this
            // vault is not it.
            if (dataSource.IsGlobalVaultSupported && dataSource.VaultMode != VaultMode.Global)
            {
                dataSource = dataSource.GlobalVaultDataSource;
            }

            bool isOffline = dataSource.IsOffline;
            // An empty string is used when there is no offline embedded data or no subtype, so the
            // attachment key below is never null.
            string currentSubType = (connection.HasOfflineEmbeddedDataInfo ? connection.OfflineEmbeddedDataInfo.SubType : null) ?? string.Empty;

            // Online, a connection whose offline data is empty may still have an old embedded
            // attachment, which is deleted here.
            if (isNew == false && isOffline == false)
            {
                if (connection.OfflineEmbeddedDataInfo?.Data.IsNullOrEmpty() == true)
                {
                    //We have to find an attachment to remove if there was an embedded document in the Offline but no attachments were uploaded before.
                    AttachmentItem embeddedAttachmentItem = AttachmentManager.GetEmbeddedAttachment(dataSource.Engine, connection.IDString, currentSubType, false);

                    if (embeddedAttachmentItem != null)
                    {
                        dataSource.Attachment.DeleteAttachment(embeddedAttachmentItem);
                    }
                }
            }

            // The private attachment is keyed by connection ID and subtype; the same item is used
            // below to delete or save.
            AttachmentItem attachment = new AttachmentItem
            {
                IsPrivate = true,
                PrivateSubType = currentSubType,
                ConnectionID = connection.ID
            };

            // With no document attached, any stored attachment and offline document data are
            // removed.
            if (!connection.HasAttachedDocument)
            {
                //We want to make sure we detele the attachement if we just removed the Document.
                dataSource.Attachment.DeleteAttachment(attachment);
                connection.OfflineEmbeddedDataInfo?.ClearDocumentInformation();
                return;
            }

            GroupConnectionTypeManager.EnsureNonVirtualGroup(connection);

            EmbeddedDataInfo embeddedDataInfo = connection.EmbeddedDataInfo;

            // After moving from offline to online, the bytes kept in the offline data are uploaded
            // and then cleared from the connection.
            if (isOffline == false && connection.OfflineEmbeddedDataInfo != null &&
                connection.OfflineEmbeddedDataInfo.HasDocumentInformation() && embeddedDataInfo == null)
            {
                //This is the case if we switch the connection from Offline to Online and the Embedded is null, but we have some data in DocumentInformationEx.

                attachment.Filename = Path.GetFileName(connection.OfflineEmbeddedDataInfo.Path);
                // Zero when there are no bytes.
                attachment.Size = connection.OfflineEmbeddedDataInfo.Data?.Length ?? 0;

                dataSource.Attachment.SaveAttachment(attachment, connection.OfflineEmbeddedDataInfo.Data);
                connection.OfflineEmbeddedDataInfo.ClearDocumentInformation();
                return;
            }

            // No embedded data and nothing to migrate means there is nothing to save.
            if (embeddedDataInfo == null)
            {
                return;
            }

            // We are in a DS in Offline
            if (isOffline)
            {
                // Offline, the document bytes are kept inside the connection, and the file is read
                // from Path only when Data is null.
                connection.OfflineEmbeddedDataInfo.Path = embeddedDataInfo.Path;
                connection.OfflineEmbeddedDataInfo.SubType = currentSubType;
                connection.OfflineEmbeddedDataInfo.Data = embeddedDataInfo.Data ?? File.ReadAllBytes(embeddedDataInfo.Path);
                connection.Document.Size = connection.OfflineEmbeddedDataInfo.Data.Length;
                connection.Document.Filename = Path.GetFileName(embeddedDataInfo.Path);
                return;
            }

            attachment.Filename = Path.GetFileName(embeddedDataInfo.Path);

            // Online, the file is uploaded from its path, and the stored size and name are copied
            // back onto the document.
            dataSource.Attachment.SaveAttachment(attachment, embeddedDataInfo.Path, out long fileSize);

            // Make sure we have set the size and if we changed the name of the Document
            connection.Document.Size = fileSize;
            connection.Document.Filename = attachment.Filename;

            // We want to make sure we don't keep documents in document
            connection.OfflineEmbeddedDataInfo?.ClearDocumentInformation();
        }

		public void SaveImage(Connection connection, bool cacheOnly = false)
        {
            BaseConnectionDataSource dataSource = DataSource;

            // Updates only the local cache. When the cache is empty, the array is seeded with the
            // connection; the remove-and-add then leaves one copy, so the result is [connection].
            if (cacheOnly)
            {
                if (globalCustomImages == null)
                {
                    globalCustomImages = new[] { connection };
                }

                List<Connection> lst = globalCustomImages.ToList();

                lst.RemoveAll(c => c.ID == connection.ID);
                lst.Add(connection);

                globalCustomImages = lst.ToArray();
                return;
            }

            // Outside the global vault, the image is also saved through the global vault engine.
            if (dataSource.VaultMode != VaultMode.Global)
            {
                dataSource.GlobalVaultDataSource.Engine.SaveImage(connection);
            }

            connection.RepositoryID = RepositoryID;

            // Edit or add depends on whether this engine already finds the ID.
            if (FindConnection(connection.ID) != null)
            {
                dataSource.CustomImage.Edit(connection);
            }
            else
            {
                dataSource.CustomImage.Add(connection);
            }

			globalCustomImages = null;//Can't be cached
		}

		public void SaveImages(Connection[] connections)
        {
            BaseConnectionDataSource dataSource = DataSource;

			// Forwarded to the global vault first when this vault is not it; every image is then
			// stamped with this repository and added without checking for an existing ID.
			if (dataSource.VaultMode != VaultMode.Global)
			{
				dataSource.GlobalVaultDataSource.Engine.SaveImages(connections);
			}

			foreach (Connection connection in connections)
			{
				connection.RepositoryID = RepositoryID;
			}

			dataSource.CustomImage.AddConnections(connections);

            globalCustomImages = null;//Can't be cached
		}

		/// <summary>
		/// Used to add/edit a template in the cache only if we are a DS that support templates.
		/// </summary>
		/// <param name="connection"></param>
		public void SaveTemplate(Connection connection)
        {
            ConnectionEngine engine = this;

            BaseConnectionDataSource dataSource = engine.DataSource;

            // Outside the global vault, the template is also saved through the global vault
            // engine.
            if (dataSource.VaultMode != VaultMode.Global)
            {
                dataSource.GlobalVaultDataSource.Engine.SaveTemplate(connection);
            }

            // If global or not global but the setting is cached
            if (!dataSource.IsGlobalVaultSupported)
            {
                // Without global vault support, the template is written to the parent data source
                // and its engine when there is one.
                dataSource = dataSource.VaultModeParentDataSource ?? dataSource;
                engine = dataSource.Engine;
            }

            // Stored as a shared template in the global repository, whatever vault it came from.
            connection.SharedTemplate = true;
            connection.RepositoryID = RepositoryManager.GlobalRepositoryID.ToString();

            // The lookup uses this engine's FindConnection even when engine was switched above.
            if (FindConnection(connection.ID) != null)
            {
                dataSource.Template.Edit(connection);
            }
            else
            {
                // A new document template stored in the database first has its attachment saved,
                // before the template itself is added.
                if (connection.ConnectionType == ConnectionType.Document && connection.Document != null && connection.Document.DocumentDataMode == DocumentDataMode.Database)
                {
                    engine.SaveDocumentTemplate(connection);
                }

                dataSource.Template.Add(connection);
            }

            // The template cache is cleared only when a global vault is supported.
            if (dataSource.IsGlobalVaultSupported)
            {
                engine.ClearTemplateCache();
            }
        }

        #endregion

        #region Private Methods

        private readonly object rootConnectionLock = new object();
        private Connection rootConnection;

        #endregion
    }
}
