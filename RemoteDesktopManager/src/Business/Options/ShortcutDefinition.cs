/*
 * A serializable named shortcut string with a mapping mode that defaults to Local. Unknown XML
 * elements are kept.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    [XmlSerializerAssembly("Core.XmlSerializers")]
    [Serializable]
    public class ShortcutDefinition
    {
        public ShortcutDefinition()
        {
        }

        /// <summary>
        /// The parameters come in the order name, shortcut, mode. XmlSerializer creates objects
        /// through the parameterless constructor instead.
        /// </summary>
        public ShortcutDefinition(string name, string shortcut, ShortcutMappingMode mode)
        {
            Mode = mode;
            Shortcut = shortcut;
            Name = name;
        }

        [DefaultValue(ShortcutMappingMode.Local)]
        public ShortcutMappingMode Mode { get; set; }

        /// <summary>
        /// These initializers equal the DefaultValue values, so elements left out of the XML still
        /// read back as empty strings rather than null.
        /// </summary>
        [DefaultValue("")]
        public string Name { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Shortcut { get; set; } = string.Empty;

        [XmlAnyElement] public System.Xml.XmlElement[] UnknownProperties { get; set; }
    }
}
