/*
 * Name and path pair stored in settings. The constructor sets both to empty strings, matching
 * their DefaultValue("") so serializers can omit unchanged values.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    
    [System.Serializable]
    [System.Xml.Serialization.XmlSerializerAssembly("Core.XmlSerializers")]
    public class CustomInstallationPath
    {

        public CustomInstallationPath()
        {
            this.Name = string.Empty;
            this.Path = string.Empty;
        }
        [DefaultValue("")]
        public string Name { get; set; }

        [DefaultValue("")]
        public string Path { get; set; }

        /// <summary>
        /// Collects XML elements this class does not recognise, so they are written back out on
        /// save.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }
    }
}
