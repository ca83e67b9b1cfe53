/*
 * Keeps a process-wide list of authenticated hub sessions, each holding the decrypted hub key,
 * host, username, client, user id and server version. Connect and ConnectFromDeviceKey check the
 * server version, pre-login, decrypt the hub key and then call Login, adding a session only when
 * Login returns status 200. The lookup methods find a session by host and username and use its
 * client and key to read connections, vaults, approvers and licenses or to file checkout requests.
 * With no matching session they return null, an empty list or false, so a connect call must
 * succeed first.
 */
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.Utils;
using Daldevel.Hub.Core;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class DaldevelHubCredentialManager
    {
        /// <summary>
        /// Shared static list that entries are only ever added to. Connecting twice with the same
        /// host and username adds a second entry, and since lookups use FirstOrDefault, the
        /// earliest matching entry wins.
        /// </summary>
        public static List<(byte[] Key, string Host, string Username, HubClient Client, Guid UserId, Version Version)> HubClients { get; set; } = new List<(byte[], string, string, HubClient, Guid, Version)>();

        /// <summary>
        /// Decrypts in two steps: privateKeyBase64Url is decrypted with privateKeyBytes to give the
        /// user key, which then decrypts the hub key from pre-login. Each failure shows a message
        /// and returns (false, null); otherwise the username is returned with whether Login
        /// answered 200.
        /// </summary>
        public static (bool Result, string Username) Connect(HubCredentialWebAuthentication webAuthentication, string host, string username, string privateKeyBase64Url, byte[] privateKeyBytes, bool propagateApiException = false)
        {
            var httpClient = new HttpClient(new HubClientCredentialDelegate(webAuthentication));
            var hubClient = new HubClient(host, httpClient);
            // The Version constructor throws on a malformed version string, and nothing here
            // catches it. Majors below 2020 are rejected, e.g. 2019.2 fails and 2020.1 passes.
            var hubVersion = new Version(hubClient.GetVersion());
            if (hubVersion.Major < 2020)
            {
                UIManager.ShowMessage(MsgResources.YourDaldevelPasswordHubVersionIsOutdatedPleaseUseMigratorToUpgrade);
                return (false, null);
            }
            AuthenticationResult resPreLogin;
            // When propagateApiException is true, the exception filter does not match, so an
            // ApiException from PreLogin reaches the caller instead of being shown as a message.
            try
            {
                resPreLogin = hubClient.PreLogin();
            }
            catch (ApiException ex) when(!propagateApiException)
            {
                UIManager.ShowErrorMessage("Unknown error: " + ex.Message);
                return (false, null);
            }
            // The null-conditional makes a null result count as denied before the later checks
            // could dereference it. A missing user, a missing encrypted key or a disabled user are
            // also denied.
            if ((resPreLogin?.AuthenticatedUser == null) || (resPreLogin.EncryptedHubKey == null) || !
                resPreLogin.AuthenticatedUser.IsEnabled)
            {
                UIManager.ShowMessage(MsgResources.AccessDenied);

                return (false, null);
            }

            byte[] key2;
            try
            {
                // The order matters: the hub key can only be decrypted once the user key has been
                // recovered from the caller's base64url payload.
                var key = Cryptography.Managed.DecryptAsymmetric(
                    Cryptography.Utils.DecodeFromBase64Url(privateKeyBase64Url),
                    privateKeyBytes
                );
                key2 = Cryptography.Managed.DecryptAsymmetric(
                        Cryptography.Utils.DecodeFromBase64(resPreLogin.EncryptedHubKey),
                        key);
            }
            catch (Exception ex)
            {
                // Any decode or decryption failure is logged at debug level and reported as an
                // invalid invitation state.
                LogManager.LogDebug(ex);
                UIManager.ShowMessage(MsgResources.InvitationStateInvalidPleaseContactYourAdministratorToRequestAnInvitation);
                return (false, null);
            }
            // Covers a decryption that returns null without throwing.
            if (key2 == null)
            {
                UIManager.ShowMessage(MsgResources.UnknownError);
                return (false, null);
            }
            // Login runs only after the hub key is in hand, so no session is stored without a key;
            // the response is disposed by the using block.
            using (FileResponse response = hubClient.Login())
            {
                if (response.StatusCode == 200)
                {
                    // The host is stored as given, with any scheme; lookups normalise both sides
                    // before comparing.
                    HubClients.Add((key2, host, username, hubClient, resPreLogin.AuthenticatedUser.Id, hubVersion ));
                }

                return (response.StatusCode == 200, username);
            }
        }

        /// <summary>
        /// Same flow as Connect, but the user key comes from the device: the Lucid encryption
        /// context's DeviceEncryptedPrivateKey is decrypted symmetrically with the locally stored
        /// device key. Decryption failures are logged and return false without showing a message.
        /// </summary>
        public static bool ConnectFromDeviceKey(HubCredentialWebAuthentication webAuthentication, string host, string username, bool propagateApiException = false)
        {
            var httpClient = new HttpClient(new HubClientCredentialDelegate(webAuthentication));
            var hubClient = new HubClient(host, httpClient);
            var hubVersion = new Version(hubClient.GetVersion());
            if (hubVersion.Major < 2020)
            {
                UIManager.ShowMessage(MsgResources.YourDaldevelPasswordHubVersionIsOutdatedPleaseUseMigratorToUpgrade);
                return false;
            }
            AuthenticationResult resPreLogin;

            try
            {
                resPreLogin = hubClient.PreLogin();
            }
            catch (ApiException ex) when(!propagateApiException)
            {
                UIManager.ShowErrorMessage("Unknown error: " + ex.Message);
                return false;
            }
              
            if ((resPreLogin?.AuthenticatedUser == null) || (resPreLogin.EncryptedHubKey == null) || !
                resPreLogin.AuthenticatedUser.IsEnabled)
            {
                UIManager.ShowMessage(MsgResources.AccessDenied);
                return false;
            }

            EncryptionContext resContext = null;

            try
            {
                // A failure to fetch the context is only logged and leaves resContext null, so the
                // method returns false with no message.
                resContext = GetLucidEncryptionContext(webAuthentication, host);
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);
            }

            if (resContext == null)
            {
                return false;
            }

            byte[] key;
            try
            {
                // If OptionSensitive.DeviceKey is null, the dereference throws inside this try and
                // ends in the catch, which logs and returns false.
                var deviceKey = Cryptography.Managed.Decrypt(Cryptography.Utils.DecodeFromBase64Url(resContext.DeviceEncryptedPrivateKey),
                    Cryptography.Utils.DecodeFromBase64Url(OptionManager.OptionSensitive.DeviceKey.Key));
                key = Cryptography.Managed.DecryptAsymmetric(
                    Cryptography.Utils.DecodeFromBase64(resPreLogin.EncryptedHubKey),
                    deviceKey);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return false;
            }
            
            if (key == null)
            {
                UIManager.ShowMessage(MsgResources.UnknownError);
                return false;
            }
            using (FileResponse response = hubClient.Login())
            {
                if (response.StatusCode == 200)
                {
                    HubClients.Add((key, host, username, hubClient, resPreLogin.AuthenticatedUser.Id, hubVersion));
                }

                return response.StatusCode == 200;
            }
        }

        /// <summary>
        /// Returns false only when no session matches. Exceptions from the hub call propagate, and
        /// true is returned without inspecting any result.
        /// </summary>
        public static bool CreateCheckoutRequest(CheckoutApprovalRequest request, string host, string username)
        {
            var authInfo = GetHubAuthInformation(host, username);
            if (authInfo.Client == null)
            {
                return false;
            }

            authInfo.Client.CreateCheckoutAppprovalRequest(request.VaultId, request);
            return true;
        }

        /// <summary>
        /// Returns an empty list rather than null when no session matches, and maps each approver
        /// to its name, id and email.
        /// </summary>
        public static List<PamUserSummary> GetApproversList(string host, string username, Guid vaultId, Guid entryId)
        {
            var authInfo = GetHubAuthInformation(host, username);
            if (authInfo.Client == null)
            {
                return new List<PamUserSummary>();
            }

            return authInfo.Client.GetEntryApprovers(vaultId, entryId).Select(u => new PamUserSummary(u.Name, u.Id, u.Email)).ToList();
        }

        /// <summary>
        /// Forbidden is true only for an ApiException that reports forbidden; every other exception
        /// is logged silently and yields a null connection with all flags false. On success, the
        /// helper's six values are returned with Forbidden inserted as false in fourth place.
        /// </summary>
        public static (Connection Connection, bool Editable, bool Deletable, bool Forbidden, bool CheckedOut, bool MarkedForCheckout, bool MarkedForCheckin) GetConnection(string host, string username, Guid repositoryID, Guid connectionID, bool isPam = false)
        {
            try
            {
                (byte[] HubKey, string Host, string Username, HubClient Client, Guid UserId, Version clientApiVersion) authInfo = GetHubAuthInformation(host, username);
                if (authInfo.Client == null)
                {
                    return (null, false, false, false, false, false, false);
                }
                var (hubConnection, editable, deletable, isCheckedOut, markedForCheckout, markedForCheckin) = HubClientUtils.GetBasicConnectionFromHubVault(authInfo.Client, authInfo.HubKey, repositoryID, connectionID, isPam, authInfo.UserId);
                return (hubConnection, editable, deletable, false, isCheckedOut, markedForCheckout, markedForCheckin );
            }
            catch (ApiException ex)
            {
                if(ex.IsForbidden())
                {
                    return (null, false, false, true, false, false, false);
                }
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return (null, false, false, false, false, false, false);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return (null, false, false, false, false, false, false);
            }
        }

        /// <summary>
        /// Unlike GetConnection, this returns null rather than an empty list when no session
        /// matches, and lets exceptions from the helper propagate.
        /// </summary>
        public static List<Connection> GetConnections(string host, string username, Guid repositoryID)
        {
            var authInfo = GetHubAuthInformation(host, username);
            if (authInfo.Client == null)
            {
                return null;
            }

            return HubClientUtils.GetBasicConnectionsFromHubVault(authInfo.Client, authInfo.HubKey, repositoryID);
        }

        /// <summary>
        /// The argument and each stored host pass through the same two TrimStart calls, so the
        /// comparison ignores whatever scheme prefix those calls remove. The username must match
        /// exactly with ordinal, case-sensitive equality. With no match, FirstOrDefault returns the
        /// default tuple (null key and client, empty Guid), which callers detect through Client
        /// being null.
        /// </summary>
        public static (byte[] HubKey, string Host, string Username, HubClient Client, Guid UserId, Version Version) GetHubAuthInformation
            (string host, string username)
        {
            host = host.TrimStart("http://").TrimStart("https://");
            return HubClients.FirstOrDefault(h => h.Host.TrimStart("http://").TrimStart("https://") == host && h.Username == username);
        }

        /// <summary>
        /// Same lookup as GetHubAuthInformation, returning (null, null) when nothing matches.
        /// </summary>
        public static (HubClient HubClient, Version Version) GetHubClientWithVersion(string host, string username)
        {
            host = host.TrimStart("http://").TrimStart("https://");
            var authInfo = HubClients.FirstOrDefault(h => h.Host.TrimStart("http://").TrimStart("https://") == host && h.Username == username);
            return (authInfo.Client, authInfo.Version);
        }

        /// <summary>
        /// Because the elements are value tuples, reading Client on a missing match gives null
        /// rather than throwing.
        /// </summary>
        public static HubClient GetHubClient(string host, string username)
        {
            host = host.TrimStart("http://").TrimStart("https://");
            return HubClients.FirstOrDefault(h => h.Host.TrimStart("http://").TrimStart("https://") == host && h.Username == username).Client;
        }

        /// <summary>
        /// The authority is chosen by whether the host contains ".xyz". The HttpClient is disposed
        /// as soon as the synchronous call returns. A missing device key sends a null id.
        /// </summary>
        public static EncryptionContext GetLucidEncryptionContext(HubCredentialWebAuthentication webAuthentication, string host)
        {
            using (var httpClient = new HttpClient(new HubClientCredentialDelegate(webAuthentication)))
            {
                var lucidClient = new LucidClient(LucidAuthenticationConstants.GetAuthority(host.Contains(".xyz")), httpClient);
                return lucidClient.ApiV1AccountEncryptionContext(OptionManager.OptionSensitive.DeviceKey?.Id);
            }
        }

        /// <summary>
        /// Returns null without a session; otherwise the current user is fetched and handed,
        /// together with the client, to the data source manager for processing.
        /// </summary>
        public static DataSourceLicense[] GetUserLicenses(string host, string username)
        {
            var client = GetHubClient(host, username);
            if (client == null)
            {
                return null;
            }
            var currentUser = client.GetCurrentUser();
            
            return DaldevelHubDataSourceManager.GetProcessedUserLicenses(currentUser, client);
        }

        /// <summary>
        /// The session's stored server version is passed to the helper. On error, a message is
        /// shown but the helper's vault result is still returned and may be null.
        /// </summary>
        public static Vault GetVault(string host, string username, Guid vaultID)
        {
            var (client, version) = GetHubClientWithVersion(host, username);
            if (client == null)
            {
                return null;
            }

            var (vault, resultEx) = HubClientUtils.GetVault(client, vaultID, version);

            if (resultEx != null)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(resultEx);
                UIManager.ShowErrorMessage(MsgResources.FailedToFetchTheVaultPleaseReferToYourLogsForMoreDetails);
            }

            return vault;
        }

        /// <summary>
        /// The PAM branch does not use the stored version; the standard branch passes it.
        /// </summary>
        public static Vault[] GetVaults(string host, string username, bool isPam)
        {
            var (client, version) = GetHubClientWithVersion(host, username);
            if (client == null)
            {
                return null;
            }

            // On error, this returns null after showing the message.
            var (vaults, resultEx) = isPam ? HubClientUtils.GetPamVaults(client) : HubClientUtils.GetVaults(client, version);

            if (resultEx != null)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(resultEx);
                UIManager.ShowErrorMessage(string.Format(MsgResources.AnErrorOccuredX, resultEx.Message));
                return null;
            }

            return vaults;
        }
    }
}
