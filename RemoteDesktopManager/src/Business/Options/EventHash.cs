/*
 * A serializable pair linking a connection GUID to a hash string, keeping unknown XML elements.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    [Serializable]
    public class EventHash
    {
        public Guid ConnectionGuid { get; set; }

        public string Hash { get; set; }

        [System.Xml.Serialization.XmlAnyElement] public System.Xml.XmlElement[] UnknownProperties { get; set; }
    }
}
