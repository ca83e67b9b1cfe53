/*
 * Newtonsoft.Json data classes for a CyberArk bootstrap payload: its list of applications and the
 * signed-in user's info, with JSON keys mapped onto PascalCase properties.
 */
using Newtonsoft.Json;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkApplication
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("baseURL")]
        public string BaseUrl { get; set; }
        [JsonProperty("externalURL")]
        public string ExternalUrl { get; set; }
        [JsonProperty("nameURL")]
        public string NameUrl { get; set; }
        /// <summary>
        /// Default and External stay false when their keys are absent from the JSON.
        /// </summary>
        [JsonProperty("default")]
        public bool Default { get; set; }
        [JsonProperty("external")]
        public bool External { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }
    }

    public class CyberArkBootstrap
    {
        /// <summary>
        /// Null, not empty, when the payload has no "applications" key.
        /// </summary>
        [JsonProperty("applications")]
        public CyberArkApplication[] Applications { get; set; }
        [JsonProperty("userInfo")]
        public CyberArkUserInfo UserInfo { get; set; }
    }

    public class CyberArkUserInfo
    {
        [JsonProperty("username")]
        public string Username { get; set; }
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }
        /// <summary>
        /// Rights and Roles are plain string arrays, kept as sent.
        /// </summary>
        [JsonProperty("rights")]
        public string[] Rights { get; set; }
        [JsonProperty("roles")]
        public string[] Roles { get; set; }
    }
}
