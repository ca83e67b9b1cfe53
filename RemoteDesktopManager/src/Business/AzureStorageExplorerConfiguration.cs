/*
 * Stores Azure storage explorer settings and round-trips them through XML text. FromXml and ToXml
 * share one XmlSerializer that is built once and reused. The account shared key is held only in
 * encrypted form in SafeAccountSharedKey, and that is what gets serialized. AccountSharedKey
 * decrypts and encrypts on each access with the key from Key(). Constructor values match the
 * DefaultValue attributes, so members that the serializer omits come back with the same values.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class AzureStorageExplorerConfiguration
    {
        public AzureStorageExplorerConfiguration()
        {
            // XmlSerializer leaves out members equal to their DefaultValue, so these assignments
            // must match those attributes. If UseSSL were left false here, a saved true would be
            // omitted from the XML and reload as false.
            this.UseSSL = true;
            this.ShowLocalFiles = true;
            this.LocalPath = string.Empty;
            this.Container = string.Empty;
            this.SafeAccountSharedKey = string.Empty;
        }

        public string AccountName { get; set; }

        /// <summary>
        /// Excluded from XML so that only SafeAccountSharedKey is written. An empty stored value
        /// reads as empty, and an empty assignment stores empty, without calling the encryption
        /// manager either way.
        /// </summary>
        [XmlIgnore]
        public string AccountSharedKey
        {
            get
            {
                return string.IsNullOrEmpty(SafeAccountSharedKey) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeAccountSharedKey, Key());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafeAccountSharedKey = string.Empty;
                    return;
                }
                this.SafeAccountSharedKey = Managers.EncryptionManager.EncryptBasic(value, Key());
            }
        }

        [System.ComponentModel.DefaultValue("")]
        public string Container { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool ForceNodeRefresh { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string LocalPath { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string SafeAccountSharedKey { get; set; } 
      
        [System.ComponentModel.DefaultValue(false)]
        public bool ShowFilesInTreeView { get; set; }
        
        [System.ComponentModel.DefaultValue(true)]
        public bool ShowLocalFiles { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool UseDevelopmentStorage { get; set; }

        [System.ComponentModel.DefaultValue(true)]
        public bool UseSSL { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool UseXLargeImageForRoot { get; set; }

        #region xml static serializer
        /// <summary>
        /// Created on first use and then reused, since building an XmlSerializer for a type is
        /// costly.
        /// </summary>
        private static XmlSerializer serializer;

        private static XmlSerializer Serializer
        {
            get
            {
                if (serializer == null)
                {
                    serializer = new XmlSerializer(typeof(AzureStorageExplorerConfiguration));
                }
                return serializer;
            }
        }

        public static AzureStorageExplorerConfiguration FromXml(string parameters)
        {
            // Null or empty input gives a configuration with the constructor defaults instead of a
            // parse attempt.
            if (string.IsNullOrEmpty(parameters))
            {
                return new AzureStorageExplorerConfiguration();
            }

            using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(parameters)))
            {
                return (AzureStorageExplorerConfiguration)Serializer.Deserialize(ms);
            }
        }

        public string ToXml()
        {
            using (MemoryStream sw = new MemoryStream())
            {
                Serializer.Serialize(sw, this);
                return Encoding.UTF8.GetString(sw.ToArray());
            }
        }
        #endregion

        private static string Key()
        {
            return @"db7dc71f-e1a3-4ca7-9a70-a5cf05436282";
        }
    }
}
