/*
 * Holds the reply to a device authorization request: the device code used when polling for tokens,
 * the user code and verification address meant for the user, and the polling interval in seconds.
 * The nested converter turns the relative expires_in value into an absolute UTC time when the
 * reply is read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Globalization;

namespace Daldevel.RemoteDesktopManager.Business.LucidAuthentication
{
    public class DeviceAuthenticationResult
    {
    
        [JsonProperty("device_code")]
        public string DeviceCode { get; set; }

        /// <summary>
        /// Read as a number of seconds relative to the moment the reply is parsed.
        /// </summary>
        [JsonProperty("expires_in"), JsonConverter(typeof(SecondsFromNowConverter))]
        public DateTimeOffset ExpiresIn { get; set; }

        private class SecondsFromNowConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(DateTimeOffset);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // The value is read as a double in invariant culture, so a number or a numeric
                // string both work. For example, expires_in 600 read at time T gives T plus ten
                // minutes.
                return DateTimeOffset.UtcNow.AddSeconds(Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture));
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // Writes the remaining seconds back, truncated toward zero, so a time that has
                // already passed is written as a negative number.
                writer.WriteValue((long)(((DateTimeOffset)value) - DateTimeOffset.UtcNow).TotalSeconds);
            }
        }

        [JsonProperty("interval")]
        public int Interval { get; set; }

        [JsonProperty("user_code")]
        public string UserCode { get; set; }

        [JsonProperty("verification_uri")]
        public string VerificationURI { get; set; }
    }
}
