/*
 * Pairs a connection type and sub-type with a Data text that is kept only in encrypted form. Data
 * is a computed view that encrypts into SafeData on write and decrypts on read, and SafeData is
 * the form that gets serialized.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [System.Serializable]
    public class DataEntryConnectionTypeInfo
    {
        /// <summary>
        /// Leaves SafeData unset (null); the Data getter treats that the same as empty.
        /// </summary>
        public DataEntryConnectionTypeInfo(DataEntryConnectionType dataEntryConnectionType, string subConnectionType)
        {
            this.DataEntryConnectionType = dataEntryConnectionType;
            SubConnectionType = subConnectionType;
        }

        public DataEntryConnectionTypeInfo()
        {
            SubConnectionType = string.Empty;
            Data = string.Empty;
        }

        /// <summary>
        /// Null or empty input stores an empty SafeData, and an empty SafeData reads back as empty
        /// without calling DecryptBasic.
        /// </summary>
        [XmlIgnore]
        public string Data
        {
            get
            {
                if (string.IsNullOrEmpty(SafeData))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeData, EncryptionKey);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeData = string.Empty;
                    return;
                }
                SafeData = Managers.EncryptionManager.EncryptBasic(value, EncryptionKey);
            }
        }
        public DataEntryConnectionType DataEntryConnectionType { get; set; }
        [DefaultValue("")]
        public string SafeData { get; set; }
        [DefaultValue("")]
        public string SubConnectionType { get; set; }

        public DataEntryConnectionTypeInfo Clone()
        {
            var connection = MemberwiseClone() as DataEntryConnectionTypeInfo;
            return connection;
        }

        /// <summary>
        /// Same key on every call, so SafeData written by the Data setter decrypts with it later.
        /// </summary>
        private static string EncryptionKey
        {
            get { return "ENCRYPTION_KEY_PLACEHOLDER"; }
        }
    }
}
