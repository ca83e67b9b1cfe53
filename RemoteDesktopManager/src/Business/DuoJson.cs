/*
 * Data contracts for the JSON replies of the ping and preauth calls. Each wrapper keeps the parsed
 * "response" object. Its HttpStatusCode has no DataMember, so it is never read from the JSON and
 * must be set by other code. PreauthResponse maps the devices, enroll portal URL, result and
 * status message; its DuoPreAuthResult also stays outside the contract.
 */
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business
{
    [DataContract]
    internal sealed class DuoPingJson : BaseDuoJson
    {
        public HttpStatusCode HttpStatusCode { get; set; }
        [DataMember(Name="response")]
        public DuoPingResponse Response { get; set; }
    }

    [DataContract(Name = "response")]
    public class DuoPingResponse : BaseDuo
    {
        [DataMember(Name="time")]
        public int Time { get; set; }
    }

    [DataContract]
    internal sealed class DuoPreauthJson : BaseDuoJson
    {
        public HttpStatusCode HttpStatusCode { get; set; }
        [DataMember(Name="response")]
        public PreauthResponse Response { get; set; }
    }

    [DataContract]
    public class PreauthResponse : BaseDuo
    {
        private List<DuoDevice> _devices;

        [DataMember(Name="devices")]
        public List<DuoDevice> Devices
        {
            get
            {
                // With no list set, each read returns a new empty list that is not stored, so
                // items added to it are lost; assign a list through the setter instead.
                return _devices ?? (new List<DuoDevice>());
            }
            set { _devices = value; }
        }

        [DataMember(Name="enroll_portal_url")]
        public string EnrollPortalUrl { get; set; }
        [DataMember(Name="result")]
        public string Result { get; set; }
        [DataMember(Name="status_msg")]
        public string StatusMessage { get; set; }

        public DuoPreAuthResult DuoPreAuthResult { get; set; }
    }

}
