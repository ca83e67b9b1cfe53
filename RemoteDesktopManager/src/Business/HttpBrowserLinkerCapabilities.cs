/*
 * Capability flags sent in browser-linker responses. DefaultValueHandling.Include makes
 * PrivateVaultSupported appear in the JSON even when false.
 */
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class HttpBrowserLinkerCapabilities
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool PrivateVaultSupported { get; set; }
    }
}
