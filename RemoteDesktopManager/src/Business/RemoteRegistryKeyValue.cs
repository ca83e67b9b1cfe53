/*
 * Identifies one registry value by hive, subkey path and value name. The hive starts at
 * HKEY_CLASSES_ROOT, which is also its DefaultValue, so that hive is omitted when serialized and
 * comes back from the constructor when read.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class RemoteRegistryKeyValue
    {
        public RemoteRegistryKeyValue()
        {
            DefKey = RemoteRegistryHive.HKEY_CLASSES_ROOT;
            SubKeyName = string.Empty;
            ValueName = string.Empty;
        }

        [DefaultValue(RemoteRegistryHive.HKEY_CLASSES_ROOT)]
        public RemoteRegistryHive DefKey
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string SubKeyName
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string ValueName
        {
            get;
            set;
        }
    }
}
