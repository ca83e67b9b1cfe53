/*
 * Builds launch shortcuts for remote computers and fetches a team's computer list from the
 * vendor's web API. Both list methods first call the user-info endpoint with the API key as a
 * bearer token and read the team ID from the reply. They then post to the team's computers
 * endpoint on the host picked by the region, and each failure is logged and yields an empty array.
 * All requests go through one lazily created static HttpClient, whose Authorization header is set
 * per call and so carries the most recent key. GenerateFile works only from the connection's
 * add-on fields and writes a .url file to the temp directory.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Daldevel.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RemoteDesktopManager.AddOn
{
    public class SplashtopManager
    {
        /// <summary>
        /// The default region's address; the request templates below carry the host themselves,
        /// with the region's top-level domain.
        /// </summary>
        private const string BASE_ADDRESS = "https://webapi.splashtop.com";

        /// <summary>
        /// Takes the team ID as {0} and the region's top-level domain ("com" or "eu") as {1}.
        /// </summary>
        private const string GET_COMPUTERS_API = "https://webapi.splashtop.{1}/api/open/v1/teams/{0}/computers/";

        /// <summary>
        /// Takes the region's top-level domain as {0}; the reply carries the team ID that the
        /// computer list needs.
        /// </summary>
        private const string GET_USER_INFO_API = "https://webapi.splashtop.{0}/api/open/v1/users/basic_info";

        /// <summary>
        /// Takes the account as {0} and the computer UUID as {1}, so account=bob gives
        /// "account=bob".
        /// </summary>
        private const string PROTOCOL_HANDLER = "st-business://com.splashtop.business/?account={0}&uuid={1}";

        /// <summary>
        /// Used when the connection has a MAC address, which is passed as {1} without separators.
        /// </summary>
        private const string PROTOCOL_HANDLER_LEGACY = "st-business://com.splashtop.business/?account={0}&mac={1}";

        /// <summary>
        /// Shared by every call and created on first use by the property below.
        /// </summary>
        private static HttpClient httpClient;

        /// <summary>
        /// Creates the client on first read and hands back the same instance on every later read.
        /// </summary>
        private static HttpClient HttpClient
        {
            get
            {
                if (httpClient != null)
                {
                    return httpClient;
                }

                httpClient = new HttpClient();
                httpClient.BaseAddress = new Uri(BASE_ADDRESS);

                return httpClient;
            }
        }

        /// <summary>
        /// Writes an Internet Shortcut file whose URL is the launch link and returns its path. It
        /// returns an empty string when the connection or its add-on is null or when writing fails.
        /// The file name is the user name joined to the MAC or UUID, so the same pair writes over
        /// the same file each time.
        /// </summary>
        public static string GenerateFile(Connection connection)
        {
            if (connection?.AddOn == null)
            {
                return string.Empty;
            }

            string completePath = FileManager.TempDirectory;
            string username = connection.AddOn.UserName;
            // Both fields default to empty when absent; IsLegacy decides which one is used.
            string macAddress = connection.AddOn.GetStringField("MacAddress", string.Empty);
            string uuid = connection.AddOn.GetStringField("ComputerUuid", string.Empty);

            try
            {
                string hubLauncherContent;
                if (IsLegacy(connection))
                {
                    // Strips both separator styles, so AA-BB-CC-DD-EE-FF and AA:BB:CC:DD:EE:FF
                    // both become AABBCCDDEEFF in the link and in the file name.
                    macAddress = macAddress.Replace("-", string.Empty).Replace(":", string.Empty);
                    hubLauncherContent = String.Format(PROTOCOL_HANDLER_LEGACY, username, macAddress);
                    completePath = $"{completePath}\\{username}{macAddress}.url";
                }
                else
                {
                    hubLauncherContent = String.Format(PROTOCOL_HANDLER, username, uuid);
                    completePath = $"{completePath}\\{username}{uuid}.url";
                }

                // The two lines form the minimal .url layout: the section header, then URL=
                // followed by the launch link.
                using (StreamWriter sw = new StreamWriter(completePath))
                {
                    sw.WriteLine("[InternetShortcut]");
                    sw.WriteLine("URL=" + hubLauncherContent);
                    sw.Flush();
                    sw.Close();
                    return completePath;
                }
            }
            catch (Exception e)
            {
                // Any I/O error is logged and the method falls through to return an empty string.
                LogManager.LogDebug(e, false, true);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the team's computers without online state, each left offline by the constructor
        /// default. A missing key, a non-OK status, an empty body, error text or a missing team ID
        /// stops the call with an empty array.
        /// </summary>
        public static SplashtopComputer[] GetComputers(string apiKey, SplashtopRegion region = SplashtopRegion.Default)
        {
            if (string.IsNullOrEmpty(apiKey))
            {
                LogManager.LogDebug("Splashtop::No API key", DebugLevel.Warning);
                return Array.Empty<SplashtopComputer>();
            }

            // Set on the shared client, so the key stays on every later request until another call
            // replaces it.
            HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
            // Europe selects the eu host; every other region, including Default, uses com.
            string regionUrl = region == SplashtopRegion.Europe ? "eu" : "com";
            // Blocks on .Result; the region string picks the host.
            var requestUserInfo = HttpClient.GetAsync(String.Format(GET_USER_INFO_API, regionUrl)).Result;
            if (requestUserInfo.StatusCode != System.Net.HttpStatusCode.OK)
            {
                LogManager.LogDebug($"Splashtop::GetUserInfo error code {requestUserInfo.StatusCode}", DebugLevel.Warning);
                return Array.Empty<SplashtopComputer>();
            }

            string responseUserInfo = requestUserInfo.Content.ReadAsStringAsync().Result;
            if (string.IsNullOrEmpty(responseUserInfo))
            {
                LogManager.LogDebug($"Splashtop::No user info", DebugLevel.Warning);
                return Array.Empty<SplashtopComputer>();
            }

            // JObject.Parse throws on a body that is not a JSON object, and nothing here catches
            // it, so the exception reaches the caller.
            var jsonUserInfo = JObject.Parse(responseUserInfo);
            if (jsonUserInfo["data"] == null)
            {
                LogManager.LogDebug($"Splashtop::No data", DebugLevel.Warning);
                return Array.Empty<SplashtopComputer>();
            }


            // A non-empty data.error string stops the call even though the HTTP status was OK.
            var errorUserInfo = jsonUserInfo["data"]["error"]?.Value<string>();
            if (errorUserInfo != null && !string.IsNullOrEmpty(errorUserInfo))
            {
                LogManager.LogDebug($"Splashtop::{errorUserInfo}", DebugLevel.Warning);
                return Array.Empty<SplashtopComputer>();
            }

            // Each ?. step yields null when its level is absent, so a reply without
            // data.scopes.team_computers.stb_team_id ends here.
            var teamID = jsonUserInfo["data"]["scopes"]?["team_computers"]?["stb_team_id"]?.Value<string>();
            if (teamID == null)
            {
                LogManager.LogDebug($"Splashtop::Team ID not found", DebugLevel.Warning);
                return Array.Empty<SplashtopComputer>();
            }

            regionUrl = region == SplashtopRegion.Europe ? "eu" : "com";
            // Posts with no body, so the request sends no online_status filter.
            var requestComputer = HttpClient.PostAsync(String.Format(GET_COMPUTERS_API, teamID, regionUrl), null).Result;
            if (requestComputer.StatusCode != System.Net.HttpStatusCode.OK)
            {
                LogManager.LogDebug($"Splashtop::GetComputers error code {requestComputer.StatusCode}", DebugLevel.Warning);
                return Array.Empty<SplashtopComputer>();
            }

            string responseComputers = requestComputer.Content.ReadAsStringAsync().Result;
            if (string.IsNullOrEmpty(responseComputers))
            {
                LogManager.LogDebug($"Splashtop::Computers not found", DebugLevel.Warning);
                return Array.Empty<SplashtopComputer>();
            }

            // The as cast gives null when data is absent or is not an array, and that case is
            // logged as a parse error.
            JArray jsonComputers = JObject.Parse(responseComputers)["data"] as JArray;
            if (jsonComputers == null)
            {
                LogManager.LogDebug($"Splashtop::Error while parsing computers data", DebugLevel.Warning);
                return Array.Empty<SplashtopComputer>();
            }

            // Each entry needs name, uuid and host_name. An entry that lacks any of them is logged
            // and yields null, and those nulls go to FilterOutNull before the array is built. The
            // checks run in that order, so only the first missing field is logged.
            return jsonComputers.Select(c =>
            {
                var name = c["name"]?.Value<string>();
                if (name == null)
                {
                    LogManager.LogDebug($"Splashtop::Computer name not found", DebugLevel.Warning);
                    return null;
                }

                var uuid = c["uuid"]?.Value<string>();
                if (uuid == null)
                {
                    LogManager.LogDebug($"Splashtop::Computer Uuid not found", DebugLevel.Warning);
                    return null;
                }

                var host = c["host_name"]?.Value<string>();
                if (host == null)
                {
                    LogManager.LogDebug($"Splashtop::Computer host not found", DebugLevel.Warning);
                    return null;
                }   

                return new SplashtopComputer(uuid, name, host);
            }).FilterOutNull().ToArray();
        }

        /// <summary>
        /// Runs the same user-info steps as GetComputers, but builds the list from two filtered
        /// requests, offline (0) then online (1). Each computer takes its status from the request
        /// that returned it.
        /// </summary>
        public static SplashtopComputer[] GetComputersWithOnlineStatus(string apiKey, SplashtopRegion region = SplashtopRegion.Default)
        {
            if (string.IsNullOrEmpty(apiKey))
            {
                LogManager.LogDebug("Splashtop::No API key", DebugLevel.Warning);
                return Array.Empty<SplashtopComputer>();
            }

            HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
            string regionUrl = region == SplashtopRegion.Europe ? "eu" : "com";
            var requestUserInfo = HttpClient.GetAsync(String.Format(GET_USER_INFO_API, regionUrl)).Result;
            if (requestUserInfo.StatusCode != System.Net.HttpStatusCode.OK)
            {
                LogManager.LogDebug($"Splashtop::GetUserInfo error code {requestUserInfo.StatusCode}", DebugLevel.Warning);
                return Array.Empty<SplashtopComputer>();
            }

            string responseUserInfo = requestUserInfo.Content.ReadAsStringAsync().Result;
            if (string.IsNullOrEmpty(responseUserInfo))
            {
                LogManager.LogDebug($"Splashtop::No user info", DebugLevel.Warning);
                return Array.Empty<SplashtopComputer>();
            }

            var jsonUserInfo = JObject.Parse(responseUserInfo);
            if (jsonUserInfo["data"] == null)
            {
                LogManager.LogDebug($"Splashtop::No data", DebugLevel.Warning);
                return Array.Empty<SplashtopComputer>();
            }


            var errorUserInfo = jsonUserInfo["data"]["error"]?.Value<string>();
            if (errorUserInfo != null && !string.IsNullOrEmpty(errorUserInfo))
            {
                LogManager.LogDebug($"Splashtop::{errorUserInfo}", DebugLevel.Warning);
                return Array.Empty<SplashtopComputer>();
            }

            var teamID = jsonUserInfo["data"]["scopes"]?["team_computers"]?["stb_team_id"]?.Value<string>();
            if (teamID == null)
            {
                LogManager.LogDebug($"Splashtop::Team ID not found", DebugLevel.Warning);
                return Array.Empty<SplashtopComputer>();
            }

            var computerList = new System.Collections.Generic.List<SplashtopComputer>();
            // A failed fetch returns null and adds nothing, so if one request fails the result
            // holds only the other status group, for example only the online computers.
            computerList.AddRange(FetchComputersFromSpecifiedStatus(teamID, 0, region) ?? Enumerable.Empty<SplashtopComputer>());
            computerList.AddRange(FetchComputersFromSpecifiedStatus(teamID, 1, region) ?? Enumerable.Empty<SplashtopComputer>());
            return computerList.ToArray();
        }

        /// <summary>
        /// Posts online_status as a form field and marks every returned computer online only when
        /// status is 1. It returns null on any failure, and the caller replaces that null with an
        /// empty sequence.
        /// </summary>
        private static System.Collections.Generic.List<SplashtopComputer> FetchComputersFromSpecifiedStatus(string teamID, int status, SplashtopRegion region)
        {
            // Form-encoded body; for example, status 1 sends online_status=1.
            FormUrlEncodedContent appContent = new FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string>
            {
                { "online_status", status.ToString() }
            });

            string regionUrl = region == SplashtopRegion.Europe ? "eu" : "com";
            var requestComputer = HttpClient.PostAsync(String.Format(GET_COMPUTERS_API, teamID, regionUrl), appContent).Result;
            if (requestComputer.StatusCode != System.Net.HttpStatusCode.OK)
            {
                LogManager.LogDebug($"Splashtop::GetComputers error code {requestComputer.StatusCode}", DebugLevel.Warning);
                return null;
            }

            string responseComputers = requestComputer.Content.ReadAsStringAsync().Result;
            if (string.IsNullOrEmpty(responseComputers))
            {
                LogManager.LogDebug($"Splashtop::Computers not found", DebugLevel.Warning);
                return null;
            }

            JArray jsonComputers = JObject.Parse(responseComputers)["data"] as JArray;
            if (jsonComputers == null)
            {
                LogManager.LogDebug($"Splashtop::Error while parsing computers data", DebugLevel.Warning);
                return null;
            }

            // Uses the same per-entry checks as GetComputers, and status == 1 becomes the
            // computer's OnlineStatus.
            return jsonComputers.Select(c =>
            {
                var name = c["name"]?.Value<string>();
                if (name == null)
                {
                    LogManager.LogDebug($"Splashtop::Computer name not found", DebugLevel.Warning);
                    return null;
                }

                var uuid = c["uuid"]?.Value<string>();
                if (uuid == null)
                {
                    LogManager.LogDebug($"Splashtop::Computer Uuid not found", DebugLevel.Warning);
                    return null;
                }

                var host = c["host_name"]?.Value<string>();
                if (host == null)
                {
                    LogManager.LogDebug($"Splashtop::Computer host not found", DebugLevel.Warning);
                    return null;
                }

                return new SplashtopComputer(uuid, name, host, status == 1);
            }).FilterOutNull().ToList();
        }

        /// <summary>
        /// Needs a non-null AddOn, which GenerateFile checks first. A non-empty MacAddress makes
        /// the connection legacy even when ComputerUuid is also set, so the MAC-based link is used.
        /// </summary>
        private static bool IsLegacy(Connection connection)
        {
            return !string.IsNullOrEmpty(connection.AddOn.GetStringField("MacAddress", string.Empty));
        }
    }
}
