using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Daldevel.RemoteDesktopManager.Business.LucidAuthentication
{
    public class DeviceAuthenticationResult
    {
    
        [JsonProperty("device_code")]
        public string DeviceCode { get; set; }

        /// <summary>
        /// Read as a Unix timestamp through the converter, so a relative seconds value would land
        /// near 1970.
        /// </summary>
        [JsonProperty("expires_in"), JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTimeOffset ExpiresIn { get; set; }

        [JsonProperty("interval")]
        public int Interval { get; set; }

        [JsonProperty("user_code")]
        public string UserCode { get; set; }

        [JsonProperty("verification_uri")]
        public string VerificationURI { get; set; }
    }
}
