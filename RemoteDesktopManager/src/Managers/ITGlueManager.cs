using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Reads passwords from IT Glue through its REST API (JSON:API documents, the key in the x-api-key header).
    /// </summary>
    public static class ITGlueManager
    {
        private const string ApiUrl = "https://api.itglue.com";

        /// <summary>
        /// Fills the user name and password of <paramref name="credential"/> (found by its ID in the organization);
        /// false when the entry can't be read. ITGlueRegion names a single region, the API's default host.
        /// </summary>
        public static bool GetPassword(string apiKey, string organizationID, ITGlueCredential credential, ITGlueRegion region)
        {
            if (credential == null || string.IsNullOrEmpty(apiKey) || string.IsNullOrEmpty(organizationID) || string.IsNullOrEmpty(credential.ID))
            {
                return false;
            }

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(ApiUrl + "/organizations/" + Uri.EscapeDataString(organizationID) +
                    "/relationships/passwords/" + Uri.EscapeDataString(credential.ID) + "?show_password=true");
                request.Headers.Add("x-api-key", apiKey);
                request.Accept = "application/vnd.api+json";

                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var attributes = JObject.Parse(reader.ReadToEnd())["data"]?["attributes"];
                    if (attributes == null)
                    {
                        return false;
                    }

                    credential.Username = attributes["username"]?.ToString();
                    credential.Password = attributes["password"]?.ToString();
                    return true;
                }
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                return false;
            }
        }

        /// <summary>
        /// The organization's passwords, without their values (GetPassword reads one); a failed request throws.
        /// </summary>
        public static List<ITGlueCredential> GetPasswords(string apiKey, string organizationID, ITGlueRegion region)
        {
            var data = GetData(apiKey, "/organizations/" + Uri.EscapeDataString(organizationID) + "/relationships/passwords");
            return data.Select(d => new ITGlueCredential(d["attributes"]?["name"]?.ToString(), d["attributes"]?["username"]?.ToString(), null,
                d["attributes"]?["organization-name"]?.ToString(), d["id"]?.ToString())).ToList();
        }

        /// <summary>
        /// The organizations the key can read; a failed request throws.
        /// </summary>
        public static List<ITGlueOrganization> GetOrganizations(string apiKey, ITGlueRegion region)
        {
            return GetData(apiKey, "/organizations").Select(d => new ITGlueOrganization { ID = d["id"]?.ToString(), Name = d["attributes"]?["name"]?.ToString() }).ToList();
        }

        private static IEnumerable<JToken> GetData(string apiKey, string path)
        {
            var request = (HttpWebRequest)WebRequest.Create(ApiUrl + path + "?page[size]=1000");
            request.Headers.Add("x-api-key", apiKey);
            request.Accept = "application/vnd.api+json";

            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return (JObject.Parse(reader.ReadToEnd())["data"] as JArray)?.ToArray() ?? Array.Empty<JToken>();
            }
        }
    }
}
