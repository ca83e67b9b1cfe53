/*
 * Stores a remote assistant link only in encrypted form: Link is an unsaved view that encrypts
 * into SafeLink and decrypts from it with a fixed per-class key, and null or empty maps to an
 * empty SafeLink in both directions.
 */
using System;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    [Serializable]
    public class CloudBerryRemoteAssistantConnection : BaseConnection
    {
        public CloudBerryRemoteAssistantConnection() : base ()
        {
            this.SafeLink = string.Empty;
        }

        #region Properties

        [XmlIgnore]
        public string Link
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafeLink))
                    return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(this.SafeLink, GetKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    this.SafeLink = string.Empty;
                else
                this.SafeLink = Managers.EncryptionManager.EncryptBasic(value, GetKey());
            }
        }

        [DefaultValue("")]
        public string SafeLink { get; set; }

        #endregion

        public CloudBerryRemoteAssistantConnection Clone()
        {
            // Shallow copy; the members declared here are strings, so for them the clone behaves
            // as an independent copy.
            CloudBerryRemoteAssistantConnection conn = this.MemberwiseClone() as CloudBerryRemoteAssistantConnection;

            return conn;
        }

        private static string GetKey()
        {
            // Changing this key leaves links already stored in SafeLink undecryptable.
            return "CloudBerryRemoteAssistant_Key_of_BRAROVAN";
        }
    }
}
