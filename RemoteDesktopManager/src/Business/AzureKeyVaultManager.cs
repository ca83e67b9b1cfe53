/*
 * Static helpers for reading secrets from Azure Key Vault through a SecretClient built by
 * InitializeClient. The read methods catch any exception, log it at debug level and report failure
 * in the returned tuple instead of throwing. GetSecret and GetSecretProperties signal failure with
 * a false flag. The page methods signal it with an error message, and each call fetches a single
 * page of at most 25 secret descriptions.
 */
using Azure;
using Azure.Identity;
using Azure.Security.KeyVault.Secrets;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class AzureKeyVaultManager
    {
        /// <summary>
        /// The Response is converted implicitly to its KeyVaultSecret value. A null client returns
        /// (null, false) without a call.
        /// </summary>
        public static async Task<(KeyVaultSecret secret, bool success)> GetSecret(SecretClient client, string name)
        {
            if (client is null)
            {
                return (null, false);
            }

            try
            {
                Response<KeyVaultSecret> response = await client.GetSecretAsync(name);
                
                return (response, true);
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);

                return (null, false);
            }
        }

        /// <summary>
        /// Walks every page of secret properties. If a page fails part-way, the items gathered so
        /// far are still returned, flagged false.
        /// </summary>
        public static async Task<(List<SecretProperties> secretProperties, bool success)> GetSecretProperties(SecretClient client)
        {
            if (client is null)
            {
                return (null, false);
            }

            List<SecretProperties> secretPropertiesList = new List<SecretProperties>();

            try
            {
                await foreach (SecretProperties secretProperties in client.GetPropertiesOfSecretsAsync())
                {
                    secretPropertiesList.Add(secretProperties);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);

                return (secretPropertiesList, false);
            }

            return (secretPropertiesList, true);
        }

        /// <summary>
        /// The first page of the vault's secrets (without their values), 25 to a page as the selection dialog shows them,
        /// and null; on a failure, null and the error's message (logged). The client already names the vault.
        /// </summary>
        public static Task<(Page<SecretProperties> page, string errorMessage)> RetrieveFirstPageSecrets(string vaultUrl, SecretClient client)
        {
            return RetrieveSecretsPage(client, null);
        }

        /// <summary>
        /// The page after the one whose continuation token is given, as RetrieveFirstPageSecrets.
        /// </summary>
        public static Task<(Page<SecretProperties> page, string errorMessage)> RetrieveNextPageSecrets(string continuationToken, SecretClient client)
        {
            return RetrieveSecretsPage(client, continuationToken);
        }

        /// <summary>
        /// A null token starts at the first page. The loop returns from its first iteration, so
        /// only one page is requested. When the service yields no page at all, an empty page with a
        /// null continuation token is returned, so callers see no further pages.
        /// </summary>
        private static async Task<(Page<SecretProperties> page, string errorMessage)> RetrieveSecretsPage(SecretClient client, string continuationToken)
        {
            try
            {
                await foreach (Page<SecretProperties> page in client.GetPropertiesOfSecretsAsync().AsPages(continuationToken, 25))
                {
                    return (page, null);
                }

                return (Page<SecretProperties>.FromValues(Array.Empty<SecretProperties>(), null, null), null);
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);

                return (null, ex.Message);
            }
        }

        /// <summary>
        /// A malformed vaultUrl makes the Uri constructor throw here, uncaught. The credential is
        /// only used when the client makes its first request.
        /// </summary>
        public static SecretClient InitializeClient(string vaultUrl, string tenantID, string clientID, string clientSecret)
        {
            Uri uri = new Uri(vaultUrl);
            ClientSecretCredential credential = new ClientSecretCredential(tenantID, clientID, clientSecret);

            return new SecretClient(uri, credential);
        }
    }
}
