/*
 * Defines the JSON shapes, read and written through Newtonsoft.Json, for a connect request and its
 * response. The request names a connection component, nests four per-connection parameters and
 * carries reason and ticketing fields. The response exposes only an error code and an error
 * message.
 */
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkPSMConnectParameters
    {
        #region Properties

        public string ConnectionComponent { get; set; }
        public ConnectionParameters ConnectionParams { get; set; }

        /// <summary>
        /// Only this request property is renamed, so it serializes under the lowercase key "reason"
        /// while the others keep their C# names.
        /// </summary>
        [JsonProperty(PropertyName = "reason")]
        public string Reason { get; set; }

        public string TicketID { get; set; }
        public string TicketingSystemName { get; set; }

        #endregion Properties

        #region Classes

        public class ConnectionParameters
        {
            #region Properties

            public ConnectionParameter AllowMappingLocalDrives { get; set; }
            public ConnectionParameter AllowSelectHTML5 { get; set; }
            public ConnectionParameter LogonDomain { get; set; }
            public ConnectionParameter PSMRemoteMachine { get; set; }

            #endregion Properties
        }

        #endregion Classes
    }

    public class CyberArkPSMConnectResponse
    {
        #region Properties

        /// <summary>
        /// These attributes repeat the property names, pinning the JSON keys exactly as written
        /// whatever naming settings the serializer uses.
        /// </summary>
        [JsonProperty("ErrorCode")]
        public string ErrorCode { get; set; }

        [JsonProperty("ErrorMessage")]
        public string ErrorMessage { get; set; }

        #endregion Properties
    }
}
