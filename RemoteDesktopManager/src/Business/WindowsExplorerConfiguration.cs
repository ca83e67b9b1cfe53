/*
 * Holds host, credential, folder and display options, and converts them to and from an XML string.
 * FromXml and ToXml share one XmlSerializer, created on first use and kept in a static field. The
 * password is kept only as ciphertext in SafePassword, which is what the XML carries. Password
 * encrypts on set and decrypts on get through EncryptionManager with the key from Key(), and maps
 * empty to empty without encrypting.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System.ComponentModel;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Text;
    using Newtonsoft.Json;

    public class WindowsExplorerConfiguration
    {
        /// <summary>
        /// Building an XmlSerializer for a type is costly, so the first one built is reused for
        /// every later call.
        /// </summary>
        private static XmlSerializer serializer;

        public WindowsExplorerConfiguration()
        {
            this.Host = string.Empty;
            this.UserName = string.Empty;
            this.Domain = string.Empty;
            this.Password = string.Empty;
            this.ViewStyle = FileViewStyle.LargeIcons;
        }

        [DefaultValue(false)]
        public bool CloseSessionIfCannotNavigate
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string Domain
        {
            get;
            set;
        }

        /// <summary>
        /// Folder and HideNavigationPane have no DefaultValue. XmlSerializer therefore always
        /// writes HideNavigationPane, and writes Folder whenever it is not null.
        /// </summary>
        public string Folder
        {
            get;
            set;
        }

        public bool HideNavigationPane
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string Host
        {
            get;
            set;
        }

        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafePassword))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(this.SafePassword, Key());
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafePassword = string.Empty;
                }
                else
                {
                    this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, Key());
                }
            }
        }

        [DefaultValue("")]
        public string SafePassword
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool RunAsAdmin
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool ShowHiddenFiles
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool UseRemote
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string UserName
        {
            get;
            set;
        }

        [DefaultValue(FileViewStyle.LargeIcons)]
        public FileViewStyle ViewStyle
        {
            get;
            set;
        }

        private static XmlSerializer Serializer
        {
            get
            {
                if (serializer == null)
                {
                    serializer = new XmlSerializer(typeof(WindowsExplorerConfiguration));
                }

                return serializer;
            }
        }

        public static WindowsExplorerConfiguration FromXml(string parameters)
        {
            // Null or empty input yields a fresh instance with the constructor defaults instead of
            // a parse error. For example, FromXml("") gives ViewStyle LargeIcons and empty host
            // and credentials.
            if (string.IsNullOrEmpty(parameters))
            {
                return new WindowsExplorerConfiguration();
            }

            using (var mem = new MemoryStream(Encoding.UTF8.GetBytes(parameters)))
            {
                // DTDs are prohibited and no resolver is set, so a document containing a DOCTYPE
                // throws an XmlException and nothing external is fetched while parsing.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (var reader = XmlReader.Create(mem, settings))
                {
                    return (WindowsExplorerConfiguration)Serializer.Deserialize(reader);
                }
            }
        }

        public string ToXml()
        {
            using (var mem = new MemoryStream())
            {
                // The serializer's bytes are decoded as UTF-8, the same encoding FromXml uses to
                // turn the string back into bytes.
                Serializer.Serialize(mem, this);
                return Encoding.UTF8.GetString(mem.ToArray());
            }
        }

        private static string Key()
        {
            return "WINDOWS_EXPLORER_CONFIGURATION_KEY_PLACEHOLDER";
        }
    }
}
