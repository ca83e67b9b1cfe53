/*
 * Request body for acquiring a CyberArk just-in-time token, serialized with Newtonsoft.Json so
 * that any property still at its declared default is left out of the JSON.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkJitAquireRequest
    {
        [DefaultValue(null), JsonProperty(PropertyName = "tokenParameters", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public CyberArkJitTokenParameters TokenParameters { get; set; }
        /// <summary>
        /// Starts empty to match DefaultValue(""), so an unset service is omitted instead of
        /// written as null.
        /// </summary>
        [DefaultValue(""), JsonProperty(PropertyName = "service", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Service { get; set; } = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "tokenResponseFormat", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string TokenResponseFormat { get; set; } = string.Empty;
        [DefaultValue(""), JsonProperty(PropertyName = "tokenType", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string TokenType { get; set; } = string.Empty;
    }
}
