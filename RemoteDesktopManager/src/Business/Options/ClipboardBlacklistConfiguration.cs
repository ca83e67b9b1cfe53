/*
 * A separate serializable rule type with no members of its own; all matching and settings come
 * from its base class.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class ClipboardBlacklistConfiguration : ClipboardConfigurationBase
    {
        public ClipboardBlacklistConfiguration()
        {
        }
    }
}
