using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    /// <summary>
    /// The Secret Server REST calls (API v1) both readers make, each through its own client: the token reader's
    /// carries the OAuth token, the Windows one the user's Windows credentials. A failed call throws with the
    /// server's message; a secret the server restricts is handed to the reader's prompt.
    /// </summary>
    internal static class SecretServerApi
    {
        public static SecretModel GetSecret(RestClient client, string baseUrl, int secretID, Func<string, SecretModel> promptForRestrictedParameters)
        {
            var json = Send(client, new RestRequest($"{baseUrl}/secrets/{secretID}"), nameof(GetSecret), out var errorCode);
            if (json == null)
            {
                // Approval, a comment or the double lock password is asked for, then the secret read again.
                return promptForRestrictedParameters(errorCode);
            }

            return SecretServerManager.ToSecretModel(json);
        }

        public static SecretModel GetRestrictedSecret(RestClient client, string baseUrl, int secretID, string comment, string doubleLockPassword)
        {
            var request = new RestRequest($"{baseUrl}/secrets/{secretID}/restricted", Method.Post)
                .AddJsonBody(new { comment, doubleLockPassword, includeInactive = false });
            return SecretServerManager.ToSecretModel(Send(client, request, nameof(GetRestrictedSecret), out _));
        }

        public static SecretSummary[] GetSecrets(RestClient client, string baseUrl, SecretRequestParameters parameters)
        {
            var request = new RestRequest($"{baseUrl}/secrets").AddQueryParameter("take", SecretServerManager.GET_SECRETS_COUNT);
            if (parameters != null)
            {
                if (!string.IsNullOrEmpty(parameters.SearchText))
                {
                    request.AddQueryParameter("filter.searchText", parameters.SearchText);
                    request.AddQueryParameter("filter.isExactMatch", parameters.IsExactMatch);
                }

                if (!string.IsNullOrEmpty(parameters.Slug))
                {
                    request.AddQueryParameter("filter.searchFieldSlug", parameters.Slug);
                }

                if (parameters.FolderID.HasValue)
                {
                    request.AddQueryParameter("filter.folderId", parameters.FolderID.Value);
                    request.AddQueryParameter("filter.includeSubFolders", parameters.IncludeSubFolders);
                }
            }

            return SecretServerManager.ParseSecretSummaries(Send(client, request, nameof(GetSecrets), out _)) ?? Array.Empty<SecretSummary>();
        }

        public static FolderSummary[] GetFolders(RestClient client, string baseUrl)
        {
            var request = new RestRequest($"{baseUrl}/folders").AddQueryParameter("take", SecretServerManager.GET_FOLDERS_COUNT);
            return SecretServerManager.ParseFolderSummaries(Send(client, request, nameof(GetFolders), out _)) ?? Array.Empty<FolderSummary>();
        }

        /// <summary>
        /// The content of a file field (a private key, for instance), as text.
        /// </summary>
        public static string GetAttachment(RestClient client, string baseUrl, string secretID, string fieldName)
        {
            var response = client.Execute(new RestRequest($"{baseUrl}/secrets/{secretID}/fields/{fieldName}"));
            if (!response.IsSuccessful)
            {
                throw Failure(response, nameof(GetAttachment));
            }

            return response.Content;
        }

        public static void RequestApproval(RestClient client, string baseUrl, int secretId, string requestComment, string startDate, string expirationDate)
        {
            var request = new RestRequest($"{baseUrl}/secret-access-requests", Method.Post)
                .AddJsonBody(new { secretId, requestComment, startDate, expirationDate });
            Send(client, request, nameof(RequestApproval), out _);
        }

        /// <summary>
        /// The server's message for a failed reply: its "message", else its "error", else the transport's error or the
        /// HTTP status.
        /// </summary>
        public static string GetErrorMessage(RestResponse response, string context)
        {
            var json = SecretServerManager.TryParseContent(response, context).json;
            var message = json?["message"]?.Value<string>() ?? json?["error"]?.Value<string>();
            return !string.IsNullOrEmpty(message) ? message : response.ErrorMessage ?? $"{(int)response.StatusCode} {response.StatusDescription}";
        }

        /// <summary>
        /// Sends the request and gives the reply's JSON. A refusal for one of the restricted-secret codes gives null
        /// with the code; any other failure throws.
        /// </summary>
        private static JObject Send(RestClient client, RestRequest request, string context, out string errorCode)
        {
            errorCode = null;
            var response = client.Execute(request);
            var json = SecretServerManager.TryParseContent(response, context).json;
            if (response.IsSuccessful)
            {
                return json;
            }

            errorCode = json?["errorCode"]?.Value<string>();
            if (SecretServerManager.RestrictedSecretCodes.Contains(errorCode))
            {
                return null;
            }

            throw Failure(response, context);
        }

        /// <summary>
        /// The exception for a failed reply; the reply goes with it (Data["response"]), so a reader can tell an
        /// expired token.
        /// </summary>
        private static Exception Failure(RestResponse response, string context)
        {
            var exception = new Exception(GetErrorMessage(response, context));
            exception.Data["response"] = response;
            return exception;
        }
    }
}
