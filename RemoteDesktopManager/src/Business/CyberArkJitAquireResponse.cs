/*
 * Newtonsoft.Json shape of a CyberArk just-in-time token response: a token object with "text" and
 * "token" fields, plus metadata naming a username and a service.
 */
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkJitAquireResponse
    {
        [JsonProperty("token")]
        public CyberArkJitToken Token { get; set; }
        [JsonProperty("metadata")]
        public CyberArkJitMetadata Metadata { get; set; }
    }

    public class CyberArkJitMetadata
    { 
        [JsonProperty("username")]
        public string Username { get; set; }
        [JsonProperty("service")]
        public string Service { get; set; }
    }

    public class CyberArkJitToken
    {
        [JsonProperty("text")]
        public string Text { get; set; }
        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
