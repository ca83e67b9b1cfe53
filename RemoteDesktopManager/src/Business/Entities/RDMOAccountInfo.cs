/*
 * Declares an XML-serializable account type that adds only a parameterless constructor to
 * AccountInfoEntity.
 */
using System;
using System.Web.Services;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class RDMOAccountInfo : AccountInfoEntity
    {
        public RDMOAccountInfo()
        {

        }
    }

}
