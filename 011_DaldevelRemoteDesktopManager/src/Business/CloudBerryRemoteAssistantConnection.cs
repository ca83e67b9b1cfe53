using System;
using Daldevel.RemoteDesktopManager.Attributes;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Controls.UI;
using Daldevel.RemoteDesktopManager.Properties;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Forms.ConfigurationChooser;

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

                return Daldevel.Security.Cryptography.Decrypt(this.SafeLink, GetKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    this.SafeLink = string.Empty;
                else
                this.SafeLink = Daldevel.Security.Cryptography.Encrypt(value, GetKey());
            }
        }

        [DefaultValue("")]
        public string SafeLink { get; set; }

        #endregion

        public CloudBerryRemoteAssistantConnection Clone()
        {
            CloudBerryRemoteAssistantConnection conn = this.MemberwiseClone() as CloudBerryRemoteAssistantConnection;

            return conn;
        }

        private static string GetKey()
        {
            return "CloudBerryRemoteAssistant_Key_of_BRAROVAN";
        }
    }
}
