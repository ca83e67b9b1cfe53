/*
 * Names one registry key as a root hive plus a subkey path for XML serialization. The
 * constructor's HKEY_CLASSES_ROOT and empty path equal the DefaultValue attributes, so both are
 * omitted while unchanged and restored by the constructor on reading.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class RemoteRegistryKey
    {
        public RemoteRegistryKey()
        {
            this.DefKey     = RemoteRegistryHive.HKEY_CLASSES_ROOT;
            this.SubKeyName = String.Empty;
        }
        
        [DefaultValue(RemoteRegistryHive.HKEY_CLASSES_ROOT)]
        public RemoteRegistryHive DefKey { get; set; }

        [DefaultValue("")]
        public String SubKeyName { get; set; }
    }
}
