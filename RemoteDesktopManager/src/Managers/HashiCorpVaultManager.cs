/*
 * Wraps a VaultSharp client for browsing HashiCorp Vault key/value secrets engines, plus string
 * helpers for paths and engine types. InitializeClient must run first: it sets two static clients,
 * an authenticated one for reads and an unauthenticated one for init, seal and health checks. Each
 * read first runs VerifyVaultHealth, which may prompt for unseal keys and waits out standby, then
 * blocks on the async VaultSharp call through .Result. Failures are logged through
 * HandleException, shown to the user and turned into a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using VaultSharp;
using VaultSharp.Core;
using VaultSharp.V1.AuthMethods;
using VaultSharp.V1.AuthMethods.LDAP;
using VaultSharp.V1.AuthMethods.RADIUS;
using VaultSharp.V1.AuthMethods.Token;
using VaultSharp.V1.AuthMethods.UserPass;
using VaultSharp.V1.Commons;
using VaultSharp.V1.SecretsEngines;
using VaultSharp.V1.SecretsEngines.KeyValue.V2;
using VaultSharp.V1.SystemBackend;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class HashiCorpVaultManager
    {
        /// <summary>
        /// Both clients are null until InitializeClient runs; VerifyVaultHealth then fails inside
        /// its try and reports a status error.
        /// </summary>
        private static IVaultClient client;

        private static IVaultClient unauthenticatedClient;

        public static Secret<Dictionary<string, SecretsEngine>> ListEngines()
        {
            if (!VerifyVaultHealth())
            {
                return null;
            }

            Secret<Dictionary<string, SecretsEngine>> engines = null;

            // The token source is a 10-minute ceiling and also the signal that ends the wait
            // dialog. The worker cancels it in finally on success or failure, and the dialog's
            // cancel action cancels it too. engines holds whatever the worker has assigned by then
            // and may still be null.
            var cts = new System.Threading.CancellationTokenSource();
            cts.CancelAfter(TimeSpan.FromMinutes(10));

            UIManager.ShowCancellableWaitProgress(MsgResources.WaitingForAuthentication, () =>
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        engines = client.V1.System.GetSecretBackendsAsync().Result;
                    }
                    catch (Exception e)
                    {
                        HandleException(e);
                        UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorListingTheEngines);
                    }
                    finally
                    {
                        cts.Cancel();
                    }
                });
            }, cts.Cancel);

            return engines;
        }

        public static Secret<ListInfo> ListSecrets(string path, string mountPoint, HashiCorpVaultEngineType engineType)
        {
            if (!VerifyVaultHealth())
            {
                return null;
            }

            Secret<ListInfo> secret = null;

            try
            {
                if (engineType == HashiCorpVaultEngineType.KeyValue1)
                {
                    // Backslashes become forward slashes, so "app\db" is read as "app/db". A null
                    // path throws here, and the catch below turns that into an error message and
                    // null.
                    secret = client.V1.Secrets.KeyValue.V1.ReadSecretPathsAsync(path.Replace('\\', '/'), mountPoint).Result;
                }
                else
                {
                    // KV2 receives "/" for an empty path, while KV1 receives the empty string as
                    // is.
                    secret = client.V1.Secrets.KeyValue.V2.ReadSecretPathsAsync(string.IsNullOrEmpty(path) ? "/" : path.Replace('\\', '/'), mountPoint).Result;
                }

                return secret;
            }
            catch (Exception e)
            {
                HandleException(e);
                UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorListingTheSecrets);
                return null;
            }
        }

        public static IDictionary<string, object> ListVersions(string path, string mountPoint, HashiCorpVaultEngineType engineType)
        {
            if (!VerifyVaultHealth())
            {
                return null;
            }

            IDictionary<string, object> versions = null;

            try
            {
                if (engineType == HashiCorpVaultEngineType.KeyValue1)
                {
                    versions = client.V1.Secrets.KeyValue.V1.ReadSecretAsync(path, mountPoint).Result.Data;
                }
                else
                {
                    // The KV2 response nests the secret's key/value pairs one level deeper
                    // (Data.Data) than KV1, whose payload is read from Data directly.
                    versions = client.V1.Secrets.KeyValue.V2.ReadSecretAsync(path, mountPoint: mountPoint).Result.Data.Data;
                }

                return versions;
            }
            catch (Exception e)
            {
                HandleException(e);
                UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorListingTheVersions);
                return null;
            }
        }

        /// <summary>
        /// Shows the unseal dialog and submits one key. It returns the new seal status, which stays
        /// sealed until enough keys are given, or null if the user cancels. VerifyVaultHealth loops
        /// on this until the vault is unsealed.
        /// </summary>
        private static SealStatus GetSealStatus(SealStatus sealStatus)
        {
            var unsealResult = Kernel.UIService.ShowHashiCorpVaultUnseal(sealStatus);

            if (!unsealResult.Canceled)
            {
                return client.V1.System.UnsealAsync(unsealResult.Key).Result;
            }

            return null;
        }

        public static string EngineTypeToString(HashiCorpVaultEngineType? engineType)
        {
            // Null and any value other than the two key/value types map to an empty string.
            // StringToEngineType reverses this, defaulting to KeyValue2.
            switch (engineType)
            {
                case HashiCorpVaultEngineType.KeyValue1: return "KeyValue1";
                case HashiCorpVaultEngineType.KeyValue2: return "KeyValue2";
            }

            return string.Empty;
        }

        public static string EnsureTraillingSlash(string path)
        {
            if (!path.EndsWith('/'))
            {
                path += "/";
            }

            return path;
        }

        /// <summary>
        /// Any method other than LDAP, RADIUS or UserPass falls back to token authentication. An
        /// empty mount point uses the library's default mount for that method.
        /// </summary>
        public static IAuthMethodInfo GenerateAuthenticationMethodInfo(HashiCorpVaultAuthenticationMethod method, string token, string username, string password, string mountPoint)
        {
            switch (method)
            {
                case HashiCorpVaultAuthenticationMethod.LDAP:
                    if (string.IsNullOrEmpty(mountPoint))
                    {
                        return new LDAPAuthMethodInfo(username, password);
                    }
                    else
                    {
                        return new LDAPAuthMethodInfo(mountPoint, username, password);
                    }
                case HashiCorpVaultAuthenticationMethod.Radius:
                    if (string.IsNullOrEmpty(mountPoint))
                    {
                        return new RADIUSAuthMethodInfo(username, password);
                    }
                    else
                    {
                        return new RADIUSAuthMethodInfo(mountPoint, username, password);
                    }
                case HashiCorpVaultAuthenticationMethod.UserPass:
                    if (string.IsNullOrEmpty(mountPoint))
                    {
                        return new UserPassAuthMethodInfo(username, password);
                    }
                    else
                    {
                        return new UserPassAuthMethodInfo(mountPoint, username, password);
                    }
                default:
                    return new TokenAuthMethodInfo(token);
            }
        }

        public static HashiCorpVaultEngineType GetKeyValueEngineVersion(SecretsEngine engine)
        {
            string versionString = engine.Options["version"].ToString();

            // A version option that is empty or "2" means KV2; anything else, such as "1", means
            // KV1.
            if (string.IsNullOrEmpty(versionString) || string.Equals(versionString, "2"))
            {
                return HashiCorpVaultEngineType.KeyValue2;
            }
            else
            {
                return HashiCorpVaultEngineType.KeyValue1;
            }
        }

        public static string GetLastItemInPath(string path)
        {
            // "secret/app/db/" yields "db", because empty segments are dropped; "" or "///" yields
            // an empty string.
            var pathExploded = path.Split('/', StringSplitOptions.RemoveEmptyEntries);

            if (pathExploded.Length == 0)
            {
                return string.Empty;
            }

            return pathExploded.Last();
        }

        public static string GetMountPointFromPath(string path)
        {
            // "secret/app/db" yields "secret"; a leading slash yields an empty string.
            return path.Split('/').First();
        }

        public static string GetPathWithoutMountPointAndVersion(string path, string mountPoint)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            // Drops the last segment (the version), so a non-empty path must contain '/'. Example:
            // "secret/app/db/3" with mount "secret/" becomes "secret/app/db", then removing the
            // trimmed mount "secret" leaves "/app/db".
            path = path.Remove(path.LastIndexOf('/'));

            if (!string.IsNullOrEmpty(mountPoint) && path.StartsWith(mountPoint.Trim('/'), StringComparison.Ordinal))
            {
                return path.Remove(0, mountPoint.Trim('/').Length);
            }

            else
            {
               // With no mount match, everything before the first '/' is cut: "kv/app/db/3"
               // becomes "kv/app/db" and then "/app/db".
               var indexSecond = path.IndexOf('/', 0);

               if (indexSecond >= 0)
               {
                   return path.Substring(indexSecond);
               }

               return path;
            }
        }

        /// <summary>
        /// Each call replaces both clients. The namespace is set only on the authenticated client.
        /// </summary>
        public static void InitializeClient(string server, string vaultNamespace, IAuthMethodInfo authMethod)
        {
            var  vaultClientSettings = new VaultClientSettings(server, authMethod);
            vaultClientSettings.Namespace = vaultNamespace;

            client = new VaultClient(vaultClientSettings);

            unauthenticatedClient = new VaultClient(new VaultClientSettings(server, null));
        }

        public static string RemoveTraillingSlash(string path)
        {
            if (!path.EndsWith('/'))
            {
                return path;
            }
            else
            {
                // TrimEnd removes every trailing slash, so "a//" becomes "a".
                return path.TrimEnd('/');
            }
        }

        public static HashiCorpVaultEngineType StringToEngineType(string value)
        {
            if (string.Equals(value, "KeyValue1"))
            {
                return HashiCorpVaultEngineType.KeyValue1;
            }
            else if (string.Equals(value, "KeyValue2"))
            {
                return HashiCorpVaultEngineType.KeyValue2;
            }

            // Null or unrecognised text defaults to KeyValue2, the same default
            // GetKeyValueEngineVersion uses for an empty version.
            return HashiCorpVaultEngineType.KeyValue2;
        }

        /// <summary>
        /// Logs the first Vault API error message in place of the exception when one exists. It
        /// unwraps one AggregateException level, since blocking on .Result wraps task faults that
        /// way.
        /// </summary>
        private static void HandleException(Exception e)
        {
            if (e is VaultApiException ve)
            {
                if (ve.ApiErrors != null && ve.ApiErrors.Any())
                {
                    LogManager.LogSilentError(ve.ApiErrors.First(), true);
                    return;
                }

                LogManager.LogSilentError(ve, true);
                return;
            }

            if (e is AggregateException ae)
            {
                if (ae.InnerException is VaultApiException innerVe)
                {
                    if (innerVe.ApiErrors != null && innerVe.ApiErrors.Any())
                    {
                        LogManager.LogSilentError(innerVe.ApiErrors.First(), true);
                        return;
                    }
                    
                    LogManager.LogSilentError(innerVe, true);

                    return;
                }
            }
            
            LogManager.LogSilentError(e, true);
        }

        private static bool VerifyVaultHealth()
        {
            // The standby wait allows 20000 ms in 100 ms steps, which is at most 200 health polls,
            // pumping UI events between polls.
            int timeout = 20000;

            try
            {
                if (!unauthenticatedClient.V1.System.GetInitStatusAsync().Result)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheVaultIsNotInitialized);
                    return false;
                }

                SealStatus sealStatus = unauthenticatedClient.V1.System.GetSealStatusAsync().Result;

                // Keeps prompting for unseal keys until the vault reports unsealed; a cancelled
                // prompt aborts the check.
                while (sealStatus.Sealed)
                {
                    sealStatus = GetSealStatus(sealStatus);

                    if (sealStatus == null)
                    {
                        return false;
                    }
                }

                UIManager.ShowWaitProgress(MsgResources.TheVaultIsInStandby);

                while (timeout > 0)
                {
                    if (!unauthenticatedClient.V1.System.GetHealthStatusAsync().Result.Standby)
                    {
                        break;
                    }

                    UIManager.Sleep(100);
                    ApplicationManager.DoEvents();

                    timeout -= 100;
                }
            }
            catch (Exception e)
            {
                HandleException(e);
                UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorVerifyingTheVaultStatus);
                return false;
            }
            finally
            {
                // Runs on every exit path, including the early returns above, so the wait progress
                // never stays on screen.
                UIManager.HideWaitProgress();
            }

            // timeout is still above zero only if the loop broke because standby ended.
            if (timeout > 0)
            {
                return true;
            }

            UIManager.ShowErrorMessage(MsgResources.TheVaultDidNotGetOutOfStandbyInTime);
            return false;
        }
    }
}
