using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A set of entries exchanged with a data source as one unit: the entries, the row version they were read at,
    /// and the vault they belong to (sent as its ID alone, see RDMOConnectionInfos).
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class ConnectionInfosEntity
    {
        public ConnectionInfoEntity[] Connections { get; set; }

        [XmlIgnore]
        public RepositoryEntity Repository { get; set; }

        public byte[] Version { get; set; }
    }
}
