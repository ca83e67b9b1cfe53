/*
 * Reply model for a browser-linker request. The constructor copies the request type string and
 * creates an empty Entries list and a default Capabilities object, so callers can add to them
 * without null checks. The other fields keep their defaults (Success false, Count 0) until set.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class HttpBrowserLinkerResponse
    {
        public HttpBrowserLinkerResponse(string request)
        {
            RequestType = request;
            Entries = new List<HttpBrowserLinkerResponseEntry>();
            Capabilities = new HttpBrowserLinkerCapabilities();
        }

        public string AppName { get; set; }
        public HttpBrowserLinkerCapabilities Capabilities { get; set; }
        /// <summary>
        /// Count is set on its own, and nothing here keeps it equal to Entries.Count.
        /// </summary>
        public int Count { get; set; }
        public List<HttpBrowserLinkerResponseEntry> Entries { get; set; }
        public string Error { get; set; }
        public string Id { get; set; }
        public string Message { get; set; }
        public string Nonce { get; set; }
        public string PublicKey { get; set; }
        public string RequestType { get; set; }
        public bool Success { get; set; }
        public string Verifier { get; set; }
        public string Version { get; set; }
    }
}
