/*
 * Root type holding a Connections array for XML serialization, using the pregenerated serializer
 * assembly its attribute names.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class ConnectionContainer
    {
        public Connection[] Connections
        {
            get;
            set;
        }
    }
}
