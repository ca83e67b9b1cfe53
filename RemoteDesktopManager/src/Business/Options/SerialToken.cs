/*
 * A serializable record that ties a data source GUID to a serial string and a separate JWT string,
 * keeping unknown XML elements.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    [Serializable]
    public class SerialToken
    {
        public Guid DataSourceID { get; set; }

        public string Serial { get; set; }

        public string SerialJwt { get; set; }

        [System.Xml.Serialization.XmlAnyElement] public System.Xml.XmlElement[] UnknownProperties { get; set; }
    }
}
