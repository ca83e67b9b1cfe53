/*
 * Adds nothing to the inherited group entity beyond its XML serialization attributes.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class RDMOGroupInfo : GroupInfoEntity
    {
        public RDMOGroupInfo() { }
    }
}
