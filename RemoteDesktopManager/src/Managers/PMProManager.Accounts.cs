using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class PMProManager
    {
        /// <summary>
        /// The name of the entry's account, as the server lists the accounts of the entry's resource; null when
        /// the server does not list it.
        /// </summary>
        public static string GetAccountName(CredentialsConnection connection)
        {
            return GetAccounts(connection)?.FirstOrDefault(a => a.Key == connection.PMProAccountID).Value;
        }

        /// <summary>
        /// The name of the entry's resource, as the server lists the resources the entry's token sees; null when
        /// the server does not list it.
        /// </summary>
        public static string GetResourceName(CredentialsConnection connection)
        {
            return GetResources(connection)?.FirstOrDefault(r => r.Key == connection.PMProResourceID).Value;
        }

        /// <summary>
        /// The resources the entry's token sees on the server, as resource ID and resource name; empty when the
        /// server answers with anything but a success.
        /// </summary>
        public static KeyValuePair<string, string>[] GetResources(CredentialsConnection connection)
        {
            if (connection == null)
                return null;
            return GetResources(StringUtils.AddPortToURL(connection.PMProWebUrl, connection.PMProPort), connection.PMProAuthToken);
        }

        /// <summary>
        /// The resources the token sees on the Password Manager Pro server at url, as resource ID and resource
        /// name; empty when the server answers with anything but a success.
        /// </summary>
        public static KeyValuePair<string, string>[] GetResources(string url, string authToken)
        {
            var client = new RestClient(url);
            var response = client.Execute(GetResourcesRequest(authToken));
            if (!response.IsSuccessful || string.IsNullOrEmpty(response.Content))
                return Array.Empty<KeyValuePair<string, string>>();

            var operation = JObject.Parse(response.Content)["operation"];
            if (!string.Equals((string)operation?["result"]?["status"], "Success", StringComparison.OrdinalIgnoreCase))
                return Array.Empty<KeyValuePair<string, string>>();

            return operation["Details"] is JArray resources
                ? resources.Select(r => new KeyValuePair<string, string>((string)r["RESOURCE ID"], (string)r["RESOURCE NAME"])).ToArray()
                : Array.Empty<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// The password of the entry's account, asked of the server with the entry's token; null when the server
        /// answers with anything but a success.
        /// </summary>
        public static string GetPassword(CredentialsConnection connection)
        {
            if (connection == null)
                return null;
            var client = new RestClient(StringUtils.AddPortToURL(connection.PMProWebUrl, connection.PMProPort));
            var response = client.Execute(GetPasswordRequest(connection.PMProResourceID, connection.PMProAccountID, connection.PMProAuthToken));
            if (!response.IsSuccessful || string.IsNullOrEmpty(response.Content))
                return null;

            var operation = JObject.Parse(response.Content)["operation"];
            if (!string.Equals((string)operation?["result"]?["status"], "Success", StringComparison.OrdinalIgnoreCase))
                return null;

            return (string)operation["Details"]?["PASSWORD"];
        }
    }
}
