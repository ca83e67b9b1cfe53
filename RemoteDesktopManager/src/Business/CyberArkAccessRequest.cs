/*
 * Holds an access request for an account, plus a lazily created shared empty instance and a copy
 * method. The Newtonsoft attributes give some fields lower-camel JSON keys.
 */
using Newtonsoft.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Daldevel.Roslyn.Attributes.GenerateDeepClone]
    public class CyberArkAccessRequest
    {
        private static CyberArkAccessRequest emptyRequest;
        public static CyberArkAccessRequest Empty
        {
            get
            {
                // Created on first read and reused afterwards, so every caller gets the same
                // object, and a change to its settable properties is seen by all of them.
                return emptyRequest ?? (emptyRequest = new CyberArkAccessRequest());
            }
        }

        [JsonProperty(PropertyName = "accountID")]
        public string AccountID { get; set; }

        public string AdditionalInfo { get; set; } = "";

        /// <summary>
        /// Get-only and created with the request, so it is never null; code fills its nested
        /// parameter in place rather than replacing it.
        /// </summary>
        public ConnectionParameters ConnectionParams { get; } = new ConnectionParameters();

        public string ConnectionComponent { get; set; }

        [JsonProperty(PropertyName = "fromDate")]
        public long FromDate { get; set; }

        [JsonProperty(PropertyName = "multipleAccessRequired")]
        public bool MultipleAccessRequired { get; set; }

        [JsonProperty(PropertyName = "reason")]
        public string Reason { get; set; } = "";

        [JsonProperty(PropertyName = "toDate")]
        public long ToDate { get; set; }

        public bool UseConnect { get; set; }

        public class ConnectionParameters
        {
            public ConnectionParameter PSMRemoteMachine { get; } = new ConnectionParameter();
        }

        public CyberArkAccessRequest DeepClone()
        {
            // Copies only the settable properties. ConnectionParams cannot be assigned, so the
            // copy gets its own new, default ConnectionParameters instead of the source's values.
            return new CyberArkAccessRequest() { AccountID = this.AccountID, AdditionalInfo = this.AdditionalInfo, ConnectionComponent = this.ConnectionComponent, FromDate = this.FromDate, MultipleAccessRequired = this.MultipleAccessRequired, Reason = this.Reason, ToDate = this.ToDate, UseConnect = this.UseConnect };
        }
    }
}
