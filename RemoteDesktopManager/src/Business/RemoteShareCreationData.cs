/*
 * Describes a share to create: its name, path, description, and the MaximumAllowed and
 * MaximumLimit settings. Strings start empty and the other two at false and zero, all matching
 * their DefaultValue attributes, so unset members are omitted from serialized XML.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class RemoteShareCreationData
    {
        public RemoteShareCreationData()
        {
            Name = string.Empty;
            Path = string.Empty;
            Description = string.Empty;
        }

        [DefaultValue("")]
        public string Description
        {
            get;
            set;
        }
        
        [DefaultValue(false)]
        public bool MaximumAllowed
        {
            get;
            set;
        }
        
        [DefaultValue((int)0)]
        public int MaximumLimit
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string Name
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string Path
        {
            get;
            set;
        }
    }
}
