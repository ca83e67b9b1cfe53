using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class HuduManager
    {
        private static readonly CookieContainer cookieContainer = new CookieContainer();

        /// <summary>
        /// Fetches every page by recursion into the same list; a failure part way is logged and
        /// returns the companies gathered so far.
        /// </summary>
        public static List<HuduCompany> GetCompanies(string server, string apiKey, List<HuduCompany> huduCompanies = null, int pageNumber = 1)
        {
            if (huduCompanies == null)
            {
                huduCompanies = new List<HuduCompany>();
            }

            server = EnsureServerUrlIsClean(server);

            var request = CreateBasicWebRequest(server + "/api/v1/companies?page=" + pageNumber + "&page_size=1000", apiKey);
            if (request == null)
            {
                return huduCompanies;
            }

            try
            {
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)request.GetResponse())
                using (StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream()))
                {
                    JObject responseJson = JObject.Parse(streamReader.ReadToEnd());

                    // Stops without counting when the key is missing; a present but empty array
                    // yields no companies and no further page.
                    if (responseJson["companies"] is null)
                    {
                        return huduCompanies; // No companies found
                    }

                    foreach (var company in responseJson["companies"])
                    {
                        if (company["id"] != null && company["name"] != null)
                        {
                            var parsedCompany = new HuduCompany()
                            {
                                Name = company["name"].ToString(),
                                ID = company["id"].ToString(),
                                ParentID = company["parent_company_id"]?.ToString()
                            };

                            huduCompanies.Add(parsedCompany);
                        }
                    }

                    // Three possibilities, either:
                    // 1) No results are returned by the API
                    // 2) 1000 results are returned, wich is the max that the API allows us to bring
                    // 3) Less that 1000 results are returned, wich indicates the last page of results
                    if (responseJson["companies"].Count() == 1000)
                    {
                        // The recursion adds to the same list, so its return value is not needed.
                        GetCompanies(server, apiKey, huduCompanies, pageNumber + 1);
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }

            return huduCompanies;
        }

        public static bool GetPassword(string server, string apiKey, HuduCredential huduCredential)
        {
            server = EnsureServerUrlIsClean(server);

            var request = CreateBasicWebRequest(server + "/api/v1/asset_passwords/" + huduCredential.ID, apiKey);
            if (request == null)
            {
                return false;
            }

            try
            {
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)request.GetResponse())
                using (StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream()))
                {
                    JObject responseJson = JObject.Parse(streamReader.ReadToEnd());

                    // Both username and password must be present; otherwise the credential is left
                    // unchanged and false is returned.
                    if (responseJson["asset_password"]?["username"] == null || responseJson["asset_password"]["password"] == null)
                    {
                        return false; // Password not found
                    }

                    huduCredential.Username = responseJson["asset_password"]["username"].ToString();
                    huduCredential.Password = responseJson["asset_password"]["password"].ToString();
                }
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fetches a list of asset passwords from the Hudu API.
        /// </summary>
        /// <param name="server">The URL of the Hudu server.</param>
        /// <param name="apiKey">The API key for accessing the Hudu API.</param>
        /// <param name="companyID">The ID of the company to filter passwords by (optional).</param>
        /// <param name="page">The page number of the results to fetch (default is 1).</param>
        /// <param name="huduCredentials">A list to store the fetched passwords (optional).</param>
        /// <returns>A list of HuduCredential objects representing the fetched passwords.</returns>
        public static List<HuduCredential> GetPasswords(string server, string apiKey, string companyID, int page = 1, List<HuduCredential> huduCredentials = null)
        {
            if (huduCredentials == null)
            {
                huduCredentials = new List<HuduCredential>();
            }

            server = EnsureServerUrlIsClean(server);

            // A CompanyID is not required if all passwords are needed
            // 1000 is the max that the API allows us to bring 
            var queryString = string.IsNullOrEmpty(companyID) ?
                $"{server}/api/v1/asset_passwords?page={page}&page_size=1000" :
                $"{server}/api/v1/asset_passwords?company_id={companyID}&page={page}&page_size=1000";

            var request = CreateBasicWebRequest(queryString, apiKey);
            if (request == null)
            {
                return huduCredentials;
            }

            try
            {
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)request.GetResponse())
                using (StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream()))
                {
                    JObject responseJson = JObject.Parse(streamReader.ReadToEnd());

                    // An empty page also ends paging here, so an exact multiple of 1000 items ends
                    // with one extra empty request.
                    if (responseJson["asset_passwords"] == null || !responseJson["asset_passwords"].Any())
                    {
                        return huduCredentials; // No assets/passwords found
                    }

                    foreach (var asset in responseJson["asset_passwords"])
                    {
                        // Entries missing id, name or company_id are dropped silently and do not
                        // stop paging, since the count below uses the raw array.
                        if (asset["id"] != null && asset["name"] != null && asset["company_id"] != null)
                        {
                            var parsedCredential = new HuduCredential
                            {
                                CompanyID = asset["company_id"].ToString(),
                                Name = asset["name"].ToString(),
                                ID = asset["id"].ToString()
                            };

                            huduCredentials.Add(parsedCredential);
                        }
                    }

                    // Three possibilities, either:
                    // 1) No results are returned by the API
                    // 2) 1000 results are returned, wich is the max that the API allows us to bring
                    // 3) Less that 1000 results are returned, wich indicates the last page of results
                    if (responseJson["asset_passwords"].Count() == 1000)
                    {
                        huduCredentials = GetPasswords(server, apiKey, companyID, page + 1, huduCredentials);
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }

            return huduCredentials;
        }

        /// <summary>
        /// All requests share one static cookie container, so cookies set by the server persist
        /// across calls and servers for the process lifetime.
        /// </summary>
        private static HttpWebRequest CreateBasicWebRequest(string requestURL, string apiKey)
        {
            try
            {
                var webRequest = (HttpWebRequest)WebRequest.Create(requestURL);

                webRequest.Accept = "application/json";
                webRequest.ContentType = "application/json";

                webRequest.Headers.Add("x-api-key", apiKey);
                webRequest.CookieContainer = cookieContainer;

                return webRequest;
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                return null;
            }
        }

        private static string EnsureServerUrlIsClean(string server)
        {
            return server.Trim(' ').TrimEnd('/');
        }
    }
}
