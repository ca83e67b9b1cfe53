/*
 * Describes one remote command by its name and the names of its parameter and return types, all
 * stored as plain strings.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class RemoteCommandDefinition
    {
        /// <summary>
        /// These empty strings match the DefaultValue attributes below, so an untouched definition
        /// writes none of these elements to XML.
        /// </summary>
        public RemoteCommandDefinition()
        {
            CommandName = string.Empty;
            ParameterType = string.Empty;
            ReturnType = string.Empty;
        }

        [DefaultValue("")]
        public string CommandName
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string ParameterType
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string ReturnType
        {
            get;
            set;
        }
    }
}
