/*
 * Holds two XML-serializable flags, administrator and owner, both false until set.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class RDMODataSourceDetailInfo
    {
        /// <summary>
        /// Parameterless constructor for XmlSerializer.
        /// </summary>
        public RDMODataSourceDetailInfo() { }
        public bool IsAdministrator { get; set; }
        public bool IsOwner { get; set; }
    }
}
