/*
 * Connects the application's connection model to a hub server for each data source, and keeps
 * per-data-source state in static caches shared by every caller in the process. Nearly every
 * server call first asks GetClient for the HubClient registered under the data source id, and
 * fails with an unauthorized ApiException if none is registered. Entry-state methods read or
 * change check-out, edit-lock, open/closed and broken flags on the server. At login, DecryptHubKey
 * or DecryptHubKeyViaDeviceKey recovers the hub key and stores it with SetHubKey.
 * DecryptHubConnectionKey and EncryptHubConnectionKey then read that key through GetHubKey, so one
 * of the login methods must succeed before those calls. HasSystemChanged and GetTransactionStates
 * share a lock-guarded snapshot of the server's transaction states, which limits how often the
 * server is polled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Properties;
using Newtonsoft.Json;
using static Daldevel.Cryptography.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static partial class DaldevelHubDataSourceManager
	{
		/// <summary>
		/// Looks up the connection by id first. If no connection is found, it only logs a debug
		/// line and returns without checking the key, so no exception is raised for an entry it
		/// cannot resolve.
		/// </summary>
		private static void EnsureValidForDecryption(EntrySensitive sensitive, Guid connectionID)
		{
			Connection connection = FindConnectionFromId(connectionID);

			if (connection is null)
			{
				LogManager.LogDebug($"HB -> Unable to find connection to check version.  Is it from another vault? {connectionID}");
				return;
			}

			EnsureValidForDecryption(sensitive, connection);
		}

		/// <summary>
		/// For attachments, a null or empty PasswordKey raises HubAttachmentDecryptionException,
		/// which carries the attachment for the error message.
		/// </summary>
		private static void EnsureValidForDecryption(AttachmentPassword password, AttachmentItem attachment)
		{
			if (string.IsNullOrEmpty(password.PasswordKey))
			{
				throw new HubAttachmentDecryptionException(attachment, MsgResources.PotentiallyCorruptedConnection);
			}
		}

		private static void EnsureValidForDecryption(EntryPassword password, Connection connection)
		{
			EnsureValidForDecryption(password.PasswordKey, connection);
		}

		private static void EnsureValidForDecryption(EntrySensitive sensitive, Connection connection)
		{
			EnsureValidForDecryption(sensitive.SensitiveKey, connection);
		}

		/// <summary>
		/// Every connection-level overload ends up here. A null or empty key means the entry cannot
		/// be decrypted, so the connection is attached to the thrown exception to identify the
		/// entry.
		/// </summary>
		private static void EnsureValidForDecryption(string key, Connection connection)
		{
			if (string.IsNullOrEmpty(key))
			{
				throw new HubConnectionDecryptionException(connection, MsgResources.PotentiallyCorruptedConnection);
			}
		}

		public static void CheckIn(Guid dataSourceId, Guid repositoryId, Guid connectionId)
		{
			var client = GetClient(dataSourceId);
			client.PutEntryStateCheckin(repositoryId, connectionId);
		}

		/// <summary>
		/// The connection lookup may find nothing, in which case EntryName is sent as null. The
		/// checkout audit is sent as a new, empty Audit object.
		/// </summary>
		public static void CheckOut(Guid dataSourceId, Guid repositoryId, Guid connectionId, string comment, DateTime? expirationDate)
		{
			var client = GetClient(dataSourceId);
			var connection = FindConnectionFromId(connectionId);

			var entryState = new EntryState();
			entryState.EntryId = connectionId;
			entryState.VaultId = repositoryId;
			entryState.CheckoutAudit = new Audit();
			entryState.EntryName = connection?.Name;
			entryState.Comment = comment;
			entryState.ExpirationDate = expirationDate;
			client.PutEntryStateCheckout(repositoryId, connectionId, entryState);
		}

		public static void DeleteEntryStates(Guid dataSourceId, Guid repositoryId, Guid connectionId)
		{
			var client = GetClient(dataSourceId);
			client.DeleteEntryState(repositoryId, connectionId);
		}

		/// <summary>
		/// User history is fetched once and shared by every conversion. Only states whose IsUsed
		/// returns true are kept, so the result is an empty array when no entry is in use.
		/// </summary>
		public static ConnectionStateInformation[] GetAllConnectionStates(Guid dataSourceId, Guid repositoryId)
		{
			var client = GetClient(dataSourceId);
			var userHistories = GetUserHistory(dataSourceId);

			var entryStates = client.GetEntryStates(repositoryId);
			var convertedEntryStates = new List<ConnectionStateInformation>();
			foreach (var es in entryStates)
			{
				if (es.IsUsed())
				{
					convertedEntryStates.Add(ConvertEntryStateToConnectionStateInformationDetail(userHistories, es));
				}
			}

			return convertedEntryStates.ToArray();
		}

		public static ConnectionStateInformationDetail GetCheckOut(Guid dataSourceId, Guid repositoryId, Guid connectionId)
		{
			var client = GetClient(dataSourceId);
			var userHistories = GetUserHistory(dataSourceId);
			// Returns null when the entry is not checked out. Otherwise the result is built
			// through the same conversion used for the full state list.
			var es = client.GetEntryState(repositoryId, connectionId);

			if (!es.IsCheckedOut)
			{
				return null;
			}

			return ConvertEntryStateToConnectionStateInformationDetail(userHistories, es);
		}

		public static ConnectionStateInformationDetail GetLockEdit(Guid dataSourceId, Guid repositoryId, Guid connectionId)
		{
			var client = GetClient(dataSourceId);
			var userHistories = GetUserHistory(dataSourceId);
			// Same pattern as GetCheckOut, but gated on IsLockedForEdit instead of IsCheckedOut.
			var es = client.GetEntryState(repositoryId, connectionId);

			if (!es.IsLockedForEdit)
			{
				return null;
			}

			return ConvertEntryStateToConnectionStateInformationDetail(userHistories, es);
		}

		public static string[] GetRunningConnections(Guid dataSourceId, Guid repositoryId)
		{
			// Builds on the full converted list, so this makes the same server calls as
			// GetAllConnectionStates. Ids are returned in Guid's default string format.
			var entryStates = GetAllConnectionStates(dataSourceId, repositoryId);

			return (from i in entryStates where i.State == ConnectionStateType.Open select i.ConnectionID.ToString()).ToArray();
		}

		public static void LockEdit(Guid dataSourceId, Guid repositoryId, Guid connectionId, string machineName)
		{
			var client = GetClient(dataSourceId);
			client.PutEntryStateLock(repositoryId, connectionId, machineName);
		}

		public static void MarkAsBroken(Guid dataSourceId, Guid vaultId, Guid entryId)
		{
			var client = GetClient(dataSourceId);
			client.PutEntryStateBrokenFlag(vaultId, entryId);
		}

		public static void MarkAsClosed(Guid dataSourceId, Guid repositoryId, Guid connectionId)
		{
			var client = GetClient(dataSourceId);
			client.PutEntryStateClose(repositoryId, connectionId);
		}

		public static void MarkAsRunnning(Guid dataSourceId, Guid repositoryId, Guid connectionId)
		{
			var client = GetClient(dataSourceId);
			client.PutEntryStateOpen(repositoryId, connectionId);
		}

		public static void ReleaseLockEdit(Guid dataSourceId, Guid repositoryId, Guid connectionId)
		{
			var client = GetClient(dataSourceId);
			client.PutEntryStateUnlock(repositoryId, connectionId);
		}

		public static void RemoveMarkAsBroken(Guid dataSourceId, Guid vaultId, Guid entryId)
		{
			var client = GetClient(dataSourceId);
			client.DeleteEntryStateBrokenFlag(vaultId, entryId);
		}

		/// <summary>
		/// Only one state is reported, and its precedence is fixed: checked-out beats
		/// locked-for-edit, which beats opened. For example, an entry that is both checked out and
		/// locked is reported from CheckoutAudit. If none of the three flags is set, State keeps
		/// its default and the user and date fields stay unset. A user id missing from the history
		/// dictionary yields null name and email rather than an error.
		/// </summary>
		private static ConnectionStateInformationDetail ConvertEntryStateToConnectionStateInformationDetail(Dictionary<Guid, UserHistory> userHistories, EntryState es)
		{
			var convertedEntryState = new ConnectionStateInformationDetail();
			convertedEntryState.RepositoryID = es.VaultId;
			convertedEntryState.ConnectionID = es.EntryId;
			convertedEntryState.ExpirationDate = es.ExpirationDate;
			convertedEntryState.Comment = es.Comment;
			convertedEntryState.MachineName = es.MachineName;
			if (es.IsCheckedOut)
			{
				convertedEntryState.State = ConnectionStateType.CheckIn;
				convertedEntryState.UserID = es.CheckoutAudit.ModifiedBy;
				convertedEntryState.CreationDate = es.CheckoutAudit.ModifiedDate;
				var userHistory = userHistories.GetValueOrDefault(es.CheckoutAudit.ModifiedBy);
				convertedEntryState.CreationUsername = userHistory?.Name;
				convertedEntryState.CreationLoggedUserName = userHistory?.Email;
			}
			else if (es.IsLockedForEdit)
			{
				convertedEntryState.State = ConnectionStateType.LockEdit;
				convertedEntryState.UserID = es.LockedAudit.ModifiedBy;
				convertedEntryState.CreationDate = es.LockedAudit.ModifiedDate;
				var userHistory = userHistories.GetValueOrDefault(es.LockedAudit.ModifiedBy);
				convertedEntryState.CreationUsername = userHistory?.Name;
				convertedEntryState.CreationLoggedUserName = userHistory?.Email;
			}
			else if (es.IsOpened)
			{
				convertedEntryState.State = ConnectionStateType.Open;
				convertedEntryState.UserID = es.OpenedAudit.ModifiedBy;
				convertedEntryState.CreationDate = es.OpenedAudit.ModifiedDate;
				var userHistory = userHistories.GetValueOrDefault(es.OpenedAudit.ModifiedBy);
				convertedEntryState.CreationUsername = userHistory?.Name;
				convertedEntryState.CreationLoggedUserName = userHistory?.Email;
			}

			return convertedEntryState;
		}

		/// <summary>
		/// Both keys are decrypted with this data source's hub key. An empty encrypted value gives
		/// a null key instead of throwing.
		/// </summary>
		public static void DecryptHubConnectionKeys(Guid dataSourceID, Connection connection)
		{
			connection.Hub.SensitiveKey = DecryptHubConnectionKey(dataSourceID, connection.Hub.EncryptedSensitiveKey);
			connection.Hub.PasswordKey = DecryptHubConnectionKey(dataSourceID, connection.Hub.EncryptedPasswordKey);
		}

		/// <summary>
		/// First validates the pre-login result and shows an access-denied message with diagnostic
		/// details. It then decrypts the user's private key with privateKeyBytes. In
		/// encryption-service mode, that private key is saved under the device key and used
		/// directly as the hub key. Otherwise, the private key is re-encrypted with the device key
		/// and then used to decrypt EncryptedHubKey. Any exception in these steps shows the
		/// invitation message and returns false.
		/// </summary>
		public static bool DecryptHubKey(HubConnectionDataSource dataSource, AuthenticationResult preLoginResult, string privateKeyBase64Url, byte[] privateKeyBytes, bool useEncryptionService = false)
		{
			var isUserSet = preLoginResult?.AuthenticatedUser != null;
			var isKeySet = preLoginResult?.EncryptedHubKey != null;
			var isUserEnabled = preLoginResult?.AuthenticatedUser?.IsEnabled ?? false;
			// An encrypted hub key is required only outside encryption-service mode. For example,
			// a user who is found and enabled, with no key and useEncryptionService true, passes
			// this check.
			if (!isUserSet || (!isKeySet && !useEncryptionService) || !isUserEnabled)
			{
				UIManager.ShowErrorDetailMessage(MsgResources.AccessDenied, new string[] { $"User found: {isUserSet}", $"Key found:{isKeySet}", $"User enabled:{isUserEnabled}" });
				return false;
			}

			byte[] hubKeyBytes = null;
			try
			{
				var userPrivateKeyBytes = Daldevel.Cryptography.Managed.DecryptAsymmetric(DecodeFromBase64Url(privateKeyBase64Url), privateKeyBytes, null);
				if (useEncryptionService)
				{
					EncryptAndSaveHubKeyInSensitive(dataSource.IDString, preLoginResult.AuthenticatedUser.Id.ToString(), userPrivateKeyBytes);
					hubKeyBytes = userPrivateKeyBytes;
				}
				else
				{
					dataSource.WebAuthentication.ReEncryptWithDeviceKey(userPrivateKeyBytes);
					hubKeyBytes = Daldevel.Cryptography.Managed.DecryptAsymmetric(DecodeFromBase64(preLoginResult.EncryptedHubKey), userPrivateKeyBytes, null);
				}
			}
			catch (Exception ex)
			{
				LogManager.LogDebug(ex, false, true);
				UIManager.ShowMessage(MsgResources.InvitationStateInvalidPleaseContactYourAdministratorToRequestAnInvitation);
				return false;
			}

			if (hubKeyBytes is null)
			{
				UIManager.ShowMessage(MsgResources.UnknownError);
				return false;
			}

			// The key is stored under both the data source id and the user's vault id, so a later
			// lookup by either id finds it.
			SetHubKey(dataSource.ID, hubKeyBytes);
			SetHubKey(preLoginResult.AuthenticatedUser.VaultId, hubKeyBytes);
			return true;
		}

		/// <summary>
		/// A silent counterpart of DecryptHubKey for logins that already have a device-encrypted
		/// private key. A missing device key and any decryption failure only return false, after at
		/// most a debug log, and show no message. Only a null hub key reaches the UI.
		/// </summary>
		public static bool DecryptHubKeyViaDeviceKey(HubConnectionDataSource dataSource, AuthenticationResult preLoginResult, EncryptionContext ctx, bool useEncryptionService = false)
		{
			var isUserSet = preLoginResult?.AuthenticatedUser != null;
			var isKeySet = preLoginResult?.EncryptedHubKey != null;
			var isUserEnabled = preLoginResult?.AuthenticatedUser?.IsEnabled ?? false;
			if (!isUserSet || (!isKeySet && !useEncryptionService) || !isUserEnabled)
			{
				UIManager.ShowErrorDetailMessage(MsgResources.AccessDenied, new string[] { $"User found: {isUserSet}", $"Key found:{isKeySet}", $"User enabled:{isUserEnabled}" });
				return false;
			}

			var deviceKey = OptionManager.OptionSensitive.DeviceKey;
			if (deviceKey is null)
			{
				return false;
			}

			byte[] userPrivateKeyBytes;
			try
			{
				// Symmetric decryption of the context's device-encrypted private key, using the
				// locally stored device key.
				userPrivateKeyBytes = Daldevel.Cryptography.Managed.Decrypt(DecodeFromBase64Url(ctx.DeviceEncryptedPrivateKey), DecodeFromBase64Url(deviceKey.Key), null);
			}
			catch (Exception ex)
			{
				LogManager.LogDebug(ex, false, false);
				return false;
			}

			byte[] hubKeyBytes;
			if (useEncryptionService)
			{
				// As in DecryptHubKey, encryption-service mode treats the user's private key
				// itself as the hub key.
				hubKeyBytes = userPrivateKeyBytes;
			}
			else
			{
				try
				{
					hubKeyBytes = Daldevel.Cryptography.Managed.DecryptAsymmetric(DecodeFromBase64(preLoginResult.EncryptedHubKey), userPrivateKeyBytes, null);
				}
				catch (Exception ex)
				{
					LogManager.LogDebug(ex, false, false);
					return false;
				}
			}

			if (hubKeyBytes == null)
			{
				UIManager.ShowMessage(MsgResources.UnknownError);
				return false;
			}

			SetHubKey(dataSource.ID, hubKeyBytes);
			SetHubKey(preLoginResult.AuthenticatedUser.VaultId, hubKeyBytes);
			return true;
		}

		/// <summary>
		/// Creates the entry on first request for a data source: an empty system state and an empty
		/// vault dictionary. Later calls return that same cached object.
		/// </summary>
		public static TransactionStates GetCachedTransactionStates(Guid dataSourceID)
		{
			if (!transactionStatesCache.Contains(dataSourceID))
			{
				TransactionStates transactionStates = new TransactionStates();
				transactionStates.System = new HubTransactionState();
				transactionStates.Vaults = new Dictionary<string, VaultTransactionState>();

				transactionStatesCache.Set(dataSourceID, transactionStates);
			}

			return transactionStatesCache.Get(dataSourceID);
		}

		/// <summary>
		/// Registering a client is the precondition for almost every server operation here. Callers
		/// can test for one with HasClient to avoid this 401 ApiException.
		/// </summary>
		public static HubClient GetClient(Guid dataSourceId)
		{
			if (hubClients.Contains(dataSourceId))
			{
				return hubClients.Get(dataSourceId);
			}
			throw new ApiException("Unauthorized.", (int)HttpStatusCode.Unauthorized, string.Empty, null, null);
		}

		/// <summary>
		/// Groups are fetched from the server only when the cache has no entry for this data
		/// source. After that the cached collection is returned.
		/// </summary>
		public static ICollection<Group> GetGroups(Guid dataSourceID)
		{
			if (!groupsCache.Contains(dataSourceID))
			{
				ICollection<Group> groups = GetClient(dataSourceID).GetGroups();
				groupsCache.Set(dataSourceID, groups);
			}

			return groupsCache.Get(dataSourceID);
		}

		/// <summary>
		/// Returns null when no key has been stored. HasHubKey relies on this, and the key
		/// encrypt/decrypt helpers receive this null when login has not completed.
		/// </summary>
		public static byte[] GetHubKey(Guid dataSourceId)
		{
			if (!hubKeys.Contains(dataSourceId))
			{
				return null;
			}

			return hubKeys.Get(dataSourceId);
		}

		public static EncryptionContext GetLucidEncryptionContext(HubConnectionDataSource dataSource, HttpClient httpClient)
		{
			// The id is null when no device key has been saved. The value is passed to the
			// encryption-context request as it is.
			var deviceKeyId = OptionManager.OptionSensitive.DeviceKey?.Id;

			// The argument is true for non-production data sources.
			var authority = LucidAuthenticationConstants.GetAuthority(!dataSource.IsProd);
			var client = new LucidClient(authority, httpClient);
			var lucidApiResult = client.ApiV1AccountEncryptionContext(deviceKeyId);

			return lucidApiResult;
		}

		/// <summary>
		/// Each historical version of the entry is rebuilt into a Connection, using the current
		/// connections, and then searched for the password-list item with the given id. Versions
		/// that lack the item are skipped. ItemID is the version number as a string. The modifier's
		/// name comes from the users' history, or is null when the user is not listed.
		/// </summary>
		public static PasswordHistory[] GetPasswordListPasswordHistory(Guid dataSourceID, Guid repositoryID, Guid connectionID, string passwordListItemId)
		{
			var client = GetClient(dataSourceID);
			var oldConnections = GetCurrentConnections(dataSourceID, repositoryID).ToArray();
			var userHistory = client.GetUsersHistory();
			var passwordEntryHistory = client.GetEntryHistory(repositoryID, connectionID);
			var convertedPasswordHistory = new List<PasswordHistory>();

			foreach (Entry history in passwordEntryHistory)
			{
				var passwordListItem = ConvertEntryToConnection(dataSourceID, repositoryID, history, oldConnections).Credentials.PasswordList.FirstOrDefault(item => item.Id == passwordListItemId);
				if (passwordListItem != null)
				{
					var convertedPasswordHistoryItem = new PasswordHistory();
					convertedPasswordHistoryItem.IsRevealed = false;
					convertedPasswordHistoryItem.ItemID = history.Metadata.Version.ToString();
					convertedPasswordHistoryItem.LoggedModifiedBy = userHistory.FirstOrDefault(u => u.Id.Equals(history.Audit.ModifiedBy))?.Name;
					convertedPasswordHistoryItem.ModifiedDateTime = history.Audit.ModifiedDate;
					convertedPasswordHistoryItem.Password = passwordListItem.Password;
					convertedPasswordHistory.Add(convertedPasswordHistoryItem);
				}
			}

			return convertedPasswordHistory.ToArray();
		}

		public static ServerConfiguration GetServerConfiguration(Guid dataSourceId)
		{
			return GetClient(dataSourceId).GetServerConfiguration();
		}

		/// <summary>
		/// Besides returning the settings, this refreshes the system transaction state of the data
		/// source and, if one is attached, of its user vault data source, using a single server
		/// fetch.
		/// </summary>
		public static SystemSettings GetSystemSettings(HubConnectionDataSource dataSource)
		{
			var client = GetClient(dataSource.ID);
			var systemSettings = client.GetSystemSettings();
			var transactionStates = client.GetTransactionStates();
			SetSystemTransactionState(dataSource.ID, transactionStates);

			if (dataSource.UserVaultDataSource is not null)
			{
				SetSystemTransactionState(dataSource.UserVaultDataSource.ID, transactionStates);
			}

			return systemSettings;
		}

		/// <summary>
		/// An unknown server version is reported as new Version(), which is 0.0. So
		/// IsSupportedByServerSince is true only when sinceVersion is also 0.0.
		/// </summary>
		public static Version GetVersion(Guid dataSourceId)
		{
			if (!hubVersions.Contains(dataSourceId))
			{
				return new Version();
			}

			return hubVersions.Get(dataSourceId);
		}

		public static bool HasClient(Guid dataSourceID)
		{
			return hubClients.Contains(dataSourceID);
		}

		public static bool HasHubKey(Guid dataSourceID)
		{
			return GetHubKey(dataSourceID) != null;
		}

		public static bool HasSystemChanged(Guid dataSourceID, Guid dataSourceVersionId)
		{
			// The server is queried at most about once per second. For example, a check 400 ms
			// after the last refresh for the same data source reuses timestampTransactionStates,
			// while one 1500 ms after, or one for another data source, calls GetTransactionStates,
			// which also updates that timestamp.
			lock (timestampTransactionStatesLock)
			{
				// The snapshot is used only when it was taken for the same data source. Either
				// path returns true when the server's system id differs from the version id the
				// caller holds.
				if (timestampTransactionStatesDataSourceId == dataSourceID && (DateTime.Now - timestampTransactionStates.UpdatedOn).TotalMilliseconds <= 1000)
				{
					return !timestampTransactionStates.System.Id.Equals(dataSourceVersionId);
				}
			}

			// The server call happens outside the lock. GetTransactionStates takes the lock again
			// only to store the new snapshot.
			return !GetTransactionStates(dataSourceID).System.Id.Equals(dataSourceVersionId);
		}

		public static bool IsPropertyEncrypted(string value)
		{
			// A cheap shape check that avoids JSON parsing. For example, "abc" or "{abc" returns
			// false at once, and only a brace-wrapped value is parsed.
			if (string.IsNullOrEmpty(value) || !value.StartsWith('{') || !value.EndsWith('}'))
			{
				return false;
			}

			try
			{
				var sensitiveProperty = JsonManager.LoadObjectFromString<SensitiveProperty>(value);
				return sensitiveProperty is not null;
			}
			catch
			{
				return false;
			}
		}

		public static bool IsSupportedByServerSince(Guid dataSourceID, Version sinceVersion)
		{
			var version = GetVersion(dataSourceID);
			return version >= sinceVersion;
		}

		public static bool SendNotification(Guid dataSourceID, ConnectionApprovalConfirmationType approvalType, string code, Connection connection)
		{
			return true;
		}

		private static HttpClient CreateHttpClient(HubConnectionDataSource dataSource)
		{
			// The handler is built from the data source's web authentication, so every request
			// made through this client goes through it.
			var httpClient = new HttpClient(new HubClientDelegate(dataSource.WebAuthentication));
			// Any default user-agent entries are removed, leaving a single product token made of
			// the application name and version.
			httpClient.DefaultRequestHeaders.UserAgent.Clear();
			httpClient.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(StaticResources.RDM, ApplicationManager.Version));
			return httpClient;
		}

		/// <summary>
		/// A null or empty input returns null. Otherwise the base64 value is decrypted with the
		/// data source's cached hub key.
		/// </summary>
		private static byte[] DecryptHubConnectionKey(Guid dataSourceID, string base64Key)
		{
			if (string.IsNullOrEmpty(base64Key))
			{
				return null;
			}

			var hubKeyBytes = GetHubKey(dataSourceID);
			return Cryptography.Managed.DecryptWithKey(DecodeFromBase64(base64Key), hubKeyBytes, null);
		}

		/// <summary>
		/// Creates a device key first if none exists, because the private key must be encrypted
		/// with it. The result is stored base64url-encoded under the data source id and user id,
		/// and the sensitive options are saved at once.
		/// </summary>
		private static void EncryptAndSaveHubKeyInSensitive(string dataSourceId, string userId, byte[] userPrivateKeyBytes)
		{
			OptionManager.OptionSensitive.DeviceKey ??= new LucidDeviceKey();

			var deviceKeyBytes = DecodeFromBase64Url(OptionManager.OptionSensitive.DeviceKey.Key);
			var encryptedKey = EncodeToBase64UrlString(Cryptography.Managed.Encrypt(userPrivateKeyBytes, deviceKeyBytes, null));
			OptionManager.OptionSensitive.AddEncryptionServiceKey(dataSourceId, userId, encryptedKey);

			OptionManager.SaveOptionsSensitive();
		}

		/// <summary>
		/// The mirror of DecryptHubConnectionKey: null for empty input, otherwise the result is
		/// encrypted with the hub key and returned as a base64 string.
		/// </summary>
		private static string EncryptHubConnectionKey(Guid dataSourceID, string base64Key)
		{
			if (string.IsNullOrEmpty(base64Key))
			{
				return null;
			}

			var hubKeyBytes = GetHubKey(dataSourceID);
			return Cryptography.Managed.EncryptWithKeyAsBase64String(DecodeFromBase64(base64Key), hubKeyBytes, null);
		}

		private static TransactionStates GetTransactionStates(Guid dataSourceId)
		{
			// Throws before the snapshot is touched if no client is registered, so a failed call
			// leaves the previous snapshot in place.
			var client = GetClient(dataSourceId);
			var transactionStates = client.GetTransactionStates();
			// This refreshes the shared timestamp snapshot used by HasSystemChanged, and records
			// which data source it was taken for, in addition to returning the fresh states.
			lock (timestampTransactionStatesLock)
			{
				timestampTransactionStates.System = transactionStates.System;
				timestampTransactionStates.Vaults = transactionStates.Vaults;
				timestampTransactionStates.UpdatedOn = DateTime.Now;
				timestampTransactionStatesDataSourceId = dataSourceId;
			}
			return transactionStates;
		}
		#region Private methods

		/// <summary>
		/// Fixed identifiers for the predefined entry-level and vault-level roles, parsed once when
		/// the type initializes.
		/// </summary>
		private static readonly Guid EntryContributorsPredefinedRole = new ("d77b9700-8e68-482a-8a98-f6879e2e93ec");
		private static readonly Guid EntryManagersPredefinedRole = new ("5f3641ee-3f31-4204-9dfd-05e4976d0a25");
		private static readonly Guid EntryOperatorsPredefinedRole = new ("06d73a61-28a4-41c3-9bac-f8d4a5ef0c0d");
		private static readonly Guid EntryPrivilegedOperatorsPredefinedRole = new ("8ed11902-236f-4dbc-a5d4-faac558ae03b");
		private static readonly Guid EntryPrivilegedReadersPredefinedRole = new ("2c245580-a96c-4267-8ca0-c1f0badb39ca");
		private static readonly Guid EntryReadersPredefinedRole = new ("7d6af192-3800-493f-b96b-9eefb19d7797");
		private static readonly Guid VaultContributorsPredefinedRole = new ("c750b79e-e268-4fa9-969e-7d93074cb193");
		private static readonly Guid VaultManagersPredefinedRole = new ("e8435181-b199-42a2-b904-b2878be6752d");
		private static readonly Guid VaultOperatorsPredefinedRole = new ("b0bdee14-7c9c-4973-a6f3-8650827d0296");
		private static readonly Guid VaultPrivilegedOperatorsPredefinedRole = new ("84a41a20-9e01-45b6-9e11-dc39ab03b25a");
		private static readonly Guid VaultPrivilegedReadersPredefinedRole = new ("efe8a730-ab0b-48f2-9e5b-bdc2f9e2b594");
		private static readonly Guid VaultReadersPredefinedRole = new ("0192caae-e22e-4d1a-bfe8-9c6bcbee07ea");
		private static readonly Guid VaultRestrictedPredefinedRole = new ("15f55269-2239-4a42-8caa-1daa20e97bb2");

		/// <summary>
		/// Process-wide caches. Most are keyed by data source id. The vault caches are per vault,
		/// and the key caches are per connection.
		/// </summary>
		private static readonly HubVaultCache<Dictionary<Guid, Connection>> connectionsCache = new ();
		private static readonly HubCache<ICollection<Group>> groupsCache = new ();
		private static readonly HubCache<HubClient> hubClients = new ();
		private static readonly HubCache<byte[]> hubKeys = new ();
		private static readonly HubCache<Version> hubVersions = new ();
		private static readonly HubConnectionCache<EntryPassword> passwordKeys = new ();
		private static readonly HubConnectionCache<EntrySensitive> sensitiveKeys = new ();
		/// <summary>
		/// The snapshot object is never replaced, only changed in place. Its fields and the data
		/// source id below are read and written only under timestampTransactionStatesLock.
		/// </summary>
		private static readonly TimestampTransactionStates timestampTransactionStates = new ();
		private static Guid timestampTransactionStatesDataSourceId;
		private static readonly object timestampTransactionStatesLock = new ();
		private static readonly HubCache<TransactionStates> transactionStatesCache = new ();
		private static readonly HubCache<List<BaseConnectionOverride>> userConnectionOverrideCache = new ();
		private static readonly HubCache<Dictionary<Guid, UserHistory>> userHistoryCache = new ();
		private static readonly HubCache<AuthenticatedUser> usersCache = new ();
		private static readonly HubVaultCache<Vault> vaultsCache = new ();

		/// <summary>
		/// Registers the custom encoding provider once, before any member of this class is first
		/// used.
		/// </summary>
		static DaldevelHubDataSourceManager()
		{
			System.Text.Encoding.RegisterProvider(new CustomUtf8EncodingProvider());
		}
		#endregion
	}
}
