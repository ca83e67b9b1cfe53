/*
 * Keeps a process-wide, in-memory list of HttpBrowserLinkerInfo entries keyed by Guid, where
 * reading an entry also removes it, so each entry can be fetched at most once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public static class HttpBrowserLinkerInfoManager
    {
        private static List<HttpBrowserLinkerInfo> httpBrowserLinkerInfos { get; set; }
        /// <summary>
        /// Creates the backing list on first access, so callers never get null.
        /// </summary>
        private static List<HttpBrowserLinkerInfo> HttpBrowserLinkerInfos
        {
            get
            {
                if (httpBrowserLinkerInfos == null)
                {
                    httpBrowserLinkerInfos = new List<HttpBrowserLinkerInfo>();
                }
                return httpBrowserLinkerInfos;
            }
        }

        public static void AddHttpBrowserLinkerInfo(HttpBrowserLinkerInfo httpBrowserLinkerInfo)
        {
            HttpBrowserLinkerInfos.Add(httpBrowserLinkerInfo);
        }

        public static void DeleteHttpBrowserLinkerInfo(Guid id)
        {
            // Removes every entry with this id; an unknown id changes nothing.
            HttpBrowserLinkerInfos.RemoveAll(s => s.Id == id);
        }

        public static HttpBrowserLinkerInfo GetHttpBrowserLinkerInfo(Guid id)
        {
            // Null when no id matches; with duplicate ids the first is returned, but the delete
            // below removes all of them.
            var result = HttpBrowserLinkerInfos.FirstOrDefault(i => i.Id == id);
            DeleteHttpBrowserLinkerInfo(id);
            return result;
        }
    }
}
