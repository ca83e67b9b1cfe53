/*
 * Filter for network adapter queries: it carries an optional IPEnabled condition that starts as
 * null, plus any unrecognized XML elements.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    public class RemoteNetworkAdapterQueryFilter
    {
        public RemoteNetworkAdapterQueryFilter()
        {
            this.IPEnabled = null;
        }

        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }


        /// <summary>
        /// Nullable, so the filter can leave this condition unset; both the constructor and
        /// DefaultValue use null.
        /// </summary>
        [DefaultValue(null)]
        public bool? IPEnabled { get; set; }
    }
}
