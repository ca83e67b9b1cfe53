/*
 * Holds two RDMOUserLicense records in separate properties, each written as its own XML element;
 * both start null.
 */
using System.Reflection;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Obfuscation]
    public class RDMOUserFreeLicenses
    {
        public RDMOUserFreeLicenses()
        {
        }

        [XmlElement]
        public RDMOUserLicense PasswordVaultManager { get; set; }

        [XmlElement]
        public RDMOUserLicense RemoteDesktopManager { get; set; }
    }
}
