/*
 * Routes every HubPersonal vault operation for a data source through a HubPersonalClient, and
 * encrypts or decrypts payloads with a data key held for that data source. Two static
 * dictionaries, keyed by data source ID, hold the client and the key. The connect methods fill
 * them and Disconnect empties them. Each operation starts with GetClient, which throws a 401
 * HubPersonalApiException when no client is registered. Outgoing objects are serialized to JSON,
 * encrypted with the data key and base64-encoded; incoming data is decrypted as UTF-8 JSON and
 * deserialized. ServerVersion is one shared static value, overwritten by each successful connect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

using Daldevel.Cryptography;
using Daldevel.HubPersonal.Clients;
using Daldevel.Utils;

using Newtonsoft.Json;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

using RemoteDesktopManager.Business.Shared.Dashboard;

using JsonManager = Daldevel.RemoteDesktopManager.Business.JsonManager;
using Entry = Daldevel.HubPersonal.Clients.Entry;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class DaldevelHubPersonalLegacyDataSourceManager
	{
		#region Public members
		
		/// <summary>
		/// Data keys per data source ID, written by SetDataKey and removed by Disconnect.
		/// GetDataKey yields null for an unknown ID, and HasDataKey relies on that.
		/// </summary>
		static readonly Dictionary<Guid, byte[]> dataKeys = new Dictionary<Guid, byte[]>();
		/// <summary>
		/// Clients per data source ID. Reads go through GetClient, which turns a missing entry into
		/// a 401 exception instead of returning null.
		/// </summary>
		static readonly Dictionary<Guid, HubPersonalClient> hubClients = new Dictionary<Guid, HubPersonalClient>();

		/// <summary>
		/// True only when ConnectionManager's active data source is a
		/// HubPersonalConnectionDataSource.
		/// </summary>
		public static bool IsCurrentDataSource => ConnectionManager.DataSource is HubPersonalConnectionDataSource;

		/// <summary>
		/// Shared by all data sources, so after connecting several it reflects whichever one called
		/// SetVersion last.
		/// </summary>
		public static Version ServerVersion { get; private set; }

		public static void AddRecentlyUsed(Guid dataSourceID, Connection connection)
		{
			// Throws a 401 HubPersonalApiException if this data source was never connected or was
			// disconnected.
			var client = GetClient(dataSourceID);
			client.AddRecentlyUsed(connection.ID);
		}

		public static bool ClearDeletedEntriesBefore(Guid dataSourceID, DateTime date)
		{
			// GetClient sits outside the try, so a missing client still throws; only failures of
			// the server call itself become false.
			var client = GetClient(dataSourceID);
			try
			{
				// The date is converted to UTC before it is sent, so a local cutoff is compared in
				// server time.
				client.ClearDeletedEntriesBeforeDate(date.ToUniversalTime());
				return true;
			}
			catch (Exception e)
			{
				LogManager.LogDebugErrorWithoutErrorHandling(e);
				return false;
			}
		}

		public static void ClearRecentlyUsed(Guid dataSourceID)
		{
			var client = GetClient(dataSourceID);
			client.ClearRecentlyUsedEntries();
		}

		public static bool Connect(HubPersonalConnectionDataSource dataSource, string privateKeyBase64Url, byte[] privateKeyBytes)
		{
			// The legacy manager does the authentication and returns the connection flag, the
			// client, the data key and the user in one tuple.
			var (isConnected, hubPersonalClient, datakey, user) = DaldevelHubPersonalLegacyManager.Connect(dataSource.WebAuthentication, dataSource.Server, privateKeyBase64Url, privateKeyBytes);
			
			// The client is stored before the success check, so it stays registered even when the
			// connect fails, while no data key is set.
			SetClient(dataSource.ID, hubPersonalClient);

			if (!isConnected)
			{
				return false;
			}

			// The key is stored only on success; from here on GetDataKey returns it for every
			// encrypt and decrypt path.
			SetDataKey(dataSource.ID, datakey);

			SetVersion(dataSource.ID);

			// The Lucid encryption context and the user are cached on the data source as JSON
			// strings.
			dataSource.LucidEncryptionContextJson = JsonManager.SaveObjectToString(GetLucidEncryptionContext(dataSource));
			dataSource.HubContextJson = JsonManager.SaveObjectToString(user);
			
			return true;
		}

		public static bool ConnectFromDeviceKey(HubPersonalConnectionDataSource dataSource)
		{
			// Needs both a stored device key and an authenticated user ID; otherwise it returns
			// false without contacting the server.
			if (OptionManager.OptionSensitive.DeviceKey == null || string.IsNullOrEmpty(dataSource.WebAuthentication.AuthenticatedUserId))
				return false;
			// Builds its own client on an HttpClient whose handler carries the data source's web
			// authentication, instead of going through the legacy manager.
			var client = new HubPersonalClient( new HttpClient( new HubPersonalLegacyClientDelegate(dataSource.WebAuthentication)));
			client.BaseUrl = dataSource.Server;
			
			SetClient(dataSource.ID, client);

			HubPersonal.Clients.User user = null;
			try
			{
				// Errors from GetUser are logged and leave user null, which the next check turns
				// into false.
				user = client.GetUser();
			}
			catch (Exception e)
			{
				LogManager.LogDebugErrorWithoutErrorHandling(e);
			}

			if (user == null)
				return false;

			// A user without DkPrivateKey has no vault key yet, so the user is told to initialize
			// the vault on the website.
			if (string.IsNullOrEmpty(user.DkPrivateKey))
			{
				UIManager.ShowMessage(MsgResources.PleaseVisitHubPersonalWebsiteToInitializeYourVault);
				return false;
			}

			Hub.Lucid.Clients.EncryptionContext ctx = null;
			try
			{
				// Errors from the Lucid service are logged and reported as a failed connect
				// through the null check below.
				ctx = GetLucidEncryptionContext(dataSource);

			}
			catch (Exception e)
			{
				LogManager.LogDebugErrorWithoutErrorHandling(e);
			}

			if (ctx == null)
				return false;

			byte[] privateKey;
			try
			{
				// Two-step unwrap: the device key decrypts the context's device-encrypted private
				// key, both decoded from base64url. That clear key then asymmetrically decrypts
				// the user's DkPrivateKey, decoded from plain base64, and the result is the data
				// key.
				var clearPrivateKey = Managed.Decrypt(Cryptography.Utils.DecodeFromBase64Url(ctx.DeviceEncryptedPrivateKey), Cryptography.Utils.DecodeFromBase64Url(OptionManager.OptionSensitive.DeviceKey.Key));
				privateKey = Managed.DecryptAsymmetric(Cryptography.Utils.DecodeFromBase64(user.DkPrivateKey), clearPrivateKey);
			}
			catch (Exception e)
			{
				LogManager.LogDebugErrorWithoutErrorHandling(e);
				return false;
			}

			// A decryption that returns null without throwing is also a failure, and it is
			// reported to the user.
			if (privateKey == null)
			{
				UIManager.ShowMessage(MsgResources.UnableToDecryptTheData);
				return false;
			}

			// Same order as Connect: key first, then the server version, then the cached context
			// and user JSON.
			SetDataKey(dataSource.ID, privateKey);

			SetVersion(dataSource.ID);

			dataSource.LucidEncryptionContextJson = JsonManager.SaveObjectToString(ctx);
			dataSource.HubContextJson = JsonManager.SaveObjectToString(user);


			return true;
		}
		
		public static bool ConnectOffline(HubPersonalConnectionDataSource dataSource)
		{
			// Always false.
			return false;

			//Hub Personal doesn't support offline but we keep this method like other Engine to avoid null reference
		}

		public static void CreateHandbookPage(Guid dataSourceID, Guid connectionID, ConnectionHandbookPage handbook)
		{
			// Creating and updating use the same PUT call, keyed by the page ID, so creation just
			// delegates.
			UpdateHandbookPage(dataSourceID: dataSourceID, connectionID: connectionID, handbook: handbook);
		}

		/// <summary>
		/// Runs the same two-step unwrap as ConnectFromDeviceKey with a caller-supplied user and
		/// context. It only stores the key: no client, version or cached JSON is set. A null ctx
		/// throws inside the try and so returns false.
		/// </summary>
		public static bool DecryptDataKeyViaDeviceKey(HubPersonalConnectionDataSource dataSource, HubPersonal.Clients.User user, Hub.Lucid.Clients.EncryptionContext ctx)
		{
			if (user == null)
				return false;
			var deviceKeyManager = OptionManager.OptionSensitive.DeviceKey;
			if (deviceKeyManager == null)
				return false;

			byte[] privateKey;
			try
			{
				var clearPrivateKey = Managed.Decrypt(Cryptography.Utils.DecodeFromBase64Url(ctx.DeviceEncryptedPrivateKey), Cryptography.Utils.DecodeFromBase64Url(deviceKeyManager.Key));
				privateKey = Managed.DecryptAsymmetric(Cryptography.Utils.DecodeFromBase64(user.DkPrivateKey), clearPrivateKey);
			}
			catch (Exception e)
			{
				// Unlike ConnectFromDeviceKey, this path logs with LogDebug, and a null key shows
				// UnknownError.
				LogManager.LogDebug(e);
				return false;
			}

			if (privateKey == null)
			{
				UIManager.ShowMessage(MsgResources.UnknownError);
				return false;
			}

			SetDataKey(dataSource.ID, privateKey);
			return true;
		}

		public static void DeleteAllEntries(Guid dataSourceID)
		{
			var client = GetClient(dataSourceID);
			client.ClearDeletedEntries();
		}

		public static void DeleteAttachment(Guid dataSourceId, Guid connectionId, Guid attachmentId)
		{
			var client = GetClient(dataSourceId);
			client.DeleteAttachment(connectionId, attachmentId);
		}

		public static void DeleteDashboard(Guid dataSourceID, Guid userId)
		{
			var client = GetClient(dataSourceID);
			client.DeleteDashboard();
		}

		public static void DeleteEntry(Guid dataSourceID, Guid connectionID)
		{
			var client = GetClient(dataSourceID);
			client.DeleteEntry(connectionID);
		}

		public static void DeleteEntryHistory(Guid dataSourceID, Guid connectionID, Guid historyUuid)
		{
			var client = GetClient(dataSourceID);
			client.DeleteEntryHistory(connectionID, historyUuid);
		}

		public static bool DeleteEntryHistoryBefore(Guid dataSourceID, DateTime date)
		{
			var client = GetClient(dataSourceID);

			try
			{
				client.ClearEntryHistoryBefore(date.ToUniversalTime());
				return true;
			}
			catch (Exception e)
			{
				LogManager.LogDebugErrorWithoutErrorHandling(e);
				return false;
			}
		}

		public static void DeleteHandbookPage(Guid dataSourceID, Guid connectionID, Guid handbookPageID)
		{
			var client = GetClient(dataSourceID);
			client.DeleteHandbookPage(connectionID, handbookPageID);
		}

		public static void DeleteHandbookPageHistory(Guid dataSourceID, Guid connectionID, Guid handbookPageID, string handbookPageHistoryID)
		{
			var client = GetClient(dataSourceID);
			// The history ID comes in as text; Guid.Parse throws FormatException for text that is
			// not a GUID.
			client.DeleteHandbookPageHistory(connectionID, handbookPageID, Guid.Parse(handbookPageHistoryID));
		}

		public static void Disconnect(Guid dataSourceID)
		{
			// Both removals are no-ops for an ID that is not present, so Disconnect can be called
			// more than once.
			RemoveClient(dataSourceID);
			RemoveDataKey(dataSourceID);
		}

		public static byte[] DownLoadAttachment(Guid dataSourceID, Guid attachmentId)
		{
			var client = GetClient(dataSourceID);
			var attachment = client.DownloadAttachment(attachmentId);
			// Returns null when the attachment or its content is missing; otherwise the content is
			// decrypted with this data source's key.
			return attachment?.Content == null ? null : DaldevelHubPersonalLegacyManager.DecryptData(GetDataKey(dataSourceID), attachment.Content);
		}

		public static IEnumerable<AttachmentItem> GetConnectionAttachments(Guid dataSourceId, Connection connection, bool getContent)
		{
			return GetConnectionAttachments(dataSourceId, connection.ID, getContent);
		}

		public static IEnumerable<AttachmentItem> GetConnectionAttachments(Guid dataSourceId, Guid connectionId, bool getContent)
		{
			var client = GetClient(dataSourceId);
			var attachmentInfos = client.GetEntryAttachments(connectionId ,false);

			// Select is lazy: each attachment's metadata is decrypted and deserialized only when
			// the result is enumerated, so errors surface at the caller's loop.
			return attachmentInfos.Select(r =>
			{
				var attachmentItem = JsonManager.LoadObjectFromString<AttachmentItem>(DaldevelHubPersonalLegacyManager.DecryptDataAsUTF8String(dataSourceId, r.MetaData));
				// The decrypted metadata is stamped with the requested connection ID.
				attachmentItem.ConnectionID = connectionId;
				return attachmentItem;
			});
		}

		public static List<EntryHistory> GetConnectionHistory(Guid dataSourceID, Guid connectionID)
		{
			var client = GetClient(dataSourceID);
			var result = client.GetEntryHistory(connectionID);
			return result.ToList();
		}

		public static EntryHistory GetConnectionHistory(Guid dataSourceID, Guid connectionID, Guid historyUuid)
		{
			var client = GetClient(dataSourceID);
			var result = client.GetEntryHistoryItem(connectionID, historyUuid);
			return result;
		}

		public static Connection[] GetConnections(Guid dataSourceID)
		{
			var client = GetClient(dataSourceID);
			// Fetching entries is outside the try, so network errors propagate; only failures
			// while decrypting or converting return null.
			var entries = client.GetEntries();

			try
			{
				return DaldevelHubPersonalLegacyManager.GetConnectionListFromEntries(GetDataKey(dataSourceID), entries, true).ToArray();
			}
			catch (Exception e)
			{
				LogManager.LogDebugErrorWithoutErrorHandling(e);
				return null;
			}
		}

		public static byte[] GetDataKey(Guid dataSourceID)
		{
			return dataKeys.GetValueOrDefault(dataSourceID);
		}

		public static IEnumerable<Daldevel.HubPersonal.Clients.Entry> GetDeletedEntries(Guid dataSourceID)
		{
			var client = GetClient(dataSourceID);
			return client.GetDeletedEntries();
		}

		public static FavoriteFolderContainer GetFavorites(Guid dataSourceID)
		{
			var client = GetClient(dataSourceID);
			var favorites = client.GetFavorites();

			// The favorites payload is decrypted as UTF-8 JSON into the container.
			var result = JsonManager.LoadObjectFromString<FavoriteFolderContainer>(DaldevelHubPersonalLegacyManager.DecryptDataAsUTF8String(dataSourceID, favorites.Data));
			return result;
		}

		public static string GetFavoritesAsXMLString(Guid dataSourceID)
		{
			// Serialized with SerializationManager, the same serializer the string overload of
			// SaveFavorites reads back.
			return SerializationManager.SaveObjectToString(GetFavorites(dataSourceID));
		}

		public static ConnectionHandbookPageHistory[] GetHandbookPageHistories(Guid dataSourceID, Guid connectionID, Guid handbookPageID)
		{
			var client = GetClient(dataSourceID);
			var dps = client.GetHandbookPageHistory(connectionID, handbookPageID);
			return dps.Select(history =>
			{
				// Each history item carries a full encrypted page, which is decrypted to fill the
				// name, modifier fields and data.
				var handbookPage = JsonManager.LoadObjectFromString<ConnectionHandbookPage>(DaldevelHubPersonalLegacyManager.DecryptDataAsUTF8String(dataSourceID, history.HandbookPage.Data));

				return new ConnectionHandbookPageHistory
				{
					ConnectionID = connectionID.ToString(),
					ID = history.Id.ToString(),
					ConnectionHandbookPageID = handbookPageID.ToString(),
					Name = handbookPage.Name,

					HistoryType = history.Type == HandbookPageHistoryType.Created ? "i" : "u",
					IsRevertable = true,
					ModifiedDate = history.ModificationDate,
					ModifiedUsername = handbookPage.ModifiedUsername,
					ModifiedLoggedUsername = handbookPage.ModifiedLoggedUsername,

					Data = handbookPage.Data,
				};
			}).ToArray();
		}

		public static IEnumerable<ConnectionHandbookPage> GetHandbookPages(Guid dataSourceID, Guid connectionID)
		{
			var client = GetClient(dataSourceID);
			
			var dps = client.GetHandbookPages(connectionID);
			// Lazy two-stage pipeline: decrypt each page to a JSON string, then deserialize it.
			// Nothing runs until enumeration.
			return dps.Select(handbookPage => DaldevelHubPersonalLegacyManager.DecryptDataAsUTF8String(dataSourceID, handbookPage.Data)).Select(JsonManager.LoadObjectFromString<ConnectionHandbookPage>);
		}

		public static ConnectionHandbookPage[] GetHandbookPagesWithFilter(Guid dataSourceID, Guid connectionID, string filter)
		{
			// Every page is decrypted before filtering. The match is a case-insensitive substring
			// search on the page Data under the current culture.
			return GetHandbookPages(dataSourceID, connectionID).Where(handpage => handpage.Data.Contains(filter, StringComparison.CurrentCultureIgnoreCase)).ToArray();
		}

		public static Hub.Lucid.Clients.EncryptionContext GetLucidEncryptionContext(HubPersonalConnectionDataSource dataSource)
		{
			using var httpClient = new HttpClient(new HubPersonalLegacyClientDelegate(dataSource.WebAuthentication));
			// The authority is picked from the data source's IsProd flag, using the same web
			// authentication handler as the HubPersonal client.
			var lucidClient = new Hub.Lucid.Clients.LucidClient(Business.LucidAuthentication.LucidAuthenticationConstants.GetAuthority(!dataSource.IsProd), httpClient);
			// With no device key registered, a null device ID is passed.
			return lucidClient.ApiV1AccountEncryptionContext(OptionManager.OptionSensitive.DeviceKey?.Id);
		}

		public static List<SELROVIAConnection> GetRecentlyUsed(Guid dataSourceID)
		{
			var client = GetClient(dataSourceID);
			var recentlyUsedEntries = client.GetRecentlyUsedEntries();
			// Entries that fail conversion yield null and are filtered out. For the rest, Date
			// keeps only the date part of the server timestamp.
			return recentlyUsedEntries.Select(recent =>
			{
				var connection = DaldevelHubPersonalLegacyManager.ConvertEntryToConnection(GetDataKey(dataSourceID), recent.Entry);
				if (connection == null)
					return null;
				return new SELROVIAConnection(connection) { Date = recent.Timestamp.Date };
			}).Where(conn => conn != null).ToList();
		}

		public static ServerInformation GetServerInformation(Guid dataSourceID)
		{
			var client = GetClient(dataSourceID);
			var information = client.GetServerInformation();
			return information;
		}

		public static DashboardWidgetVaultLayout GetUserDashboard(Guid dataSourceID)
		{
			var client = GetClient(dataSourceID);
			try
			{
				// A 404 means the user has no dashboard and yields null; any other API error
				// propagates.
				var userDashboard = client.GetUserDashboard();
				return ConvertToDashboardWidgetVaultLayout(dataSourceID, userDashboard);
			}
			catch (HubPersonalApiException e) when (e.StatusCode == 404)
			{
				return null;	
			}
		}

		public static UserSettings GetUserSettings(Guid dataSourceID)
		{
			var client = GetClient(dataSourceID);
			var userSettings = client.GetUserSettings();
			return userSettings;
		}

		public static bool HasDataKey(Guid dataSourceID)
		{
			return GetDataKey(dataSourceID) != null;
		}

		public static string ResolvePassword(Guid dataSourceID, string password)
		{
			// Values that are not marked encrypted are returned unchanged.
			var sensitive = Connection.LoadSensitivePropertyFromValue(password);
			if (!sensitive.IsEncrypted())
				return password;
			// If decryption yields null, the raw stored data is returned instead of null.
			return Managed.DecryptWithKeyAsUtf8String(sensitive.Data, GetDataKey(dataSourceID)) ?? sensitive.Data;
		}
		public static void ResolvePasswords(Guid dataSourceID, Connection connection)
		{
			// Nothing is done unless at least one password is encrypted. Then the connection's own
			// passwords are decrypted, followed by those from password vaults.
			if (!connection.IsAnyPasswordEncrypted())
				return;

			var dataKey = GetDataKey(dataSourceID);
			
			connection.DecryptPasswords(dataKey);
			
			DecryptForeignPasswords(dataSourceID, connection);
		}

		public static void ResolvePasswords(Guid dataSourceID, Connection connection, AttachmentItem attachmentItem)
		{
			// Only an encrypted attachment password is resolved; a plain one is left as it is.
			if (!Connection.LoadSensitivePropertyFromValue(attachmentItem.Password).IsEncrypted())
				return;

			var dataKey = GetDataKey(dataSourceID);
			
			attachmentItem.Password = DaldevelHubPersonalLegacyManager.ResolvePassword(attachmentItem.Password, dataKey);
		}

		public static void ResolveSensitives(Guid dataSourceID, Connection connection) 
		{
			if (!connection.IsAnySensitiveEncrypted())
				return;

			connection.DecryptSensitives(GetDataKey(dataSourceID));
		}

		/// <summary>
		/// The count is returned and also written to the out parameter, so both carry the same
		/// value. Only responses with status 200 are counted.
		/// </summary>
		public static int ResurrectEntries(Guid dataSourceID, ConnectionHistoryEntity[] connectionHistoryEntities, out int restored)
		{
			var client = GetClient(dataSourceID);

			restored = 0;

			foreach (var connectionHistoryEntity in connectionHistoryEntities)
			{
				// Each history record holds a serialized Connection, which is deserialized before
				// being restored.
				var connection = SerializationManager.LoadObjectFromString<Connection>(connectionHistoryEntity.Data, false);

				// A connection whose ID already exists is skipped and not counted.
				if (GroupConnectionTypeManager.IsDuplicate(connection, false, true, null))  //If a connection with the same ID exists, we don't restore it
					continue;

				// If the group no longer exists in the current UI engine, the connection is moved
				// to the root by clearing Group. SubSection entries keep their group.
				if (EngineCurrencyManager.CurrentUIEngine.Groups.All(folder => folder.Group != connection.Group) && connection.ConnectionType != ConnectionType.SubSection)
					connection.Group = string.Empty;


				var request = new SaveEntriesRequest();
				request.EntryId = connection.ID;
				// This encrypts the connection JSON directly. It skips ConvertConnectionToEntry,
				// so no audit fields are stamped and no sanitizing or re-encryption of sensitives
				// happens.
				request.Data = EncryptConnectionAsBase64String(dataSourceID, connection);

				var response = client.RestoreEntry(request);

				if (response.StatusCode == 200)
					restored++;
			}


			return restored;
		}

		/// <summary>
		/// Returns true if the delete succeeded, false otherwise.
		/// </summary>
		/// <param name="dataSourceID"></param>
		/// <param name="connectionId"></param>
		/// <returns></returns>
		public static bool SafeDelete(Guid dataSourceID, Guid connectionId)
		{
			var client = GetClient(dataSourceID);

			try
			{
				var favorites = GetFavorites(dataSourceID);
				// IDList is a semicolon-separated list of connection IDs. Find stops at the first
				// folder that contains the ID, and a null container gives a null folder.
				var favoriteFolder = favorites?.Folders.Find(f => f.IDList.Split(';').Contains(connectionId.ToString()));

				if (favoriteFolder != null)
				{
					// The ID is removed from both the ID list and the payloads, and favorites are
					// saved before the entry is deleted. A failure in either step is logged and
					// reported as false.
					favoriteFolder.IDList = string.Join(";", favoriteFolder.IDList.Split(';').Where(id => id != connectionId.ToString()).ToArray());
					favoriteFolder.Payloads = favoriteFolder.Payloads.Where(p => p.ID != connectionId.ToString()).ToArray();
					SaveFavorites(dataSourceID, favorites);
				}

				client.SafeDeleteEntry(connectionId);


				return true;
			}
			catch (Exception e)
			{
				LogManager.LogDebugErrorWithoutErrorHandling(e);
			}

			return false;
		}

		public static void SaveAttachment(Guid dataSourceID, AttachmentItem attachmentItem, byte[] data = null)
		{
			var client = GetClient(dataSourceID);

			var request = new UpdateAttachmentRequest
			{
				AttachmentId = attachmentItem.ID,
				EntryId = attachmentItem.ConnectionID,
				MimeType = FileManager.GetMIMEType(attachmentItem.Filename)
			};

			// The file content is encrypted and sent only when data is given; the metadata is
			// always re-encrypted and sent.
			if (data != null)
				request.Attachment = EncryptDataAsBase64String(dataSourceID, data);

			request.MetaData = EncryptJSONStringDataAsBase64String(dataSourceID, JsonManager.SaveObjectToString(attachmentItem));

			client.UploadAttachment(request);
		}

		public static bool? SaveConnection(Guid dataSourceID, Connection connection)
		{
			try
			{
				// Every saved connection except dashboards is also added to the recently used
				// list.
				var request = GetSaveEntriesRequest(dataSourceID, connection, connection.ConnectionType != ConnectionType.Dashboard);
				var client = GetClient(dataSourceID);
				client.SaveEntry(request);

				return true;
			}
			catch (Exception e)
			{
				LogManager.LogDebugErrorWithoutErrorHandling(e);
				return false;
			}
		}

		public static bool? SaveConnections(Guid dataSourceID, Connection[] connections)
		{
			try
			{
				// The Select is lazy, so each connection is converted, and so mutated and
				// encrypted, while the client enumerates the requests inside the try. Bulk saves
				// do not touch recently used.
				var request = connections.Select(connection => GetSaveEntriesRequest(dataSourceID, connection));

				var client = GetClient(dataSourceID);
				client.SaveEntries(request);

				return true;
			}
			catch (Exception e)
			{
				LogManager.LogDebugErrorWithoutErrorHandling(e);
				return false;
			}
		}

		public static void SaveFavorites(Guid dataSourceID, string cacheID, string data)
		{
			try
			{
				// Parses the serialized favorites text back into a container; any failure is
				// logged silently and not rethrown.
				SaveFavorites(dataSourceID, SerializationManager.LoadObjectFromString<FavoriteFolderContainer>(data, false));
			}
			catch (System.Exception e)
			{
				LogManager.LogSilentErrorWithoutErrorHandling(e);
			}
		}

		public static void UpdateHandbookPage(Guid dataSourceID, Guid connectionID, ConnectionHandbookPage handbook)
		{
			var client = GetClient(dataSourceID);
			
			var handbookPage = new HandbookPage();
			// The page ID is stored as text and must parse as a GUID, or FormatException is thrown
			// before any request is made.
			handbookPage.Id = Guid.Parse(handbook.ID);
			handbookPage.Data = EncryptJSONStringDataAsBase64String(dataSourceID, JsonManager.SaveObjectToString(handbook));

			client.PutHandbookPage(connectionID, handbookPage.Id, handbookPage);
		}

		public static void UpsertDashboard(Guid dataSourceID, DashboardWidgetVaultLayout dashboardWidgetVaultLayout, Guid userId)
		{
			var client = GetClient(dataSourceID);
			client.PutUserDashboard(ConvertToUserDashboard(dataSourceID, dashboardWidgetVaultLayout, userId));
		}

		#endregion

		#region Private members

		static bool TryGetHubOfflinePrivateKeyBytes(Hub.Lucid.Clients.EncryptionContext encryptionContext, out byte[] passwordBytes)
		{
			// A canceled prompt yields false with null bytes; otherwise it yields the private key
			// bytes from the prompt.
			var result = UIService.ShowHubOfflinePassword(encryptionContext);
			if (result.Canceled)
			{
				passwordBytes = null;
				return false;
			}

			passwordBytes = result.PrivateKeyBytes;
			return true;
		}

		static Entry ConvertConnectionToEntry(Guid dataSourceID, Connection connection)
		{
			// Picks the engine for this connection to format the current user for the audit
			// fields.
			var engine = EngineCurrencyManager.EngineOrDefault(connection);

			if (string.IsNullOrEmpty(connection.CreatedBy))
				connection.CreatedBy = engine.Context.User.FormatConnectionLogUser(engine.DataSourceSettings.ConnectionLogUserType);

			// First save: the creation time is set. Later saves, when CreationDateTime already has
			// a value, stamp the update time and user instead.
			if (!connection.CreationDateTime.HasValue)
				connection.CreationDateTime = DateTime.UtcNow;
			else
			{
				connection.UpdateDateTime = DateTime.UtcNow;
				connection.UpdatedBy = engine.Context.User.FormatConnectionLogUser(engine.DataSourceSettings.ConnectionLogUserType);
			}

			// Mutates the caller's connection; the type-specific sanitizing happens before any
			// encryption.
			SanitizeConnectionForHubPersonal(connection);

			// Encrypted values are first decrypted with the data key and then re-encrypted with
			// the same key. The entry therefore ends up with all sensitives and passwords
			// encrypted, whatever state they arrived in.
			ResolveSensitives(dataSourceID, connection);
			ResolvePasswords(dataSourceID, connection);

			connection.EncryptSensitives(GetDataKey(dataSourceID));
			connection.EncryptPasswords(GetDataKey(dataSourceID));

			// The connection, with its inner values already encrypted, is serialized to JSON,
			// encrypted again as a whole and base64-encoded.
			return new Entry
			{
				Id = connection.ID,
				Data = EncryptJSONStringDataAsBase64String(dataSourceID, JsonManager.SaveObjectToString(connection))
			};
		}

		static DashboardWidgetVaultLayout ConvertToDashboardWidgetVaultLayout(Guid dataSourceID, UserDashboard userDashboard)
		{
			var dataKey = GetDataKey(dataSourceID);
			// Decrypts the server payload into the layout; the ID comes from the server record and
			// VaultID is cleared to Guid.Empty.
			var dashboardWidgetVaultLayout = JsonManager.LoadObjectFromString<DashboardWidgetVaultLayout>(Managed.DecryptWithKeyAsUtf8String(userDashboard.Data, dataKey));
			dashboardWidgetVaultLayout.ID = userDashboard.Id;
			dashboardWidgetVaultLayout.VaultID = Guid.Empty;
			return dashboardWidgetVaultLayout;
		}

		static UserDashboard ConvertToUserDashboard(Guid dataSourceID, DashboardWidgetVaultLayout widgetVaultLayout, Guid userId)
		{
			var result = new UserDashboard()
			{
				Id = userId
			};

			var data = JsonManager.SaveObjectToString(widgetVaultLayout);

			var dataKey = GetDataKey(dataSourceID);

			// Dashboards use EncryptWithKeyAsBase64String, the counterpart of the
			// DecryptWithKeyAsUtf8String used when reading them.
			result.Data = Managed.EncryptWithKeyAsBase64String(data, dataKey);

			return result;
		}

		static void DecryptForeignPasswords(Guid dataSourceID, Connection connection)
		{
			// Password could come from remote desktop password vaults
			foreach (var p in Connection.GetPasswordInstances(connection))
			{
				// Each password instance is decrypted with this data source's key and written back
				// in place.
				connection.SetSensitivePropertyValueFromString(p, connection.DecryptForeignSensitiveOrPassword(p.Property, GetDataKey(dataSourceID)));
			}
		}

		static string EncryptConnectionAsBase64String(Guid dataSourceID, Connection connection)
		{
			return EncryptJSONStringDataAsBase64String(dataSourceID, JsonManager.SaveObjectToString(connection));
		}

		static byte[] EncryptData(Guid dataSourceID, string jsonStringData)
		{
			// The JSON text is turned into UTF-8 bytes, matching the UTF-8 decoding on the read
			// side.
			var data = System.Text.Encoding.UTF8.GetBytes(jsonStringData);
			return EncryptData(dataSourceID, data);
		}

		static byte[] EncryptData(Guid dataSourceID, byte[] data)
		{
			// With no stored key, null is passed to Managed.Encrypt.
			var key = GetDataKey(dataSourceID);

			return Managed.Encrypt(data, key);
		}

		static string EncryptDataAsBase64String(Guid dataSourceID, byte[] data)
		{
			return Cryptography.Utils.EncodeToBase64String(EncryptData(dataSourceID, data));
		}

		static string EncryptJSONStringDataAsBase64String(Guid dataSourceID, string jsonStringData)
		{
			return Cryptography.Utils.EncodeToBase64String(EncryptData(dataSourceID, jsonStringData));
		}

		static HubPersonalClient GetClient(Guid dataSourceID)
		{
			if (hubClients.TryGetValue(dataSourceID, out var hubClient))
				return hubClient;
			// A missing client surfaces as a 401 Unauthorized API exception, the same type callers
			// catch for server errors.
			throw new HubPersonalApiException("Unauthorized.", 401, string.Empty);
		}

		static SaveEntriesRequest GetSaveEntriesRequest(Guid dataSourceID, Connection connection, bool addToRecentlyUsed = false)
		{
			var entry = ConvertConnectionToEntry(dataSourceID, connection);
			return new SaveEntriesRequest()
			{
				Data = entry.Data,
				EntryId = entry.Id,
				AddToRecentlyUsed = addToRecentlyUsed
			};
		}

		private static void RemoveClient(Guid dataSourceID)
		{
			hubClients.Remove(dataSourceID);
		}

		private static void RemoveDataKey(Guid dataSourceID)
		{
			dataKeys.Remove(dataSourceID);
		}

		private static void SanitizeCommandLineForHubPersonal(Connection connection)
		{
			// Protected parameters, the five fixed ones and each extra one, are switched to
			// SecurelyStored.
			if (connection.Cmd.Parameter1DataType == CmdParamDataType.Protected)
				connection.Cmd.Parameter1DataType = CmdParamDataType.SecurelyStored;

			if (connection.Cmd.Parameter2DataType == CmdParamDataType.Protected)
				connection.Cmd.Parameter2DataType = CmdParamDataType.SecurelyStored;

			if (connection.Cmd.Parameter3DataType == CmdParamDataType.Protected)
				connection.Cmd.Parameter3DataType = CmdParamDataType.SecurelyStored;

			if (connection.Cmd.Parameter4DataType == CmdParamDataType.Protected)
				connection.Cmd.Parameter4DataType = CmdParamDataType.SecurelyStored;

			if (connection.Cmd.Parameter5DataType == CmdParamDataType.Protected)
				connection.Cmd.Parameter5DataType = CmdParamDataType.SecurelyStored;

			for (var i = 0; i < connection.Cmd.ExtraParametersData.Length; i++)
			{
				if (connection.Cmd.ExtraParametersData[i].Type == CmdParamDataType.Protected)
					connection.Cmd.ExtraParametersData[i].Type = CmdParamDataType.SecurelyStored;
			}
		}

		private static void SanitizeConnectionForHubPersonal(Connection connection)
		{
			// Only DataEntry, Custom, Credential and Script connections are changed; other types
			// pass through untouched.
			switch (connection.ConnectionType)
			{
				case ConnectionType.DataEntry:
					SanitizeDataEntryForHubPersonal(connection);
					break;

				case ConnectionType.Custom:
				case ConnectionType.Credential:
				case ConnectionType.Script:
					SanitizeCommandLineForHubPersonal(connection);
					break;
			}
		}

		private static void SanitizeDataEntryForHubPersonal(Connection connection)
		{
			// HubPersonal ignores those properties.
			// Setting them to protected avoids empty encrypted values which would lead
			// into a sensitive empty property in the dataEntryValueSensitive table.
			connection.DataEntry.SecureNoteIsProtected = true;

			connection.DataEntry.CreditCardHideSensitive = true;

			connection.DataEntry.SoftwareHidden = DefaultBoolean.True;

			connection.DataEntry.Alarms?.ForEach(a => { a.IsProtected = true; });
			connection.DataEntry.DoorCodes?.ForEach(d => { d.IsProtected = true; });
			connection.DataEntry.Others?.ForEach(o => { o.IsProtected = true; });
		}

		private static void SaveFavorites(Guid dataSourceID, FavoriteFolderContainer favorites)
		{
			var client = GetClient(dataSourceID);

			var favoriteEntry = new FavoriteEntry
			{
				Id = Guid.Parse(favorites.CacheID),
				Data = EncryptJSONStringDataAsBase64String(dataSourceID, JsonManager.SaveObjectToString(favorites))
			};

			client.SaveFavorites(favoriteEntry);
		}

		private static void SetClient(Guid dataSourceID, HubPersonalClient hubClient)
		{
			hubClients[dataSourceID] = hubClient;
		}

		private static void SetDataKey(Guid dataSourceID, byte[] dataKey)
		{
			dataKeys[dataSourceID] = dataKey;
		}

		private static void SetVersion(Guid dataSourceID)
		{
			// The server's version string is parsed by System.Version, which throws on a malformed
			// string and so fails the connect after the key was stored.
			ServerVersion = new Version(GetServerInformation(dataSourceID).ServerVersion);
		}

		#endregion
	}
}
