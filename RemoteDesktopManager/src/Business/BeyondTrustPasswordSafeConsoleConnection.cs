/*
 * Holds the settings for a web console entry that opens sessions through a password safe: the
 * host, system and account identifiers, a template ID, a connection mode, a session type and an
 * application API key. ApplicationAPIKey is a plain-text view that encrypts on set and decrypts on
 * get, always with the key from DeviceOnlyPassword, so SafeApplicationAPIKey is the form that gets
 * persisted.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public partial class BeyondTrustPasswordSafeConsoleConnection : WebConnection
    {
        public BeyondTrustPasswordSafeConsoleConnection()
        {
            // Strings start as empty rather than null so they match their DefaultValue("")
            // attributes and are left out of the XML until they are set.
            Host = string.Empty;
            SafeApplicationAPIKey = string.Empty;
            SystemName = string.Empty;
            SystemID = string.Empty;
            AccountName = string.Empty;
            AccountID = string.Empty;
            // Proxy and RDP must stay equal to the DefaultValue attributes on ConnectionMode and
            // SessionType, or the defaults stop round-tripping.
            ConnectionMode = BeyondTrustPasswordSafeConsoleConnectionMode.Proxy;
            SessionType = BeyondTrustPasswordSafeConsoleSessionType.RDP;
            TemplateID = string.Empty;
        }

        [System.ComponentModel.DefaultValue("")]
        public string AccountID { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string AccountName { get; set; }

        /// <summary>
        /// The plain key is never written to XML; only the encrypted SafeApplicationAPIKey is
        /// stored, so both properties must be kept in step.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string ApplicationAPIKey
        {
            get
            {
                // An empty stored key reads back as string.Empty without calling DecryptBasic, so
                // a new entry never attempts decryption.
                if (string.IsNullOrEmpty(SafeApplicationAPIKey)) return string.Empty;
                return Managers.EncryptionManager.DecryptBasic(SafeApplicationAPIKey, DeviceOnlyPassword());
            }
            set
            {
                // Null or empty clears the stored key rather than encrypting an empty string, so
                // reading back gives string.Empty.
                if (string.IsNullOrEmpty(value))
                {
                    SafeApplicationAPIKey = string.Empty;
                    return;
                }

                SafeApplicationAPIKey = Managers.EncryptionManager.EncryptBasic(value, DeviceOnlyPassword());
            }
        }

        [System.ComponentModel.DefaultValue(false)]
        public bool CheckInRequestOnClose { get; set; }

        [System.ComponentModel.DefaultValue(BeyondTrustPasswordSafeConsoleConnectionMode.Proxy)]
        public BeyondTrustPasswordSafeConsoleConnectionMode ConnectionMode { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Host { get; set; }

        /// <summary>
        /// Holds ciphertext; assigning it directly skips encryption, so only store values that
        /// EncryptBasic produced with the same key.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string SafeApplicationAPIKey { get; set; }

        [System.ComponentModel.DefaultValue(BeyondTrustPasswordSafeConsoleSessionType.RDP)]
        public BeyondTrustPasswordSafeConsoleSessionType SessionType { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string SystemID { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string SystemName { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string TemplateID { get; set; }

        /// <summary>
        /// Shallow copy; all fields are strings, enums and bools, so the copy shares no mutable
        /// state.
        /// </summary>
        public BeyondTrustPasswordSafeConsoleConnection Clone()
        {
            var clone = MemberwiseClone() as BeyondTrustPasswordSafeConsoleConnection;
            return clone;
        }

        /// <summary>
        /// The getter and setter of ApplicationAPIKey share this key; if it changes, stored keys no
        /// longer decrypt to their original text.
        /// </summary>
        private static string DeviceOnlyPassword()
        {
            return "DEVICE_ONLY_PASSWORD_PLACEHOLDER";
        }
    }
}
