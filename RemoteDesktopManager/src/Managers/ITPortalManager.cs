/*
 * Queries an IT portal's REST API over HTTP. GetAccounts lists the accounts for a host and builds
 * ITPortalCredential entries stamped with that host. GetCredentials later uses an entry's Host and
 * AccountID to fill in its Username and Password. Both build requests through
 * CreateBasicWebRequest, which sends the API key as the authorization header and attaches one
 * static cookie container. Failures are logged and returned as null or false rather than thrown.
 */
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ITPortalManager
    {
        /// <summary>
        /// Every request shares this container, so cookies set by any response are sent on later
        /// calls to the same host for the life of the process.
        /// </summary>
        private static readonly CookieContainer cookieContainer = new();

        private const string GET_ACCOUNTS = "{0}/api/2.0/accounts/";
        private const string GET_CREDENTIALS = "{0}/api/2.0/accounts/{1}/credentials/";
        
        public static List<ITPortalCredential> GetAccounts(string apiKey, string host)
        {
            var httpWebRequest = CreateBasicWebRequest(string.Format(GET_ACCOUNTS, host), apiKey);
            try
            {
                using var webResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using var streamReader = new StreamReader(webResponse.GetResponseStream());
                if (!JsonManager.TryParse(streamReader.ReadToEnd(), out var value))
                    return null;

                // If data or results is missing, the null-conditionals return null. A results
                // value that is not an array makes the cast throw, and the catch also turns that
                // into null.
                return ((JArray)value["data"]?["results"])?
                    .Select(result => new ITPortalCredential
                    {
                        AccountID = result["id"]?.Value<string>(),
                        AccountName = result["name"]?.Value<string>(),
                        CompanyName = result["company"]?["name"]?.Value<string>(),
                        Host = host
                    })
                    .ToList();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
            }

            return null;
        }

        public static bool GetCredentials(string apiKey, ITPortalCredential itPortalCredential)
        {
            var httpWebRequest = CreateBasicWebRequest(string.Format(GET_CREDENTIALS, itPortalCredential.Host, itPortalCredential.AccountID), apiKey);
            try
            {
                using var webResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using var streamReader = new StreamReader(webResponse.GetResponseStream());
                if (!JsonManager.TryParse(streamReader.ReadToEnd(), out var credentialInfo))
                    return false;
                itPortalCredential.Username = credentialInfo["username"]?.ToString();
                itPortalCredential.Password = credentialInfo["password"]?.ToString();

            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
                return false;
            }
            return true;
        }
        
        private static HttpWebRequest CreateBasicWebRequest(string requestURL, string apiKey)
        {
            var request = (HttpWebRequest)WebRequest.Create(requestURL);
            request.ContentType = "application/json";

            //headers
            request.Headers.Add("authorization", apiKey);
            
            //cookies
            request.CookieContainer = cookieContainer;

            return request;
        }
    }
}
