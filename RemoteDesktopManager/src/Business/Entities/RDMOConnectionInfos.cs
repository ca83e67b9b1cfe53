/*
 * Adds a repository ID to the inherited connection information and marks the type for XML
 * serialization.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class RDMOConnectionInfos : ConnectionInfosEntity
    {
        public RDMOConnectionInfos()
        {

        }

        public string RepositoryID { get; set; }
    }
}
