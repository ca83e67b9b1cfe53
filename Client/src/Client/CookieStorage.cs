/*
 * Keeps an in-memory cookie jar for web requests in two three-level maps, keyed by domain, then
 * path, then cookie name. SetCookie is the only way cookies enter. Response headers, loaded lists
 * and cookies read from a page script's cookie string all pass through it, and it sends domains
 * that start with a dot to one map and all others to the other. GetCookies reads both maps for a
 * URL, and HandleCookiesInRequest writes the result into a request's headers. Domain keys are
 * lowercased, so lookups lowercase the host too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.NativeHelper;
using Foundation;

namespace Client
{
    public class CookieStorage
    {
        /// <summary>
        /// Cookies whose domain starts with a dot, keyed by that dotted domain. GetCookies matches
        /// them for the domain itself and for its subdomains.
        /// </summary>
        readonly DomainStorage domainGlobalCookies = new DomainStorage();
        /// <summary>
        /// Cookies whose domain has no leading dot, keyed by the exact host.
        /// </summary>
        readonly DomainStorage subdomainCookies = new DomainStorage();

        public CookieStorage()
        {
        }

        /// <summary>
        /// Runs three lookups. For host app.example.com it checks .app.example.com and .example.com
        /// in the dotted map, then app.example.com in the exact-host map. A host like example.com
        /// checks .example.com and .com.
        /// </summary>
        public NSHttpCookie[] GetCookies(NSUrl url)
        {
            var cookies = new List<NSHttpCookie>();

            var cookiePath = url.Path;
            var requestDomain = url.Host?.ToLower() ?? String.Empty;

            // With no host, only the exact-host map is searched, under the empty key.
            if (!String.IsNullOrEmpty(requestDomain))
            {
                cookies.AddRange(FindCookies(cookiePath, "." + requestDomain, domainGlobalCookies));
            }

            // Cutting at the first dot keeps the dot, so the key matches the dotted map as it is.
            var firstIndexDot = requestDomain.IndexOf(".");

            if (firstIndexDot >= 0)
            {
                var domain = requestDomain.Substring(firstIndexDot);
                cookies.AddRange(FindCookies(cookiePath, domain, domainGlobalCookies));
            }

            cookies.AddRange(FindCookies(cookiePath, requestDomain, subdomainCookies));

            return cookies.ToArray();
        }

        public void HandleCookiesInRequest(NSMutableUrlRequest request)
        {
            if (request == null)
            {
                return;
            }

            var url = request.Url;
            var cookies = GetCookies(url);
            var headers = NSHttpCookie.RequestHeaderFieldsWithCookies(cookies);

            foreach (var kvp in headers)
            {
                if (kvp.Key is NSString hFieldName)
                {
                    // setValue:forHTTPHeaderField: replaces any value already set for that header.
                    request.PerformSelector(new ObjCRuntime.Selector("setValue:forHTTPHeaderField:"), kvp.Value, hFieldName);
                }
            }
        }

        public void HandleCookiesInResponse(NSHttpUrlResponse response)
        {
            if (response == null)
            {
                return;
            }

            var url = response.Url;
            // Expired cookies in the response remove stored cookies of the same domain, path and
            // name through SetCookie.
            var cookies = NSHttpCookie.CookiesWithResponseHeaderFields(response.AllHeaderFields, url);
            LoadCookies(cookies);
        }

        public void HandleWebScriptCookies(string javascriptCookiesString, string urlString)
        {
            if (String.IsNullOrEmpty(javascriptCookiesString))
            {
                return;
            }

            // These are the strings a script returns for a missing value, and they are treated as
            // no cookies.
            if (javascriptCookiesString == "undefined" || javascriptCookiesString == "null")
            {
                return;
            }

            var url = NSUrl.FromString(urlString);

            if (url == null)
            {
                return;
            }

            var requestDomain = url.Host;

            if (String.IsNullOrEmpty(requestDomain))
            {
                return;
            }

            // Expects a page's cookie string in the form name=value; name=value.
            var javascriptCookies = javascriptCookiesString.Split(";", StringSplitOptions.None);
            var dict = new Dictionary<String, String>();

            foreach (var javascriptCookie in javascriptCookies)
            {
                var components = javascriptCookie.Split("=");

                // Pieces that split into anything other than two parts are skipped, so a value
                // that contains = is dropped.
                if (components.Length == 2)
                {
                    var name = TrimWhiteSpaces(components[0]);
                    var value = TrimWhiteSpaces(components[1]);

                    // When a name repeats, the later value overwrites the earlier one.
                    if (name.Length > 0 && value.Length > 0)
                    {
                        if (!dict.TryAdd(name, value))
                        {
                            dict[name] = value;
                        }
                    }
                }
            }

            // Sets the expiry five years ahead: 60*60*24*365.25*5 = 157,788,000 seconds. Script
            // cookies carry no expiry, so both updated and new cookies get this date.
            var date = NSDate.FromTimeIntervalSinceNow(60 * 60 * 24 * 365.25 * 5);
            var cookies = GetCookies(url);

            foreach (var cookie in cookies)
            {
                var name = cookie.Name;

                if (dict.TryGetValue(name, out var newValue))
                {
                    if (newValue != cookie.Value)
                    {
                        var dictionary = NSMutableDictionary.FromDictionary(cookie.Properties);
                        dictionary[NSHttpCookie.KeyValue] = new NSString(newValue);
                        dictionary[NSHttpCookie.KeyExpires] = date;
                        var newCookie = NSHttpCookie.CookieFromProperties(dictionary);
                        SetCookie(newCookie);
                    }
                    
                    // A known name leaves dict whether or not its value changed, so only names not
                    // already stored for this URL are created below.
                    dict.Remove(name);
                }
            }

            if (dict.Count > 0)
            {
                var domain = requestDomain;
                var arrDomain = requestDomain.Split(".", StringSplitOptions.None);

                // Hosts with more than two labels lose the first label. For example,
                // a.b.example.com becomes .b.example.com and goes to the dotted map, while
                // example.com stays as it is and goes to the exact-host map.
                if (arrDomain.Length > 2)
                {
                    var newDomain = String.Empty;
                    
                    for (int i = 1; i < arrDomain.Length; i++)
                    {
                        newDomain = newDomain + "." + arrDomain[i];
                    }

                    domain = newDomain;
                }

                // New cookies apply to every path on the domain.
                var path = "/";

                foreach (var kvp in dict)
                {
                    var properties = new NSMutableDictionary();
                    properties[NSHttpCookie.KeyDomain] = new NSString(domain);
                    properties[NSHttpCookie.KeyPath] = new NSString(path);
                    properties[NSHttpCookie.KeyExpires] = date;
                    properties[NSHttpCookie.KeyName] = new NSString(kvp.Key);
                    properties[NSHttpCookie.KeyValue] = new NSString(kvp.Value);

                    var cookie = NSHttpCookie.CookieFromProperties(properties);
                    SetCookie(cookie);
                }
            }
        }

        public void LoadCookies(IEnumerable<NSHttpCookie> cookies)
        {
            foreach (var cookie in cookies)
            {
                SetCookie(cookie);
            }
        }

        public void RemoveCookiesNamed(string cookieName)
        {
            RemoveCookiesInStorage(cookieName, domainGlobalCookies);
            RemoveCookiesInStorage(cookieName, subdomainCookies);
        }

        /// <summary>
        /// Adds or replaces a cookie, or removes it when its expiry date has already passed. A
        /// cookie with no expiry date is kept.
        /// </summary>
        public void SetCookie(NSHttpCookie cookie)
        {
            var requestDomain = cookie.Domain?.ToLower();
            var cookiePath = cookie.Path;
            var cookieName = cookie.Name;

            var domainStorage = requestDomain.StartsWith(".") ? domainGlobalCookies : subdomainCookies;

            if (!domainStorage.TryGetValue(requestDomain, out var pathStorage))
            {
                pathStorage = new PathStorage();
                domainStorage.Add(requestDomain, pathStorage);
            }

            if (!pathStorage.TryGetValue(cookiePath, out var nameStorage))
            {
                nameStorage = new NameStorage();
                pathStorage.Add(cookiePath, nameStorage);
            }

            // A negative SecondsSinceNow means the date is in the past. Removing the cookie leaves
            // the empty path and name levels in place.
            if (cookie.ExpiresDate != null && cookie.ExpiresDate.SecondsSinceNow < 0)
            {
                if (nameStorage.ContainsKey(cookieName))
                {
                    nameStorage.Remove(cookieName);
                }
            }
            else
            {
                // A cookie with the same domain, path and name replaces the stored one.
                if (!nameStorage.TryAdd(cookieName, cookie))
                {
                    nameStorage[cookieName] = cookie;
                }
            }
        }

        #region PRIVATE

        class DomainStorage : Dictionary<String, PathStorage>
        {
        }

        class PathStorage : Dictionary<String, NameStorage>
        {
        }

        class NameStorage : Dictionary<String, NSHttpCookie>
        {
        }

        /// <summary>
        /// Returns an empty array when the domain key is absent. Path matching is a plain prefix
        /// test, so a stored /app also matches /apps, and cookies stored under / match every path.
        /// </summary>
        static NSHttpCookie[] FindCookies(string cookiePath, string domainKey, DomainStorage domainStorage)
        {
            var cookies = new List<NSHttpCookie>();

            if (domainStorage.TryGetValue(domainKey, out var stDomain))
            {
                foreach (var stPath in stDomain)
                {
                    if (stPath.Key == "/" || cookiePath.StartsWith(stPath.Key))
                    {
                        cookies.AddRange(stPath.Value.Values);
                    }
                }
            }

            return cookies.ToArray();
        }

        /// <summary>
        /// Removes the name under every domain and path, and leaves the emptied levels in place.
        /// </summary>
        static void RemoveCookiesInStorage(String cookieName, DomainStorage domainStorage)
        {
            foreach (var stDomain in domainStorage)
            {
                foreach (var stPath in stDomain.Value)
                {
                    if (stPath.Value.ContainsKey(cookieName))
                    {
                        stPath.Value.Remove(cookieName);
                    }
                }
            }
        }

        /// <summary>
        /// Strips every whitespace character, not just those at the ends, so " a b " becomes "ab".
        /// </summary>
        static string TrimWhiteSpaces(string value)
        {
            return value is null ? null : new string(value.Where(c => !Char.IsWhiteSpace(c)).ToArray());
        }

        #endregion
    }
}
