/*
 * Carries the input of one remote command: a connection context and a parameter payload, both
 * strings that start empty. Each empty value matches its DefaultValue, so XmlSerializer leaves it
 * out when writing.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class RemoteCommandInput
    {
        public RemoteCommandInput()
        {
            Parameters = string.Empty;
            ConnectionContext = string.Empty;
        }

        [DefaultValue("")]
        public string ConnectionContext
        {
            get; 
            set;
        }
        
        [DefaultValue("")]
        public string Parameters
        {
            get; 
            set;
        }
    }
}
