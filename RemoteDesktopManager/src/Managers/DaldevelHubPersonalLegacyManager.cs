/*
 * Reads and migrates a legacy personal vault data source. Connect unwraps the user's data key with
 * a supplied private key. That key then lets GetConnectionListFromEntries and the Resolve methods
 * decrypt stored entries and secrets with the legacy scheme. VerifyMigration asks the hub whether
 * migration is done and swaps to the newer hub data source. If it is not done, the user is sent to
 * the website, and a migration-completed endpoint is polled every five seconds for up to ten
 * minutes. The swap and the logoff fallback both work on shared state:
 * DataSourceManager.DataSources, the sensitive options and ConnectionManager.DataSource.
 */
#nullable enable
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.HubPersonal.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Hub;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Entry = Daldevel.HubPersonal.Clients.Entry;
using User = Daldevel.HubPersonal.Clients.User;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Static helpers with no state of their own; every change they make lands in the shared
    /// managers they call.
    /// </summary>
    public static class DaldevelHubPersonalLegacyManager
    {
        /// <summary>
        /// The prompt's Yes button means update and No means continue read-only; AskToOpenWebsite
        /// acts only on DialogResult.Yes.
        /// </summary>
        private static DialogResult ShowUpdatedHubPersonal() =>
            UIManager.ShowYesNoQuestionMessage(
                image: ImageResources.GetSvgLargeImage(SvgNames.HubPersonal),
                message: $"{MsgResources.WeHaveUpdatedHubPersonal}\n\n" +
                            $"{MsgResources.InOrderToProvideYouWithTheBestExperienceWithOurEcosystemWeUpdatedOurPlatformSoYouCanBenefitMoreQuicklyFromOurFeatures}\n\n" +
                            $"{MsgResources.ThisVersionOfDataSourceIsNowReadOnly}",
                yesCaption: UIResources.lblUpdate,
                noCaption: UIResources.butContinueReadOnly
                );

        /// <summary>
        /// Opens the URL in the integrated browser as a new popup window with no connection
        /// attached, so the user can finish migration while this side polls.
        /// </summary>
        private static void OpenWebsite(string url)
        {
            WebBrowserService.OpenBrowser(
                                connection: null,
                                webConnection: null,
                                url: url,
                                webBrowserApplication: WebBrowserApplication.Integrated,
                                openConnectionMode: OpenConnectionMode.NewPopupWindow
                            );
        }

        /// <summary>
        /// VerifyMigration checks this first, so false would skip the whole migration path.
        /// </summary>
        public static bool SupportMigrationToNewHubPersonal => true;

        /// <summary>
        /// Mutates the connection in place so a decrypted legacy entry carries no role, view or
        /// permission restriction and can be opened offline.
        /// </summary>
        public static void ApplyPermissionsToConnection(Connection connection)
        {
            // Role. V1 system control connection's write access by role, so simply disabling Role override removes all role restrictions for that connection. V2 uses permissions.
            connection.Security.RoleOverride = SecurityRoleOverride.Disable;

            // View.
            connection.Security.ViewOverride = SecurityRoleOverride.Disable;

            // Offline. Allow: use ConnectionDataSource by default. Disable: never allow offline connections.
            connection.Security.AllowOffline = AllowOffline.Allow;

            // Permissions. Unlock every connection.
            connection.Security.Permissions = Array.Empty<ConnectionPermission>();
        }

        /// <summary>
        /// Success is false on every failure path, with the user already shown a message. The
        /// client is still returned, but DataKey and User are null, so callers must check Success
        /// before using them.
        /// </summary>
        public static (bool Success, HubPersonalClient? HubPersonalClient, byte[]? DataKey, User? User)
            Connect(HubPersonalLegacyWebAuthentication webAuthentication, string server, string privateKeyBase64Url, byte[] privateKeyBytes)
        {
            // Get user.
            var hubPersonalClient = new HubPersonalClient(new HttpClient(new HubPersonalLegacyClientDelegate(webAuthentication)));
            // The server must be set before GetUser, since the request is sent to this base URL.
            hubPersonalClient.BaseUrl = server;
            User? user = null;

            try
            {
                // Any exception from GetUser is only logged and leaves user null, so a network
                // failure and an empty reply both reach the same message below.
                user = hubPersonalClient.GetUser();
            }
            catch (Exception e)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(e);
            }

            if (user is null)
            {
                UIManager.ShowMessage(MsgResources.UnableToGetUserInformation);
                return (false, hubPersonalClient, null, null);
            }

            // An empty DkPrivateKey means the vault has no wrapped data key yet, so decryption is
            // not attempted.
            if (string.IsNullOrEmpty(user.DkPrivateKey))
            {
                UIManager.ShowMessage(MsgResources.PleaseVisitHubPersonalWebsiteToInitializeYourVault);
                return (false, hubPersonalClient, null, null);
            }

            // The key is unwrapped in two steps: the base64url private key is decrypted with
            // privateKeyBytes into a decryptor key, and that key then decrypts the user's
            // DkPrivateKey into the data key. The device re-encryption is handed the decryptor key
            // before the data key is derived.
            byte[] dataKeyDecryptorKey = Cryptography.Utils.DecodeFromBase64Url(privateKeyBase64Url).DecryptAsymmetric(privateKeyBytes, null);
            webAuthentication.ReEncryptWithDeviceKey(dataKeyDecryptorKey);
            var dataKey = Cryptography.Utils.DecodeFromBase64(user.DkPrivateKey).DecryptAsymmetric(dataKeyDecryptorKey);

            // Only the final decryption result is checked; a null data key means the stored key
            // could not be opened with this device's key.
            if (dataKey is null)
            {
                UIManager.ShowMessage(MsgResources.UnableToDecryptTheData);
                return (false, hubPersonalClient, null, null);
            }

            return (true, hubPersonalClient, dataKey, user);
        }

        /// <summary>
        /// Decodes the base64 entry data, decrypts it with the data key and parses the UTF-8 JSON
        /// as a Connection. Any failure in these steps (bad base64, wrong key, bad JSON) is logged
        /// and returns null, so callers can skip the entry.
        /// </summary>
        public static Connection? ConvertEntryToConnection(byte[] dataKey, Entry entry)
        {
            try
            {
                return JsonManager.LoadObjectFromString<Connection>(DecryptDataAsUTF8String(dataKey, entry.Data));
            }
            catch (Exception e)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(e);
                return null;
            }
        }

        /// <summary>
        /// Decrypt data as per hubpersonal v1 legacy protocol.
        /// </summary>
        public static byte[] DecryptData(byte[] dataKey, string base64Data)
        {
            // The base64 text is decoded before the shared byte-level decryption, which every
            // string-based helper here funnels into.
            var data = Cryptography.Utils.DecodeFromBase64(base64Data);
            return DecryptData(dataKey, data);
        }

        /// <summary>
        /// Decrypt data as per hubpersonal v1 legacy protocol.
        /// </summary>
        public static string DecryptDataAsUTF8String(Guid dataSourceId, string base64Data)
        {
            // Looks up the data key by data source ID instead of taking it from the caller.
            return DecryptData(DaldevelHubPersonalLegacyDataSourceManager.GetDataKey(dataSourceId), base64Data).ByteArrayToUtf8String();
        }

        /// <summary>
        /// Decrypt data as per hubpersonal v1 legacy protocol.
        /// </summary>
        public static string DecryptDataAsUTF8String(byte[] dataKey, string base64Data)
        {
            return DecryptData(dataKey, base64Data).ByteArrayToUtf8String();
        }

        /// <summary>
        /// Decrypt the data of the entries. Decrypted data must be json strings and contain the entire RDM connection in its body.
        /// </summary>
        public static List<Connection> GetConnectionListFromEntries(byte[] dataKey, IEnumerable<Entry> entries, bool prepareConnectionsForResolve = true)
        {
            // The result keeps input order; entries that fail to convert are logged and skipped,
            // so the list can be shorter than the input, and empty input gives an empty list.
            List<Connection> connections = new();

            foreach (var entry in entries)
            {
                ProfileManager.LogDebug($"Preparing connection - {entry.Id}");
                var connection = ConvertEntryToConnection(dataKey, entry);

                if (connection is null)
                {
                    ProfileManager.LogDebug($"Unable to prepare connection - {entry.Id}");
                    continue;
                }

                // On a team user-vault, permissions and rights must be disabled for the user to connect to their entries.
                ApplyPermissionsToConnection(connection);

                // Resolve preparation is optional; with the default true, sensitive fields are
                // prepared before passwords on each kept connection.
                if (prepareConnectionsForResolve)
                {
                    connection.PrepareSensitives();
                    connection.PreparePasswords();
                }

                connections.Add(connection);
            }

            return connections;
        }

        /// <summary>
        /// Decrypt what TempConnection.ResolvePassword would attempt to decrypt so that it decrypts with v1's method. This method exists because the connection will not decrypt
        /// itself correctly as per HubPersonal protocol.
        /// </summary>
        public static string ResolvePassword(string password, byte[] dataKey)
        {
            // Returns the original string unchanged when it is not marked encrypted. When
            // decryption yields null, it falls back to the still-encrypted Data rather than
            // throwing.
            var sensitiveProperty = Connection.LoadSensitivePropertyFromValue(password);

            // Not encrypted.
            if (!sensitiveProperty.IsEncrypted())
            {
                return password;
            }

            // Encrypted, decrypt data.
            return sensitiveProperty.Data.DecryptWithKeyAsUtf8String(dataKey) ?? sensitiveProperty.Data;
        }

        /// <summary>
        /// Decrypt what TempConnection.ResolveSensitives would attempt to decrypt so that it decrypts with v1's method. This method exists because the connection will not decrypt
        /// itself correctly as per HubPersonal protocol.
        /// </summary>
        public static string ResolveSensitiveOrPassword(byte[] dataKey, string value)
        {
            // Unlike ResolvePassword, the plain case returns the parsed Data, not the raw input.
            // The encrypted case uses the legacy base64 decryption with no fallback, so a failure
            // propagates to the caller.
            var sensitiveProperty = Connection.LoadSensitivePropertyFromValue(value);

            // Not encrypted.
            if (!sensitiveProperty.IsEncrypted())
            {
                return sensitiveProperty.Data;
            }

            // Encrypted, decrypt data.
            return DecryptDataAsUTF8String(dataKey, sensitiveProperty.Data);
        }

        /// <summary>
        /// Returns at once when migration is unsupported or this instance is already marked
        /// migrated. A fresh HubConnectionDataSource is created only to learn the hub host, and the
        /// hub is queried with the legacy authentication delegate.
        /// </summary>
        public static void VerifyMigration(HubPersonalLegacyWebAuthentication webAuthentication, HubPersonalConnectionDataSource hubPersonalConnectionDataSource)
        {
            if (!SupportMigrationToNewHubPersonal || hubPersonalConnectionDataSource.IsDataSourceInstanceMigratedToNewVersion)
                return;

            var newDataSource = new HubConnectionDataSource(true);

            // This client is disposed when VerifyMigration returns, and it is the same client
            // AskToOpenWebsite uses for polling.
            using var httpClient = new HttpClient(new HubPersonalLegacyClientDelegate(webAuthentication));
            var hubClient = new HubClient(newDataSource.HubHost, httpClient);

            try
            {
                var result = hubClient.GetSystemSettings();

                // If the hub reports migration complete, the swap happens without asking the user.
                if (result.HubPersonalMigrationComplete)
                {
                    CreateAndSwapToNewHubDataSource(hubPersonalConnectionDataSource);
                }
                else
                {
                    AskToOpenWebsite(newDataSource.HubHost, httpClient, hubPersonalConnectionDataSource);
                }
            }
            catch (ApiException hubApiException)
            {
                // A forbidden response whose body parses, case-insensitively, to
                // UserRequiresMigration also leads to the prompt. Other API errors are swallowed
                // here, and non-API exceptions propagate.
                if (hubApiException.IsForbidden())
                {
                    if (Enum.TryParse(hubApiException.Response, true, out ForbidResultReason forbidResultReason))
                    {
                        if (forbidResultReason == ForbidResultReason.UserRequiresMigration)
                        {
                            AskToOpenWebsite(newDataSource.HubHost, httpClient, hubPersonalConnectionDataSource);
                        }
                    }
                }
            }
        }

        private static void AskToOpenWebsite(string url, HttpClient httpClient, HubPersonalConnectionDataSource hubPersonalConnectionDataSource)
        {
            if (ShowUpdatedHubPersonal() == DialogResult.Yes)
            {
                // One token drives the whole wait: the ten-minute timeout, the dialog's cancel
                // action, each request, each delay and the blocking Wait below.
                var cancellationTokenSource = new CancellationTokenSource();
                cancellationTokenSource.CancelAfter(TimeSpan.FromMinutes(10));

                UIManager.ShowCancellableWaitProgress(MsgResources.WaitingForHubPersonal, () =>
                {
                    try
                    {
                        // Send the request.
                        OpenWebsite(url);
                        // Each loop sends a GET, waits five seconds, then reads the body as a JSON
                        // bool and stops when it is true. At five seconds per loop, ten minutes
                        // allows at most about 120 polls. Because the delay comes before the body
                        // is read, even a true reply costs five more seconds.
                        var pollingInterval = TimeSpan.FromSeconds(5);

                        async Task WaitForRedirect()
                        {
                            try
                            {
                                LogManager.LogDebug("DaldevelHubPersonalLegacyManager migration status: Polling starting");
                                var targetUrl = $"{url}/api/hub-personal/migration-completed";

                                // Wait for completion signal.
                                var waitingForRedirect = true;
                                while (waitingForRedirect)
                                {
                                    var cancellationToken = cancellationTokenSource.Token;
                                    // Checked at the top of each loop, so a timeout or user cancel
                                    // stops before another request is sent.
                                    cancellationToken.ThrowIfCancellationRequested();
                                    var request = new HttpRequestMessage(HttpMethod.Get, targetUrl);
                                    var response = await httpClient.SendAsync(request, cancellationTokenSource.Token)
                                        .ConfigureAwait(false);
                                    await Task.Delay(pollingInterval, cancellationTokenSource.Token).ConfigureAwait(false);

                                    waitingForRedirect = !JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                                }
                            }
                            catch (ApiException e)
                            {
                                // Cancelling the shared token here also ends the outer Wait;
                                // logging is marshalled through ThreadManager.Invoke.
                                cancellationTokenSource.Cancel();
                                ThreadManager.Invoke(() =>
                                {
                                    LogManager.LogSilentError(e.Message, true);
                                });
                            }
                        }

                        // Blocks the progress callback until polling ends. A cancelled token makes
                        // Wait throw OperationCanceledException, and a faulted task makes it throw
                        // AggregateException; both reach the catch below and log off.
                        var task = Task.Run(async () => await WaitForRedirect(), cancellationTokenSource.Token);
                        task.Wait(cancellationTokenSource.Token);

                        // Only a clean finish swaps data sources, done through
                        // ThreadManager.Invoke; any other outcome logs off the current data
                        // source.
                        if (task.IsCompleted && task.Status == TaskStatus.RanToCompletion)
                        {
                            ThreadManager.Invoke(() =>
                            {
                                CreateAndSwapToNewHubDataSource(hubPersonalConnectionDataSource);
                            });
                        }
                        else
                        {
                            ConnectionManager.DataSource.Logoff(true, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogSilentError(ex, true);
                        ConnectionManager.DataSource.Logoff(true, true);
                    }
                }, cancellationTokenSource.Cancel);
            }
        }

        /// <summary>
        /// Scans the registered data sources. If a new-style personal hub source with the same user
        /// name already exists, this instance is only marked migrated and saved. Otherwise the
        /// legacy source with the same ID is cloned into a new hub source, deprecated, saved, and
        /// the new source becomes active.
        /// </summary>
        private static void CreateAndSwapToNewHubDataSource(HubPersonalConnectionDataSource hubPersonalConnectionDataSource)
        {
            var newDataSource = new HubConnectionDataSource(true);
            HubPersonalConnectionDataSource? foundHubPersonalDataSource = null;
            var foundHubPersonalDataSourceUsingSameUsername = false;

            // Find the matching data sources.
            if (!ArrayUtils.IsNullOrEmpty(DataSourceManager.DataSources))
            {
                foreach (BaseConnectionDataSource dataSource in DataSourceManager.DataSources)
                {
                    if (dataSource is HubConnectionDataSource { IsHubPersonal: true } _newHubPersonalDataSource && _newHubPersonalDataSource.UserName == hubPersonalConnectionDataSource.UserName)
                    {
                        foundHubPersonalDataSourceUsingSameUsername = true;
                        // The scan stops here, so a matching legacy ID met later in the list is
                        // never recorded.
                        break;
                    }

                    // If several sources share the ID, the last one seen wins.
                    if (dataSource is HubPersonalConnectionDataSource { } _hubPersonalDataSource && Equals(_hubPersonalDataSource.ID, hubPersonalConnectionDataSource.ID)) foundHubPersonalDataSource = _hubPersonalDataSource;
                }
            }

            // Some migration already happened (old instance unloaded, new instance already on db), just update existing instance.
            if (foundHubPersonalDataSourceUsingSameUsername)
            {
                hubPersonalConnectionDataSource.IsDataSourceInstanceMigratedToNewVersion = true;
                OptionManager.OptionSensitive.AddOrUpdateDataSource(hubPersonalConnectionDataSource);
                OptionManager.SaveOptionsSensitive();
                return;
            }

            // With no matching legacy source there is nothing to clone, so the session is logged
            // off instead.
            if (foundHubPersonalDataSource is null)
            {
                ConnectionManager.DataSource.Logoff(true, true);
                return;
            }

            // Assign copies settings into the new source, then a fresh ID is given so both sources
            // can coexist. The name is copied before the old one is renamed, so "Personal" stays
            // on the new source and the old becomes the deprecated label followed by "Personal".
            foundHubPersonalDataSource.Assign(newDataSource);
            newDataSource.ID = Guid.NewGuid();
            newDataSource.Name = foundHubPersonalDataSource.Name;
            newDataSource.UserName = foundHubPersonalDataSource.UserName;

            // Deactivate old data source.
            foundHubPersonalDataSource.Name = $"({UIResources.lblDeprecated}) {foundHubPersonalDataSource.Name}";
            // Marking the old source migrated makes VerifyMigration return early for it next time.
            foundHubPersonalDataSource.IsDataSourceInstanceMigratedToNewVersion = true;

            // Save.
            OptionManager.OptionSensitive.AddOrUpdateDataSource(foundHubPersonalDataSource);
            OptionManager.OptionSensitive.AddOrUpdateDataSource(newDataSource);

            // Change default data source if needed.
            if (foundHubPersonalDataSource.IsDefault)
                OptionManager.SetDataSourceToDefault(newDataSource.ID);

            // Saves both updated sources and any default change together.
            OptionManager.SaveOptionsSensitive();

            // Update active connection.
            ConnectionManager.DataSource = newDataSource;

            // Reload DataSources.
            UIManager.FrmMain.RefreshDataSources();
            ((IConnectionSource)UIManager.FrmMain).RefreshView(true);
        }

        /// <summary>
        /// The single legacy decryption step: the data key with a null second argument, applied to
        /// raw bytes already decoded from base64.
        /// </summary>
        private static byte[] DecryptData(byte[] dataKey, byte[] data)
        {
            return data.Decrypt(dataKey, null);
        }
    }
}
