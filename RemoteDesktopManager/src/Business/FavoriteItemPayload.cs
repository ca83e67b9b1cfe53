/*
 * Adds no members to BaseItemPayload; it only gives the payload the XML type name "Item" in place
 * of the class name.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    [System.Xml.Serialization.XmlSerializerAssembly("Core.XmlSerializers")]
    [System.Xml.Serialization.XmlType("Item")]
    public class FavoriteItemPayload : BaseItemPayload
    {
        public FavoriteItemPayload()
        {
        }
    }
}
