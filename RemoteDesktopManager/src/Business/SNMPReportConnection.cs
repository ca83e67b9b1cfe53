/*
 * Holds the settings for an SNMP query against one host: protocol version, command, OID list, MIB
 * handling and the SNMPv3 security parameters. Three secrets are kept as ciphertext in Safe*
 * properties, which serialization writes: the community string and the authentication and privacy
 * passphrases. XmlIgnore-d plaintext properties encrypt and decrypt them through EncryptionManager
 * with the key from Key(). Community falls back to "public" when nothing is stored. Clone returns
 * a shallow copy that shares the ciphertext strings.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    public class SNMPReportConnection : BaseConnection
    {
        /// <summary>
        /// Each initial value here matches the member's DefaultValue attribute. XmlSerializer omits
        /// a member equal to its DefaultValue, and on reading, an absent member keeps its
        /// constructor value. The two must therefore agree, or a value would change across a save
        /// and load.
        /// </summary>
        public SNMPReportConnection()
        {
            this.Host = string.Empty;
            this.Version = SnmpVersion.V1;
            this.Command = SnmpCommand.Walk;
            // SafeCommunity is set directly to empty, so nothing is encrypted and Community reads
            // back as "public".
            this.SafeCommunity = string.Empty;
            this.AuthenticationProtocol = SnmpAuthenticationProtocol.None;
            // Unlike the community, the passphrases are set through their setters, which pass the
            // empty string to EncryptBasic.
            this.AuthenticationPassphrase = string.Empty;
            this.SecurityEngineID = string.Empty;
            this.ContextEngineID = string.Empty;
            this.SecurityLevel = SnmpSecurityLevel.None;
            this.ContextName = string.Empty;
            this.SecurityName = string.Empty;
            this.PrivacyProtocol = SnmpPrivacyProtocol.None;
            this.PrivacyPassphrase = string.Empty;
            this.DestinationEngine = SnmpDestinationEngine.NotSpecified;
            this.PromptForOptions = false;
            this.TrimMIBNames = true;
            this.MIBDirectory = string.Empty;
            this.OIDs = string.Empty;
        }

        [XmlIgnore]
        public string AuthenticationPassphrase
        {
            // An empty SafeAuthenticationPassphrase reads as empty without calling DecryptBasic.
            // The setter makes no such check and hands every value, empty included, to
            // EncryptBasic.
            get
            {
                if (string.IsNullOrEmpty(this.SafeAuthenticationPassphrase))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(this.SafeAuthenticationPassphrase, Key());
            }

            set
            {
                this.SafeAuthenticationPassphrase = Managers.EncryptionManager.EncryptBasic(value, Key());
            }
        }

        [DefaultValue(SnmpAuthenticationProtocol.None)]
        public SnmpAuthenticationProtocol AuthenticationProtocol
        {
            get;
            set;
        }

        [DefaultValue(SnmpCommand.Walk)]
        public SnmpCommand Command
        {
            get;
            set;
        }

        [XmlIgnore]
        public string Community
        {
            // Example: a new connection has an empty SafeCommunity, so Community returns "public".
            // After Community = "private", SafeCommunity holds the EncryptBasic output, and the
            // getter decrypts it back to "private".
            get
            {
                if (string.IsNullOrEmpty(this.SafeCommunity))
                {
                    return "public";
                }
                return Managers.EncryptionManager.DecryptBasic(this.SafeCommunity, Key());
            }

            set
            {
                this.SafeCommunity = Managers.EncryptionManager.EncryptBasic(value, Key());
            }
        }

        [DefaultValue("")]
        public string ContextEngineID
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string ContextName
        {
            get;
            set;
        }

        [DefaultValue(SnmpDestinationEngine.NotSpecified)]
        public SnmpDestinationEngine DestinationEngine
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

        [DefaultValue("")]
        public string MIBDirectory
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string OIDs
        {
            get;
            set;
        }

        [XmlIgnore]
        public string PrivacyPassphrase
        {
            // Same scheme as AuthenticationPassphrase, backed by SafePrivacyPassphrase.
            get
            {
                if (string.IsNullOrEmpty(this.SafePrivacyPassphrase))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(this.SafePrivacyPassphrase, Key());
            }

            set
            {
                this.SafePrivacyPassphrase = Managers.EncryptionManager.EncryptBasic(value, Key());
            }
        }

        [DefaultValue(SnmpPrivacyProtocol.None)]
        public SnmpPrivacyProtocol PrivacyProtocol
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool PromptForOptions
        {
            get;
            set;
        }

        [DefaultValue(true)]
        public bool TrimMIBNames
        {
            get;
            set;
        }

        /// <summary>
        /// Ciphertext written by the AuthenticationPassphrase setter; this, not the plaintext, is
        /// what gets serialized.
        /// </summary>
        [DefaultValue("")]
        public string SafeAuthenticationPassphrase
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string SafeCommunity
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string SafePassword
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string SafePrivacyPassphrase
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string SecurityEngineID
        {
            get;
            set;
        }

        [DefaultValue(SnmpSecurityLevel.None)]
        public SnmpSecurityLevel SecurityLevel
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string SecurityName
        {
            get;
            set;
        }

        [DefaultValue(SnmpVersion.V1)]
        public SnmpVersion Version
        {
            get;
            set;
        }

        /// <summary>
        /// Shallow copy. The Safe* strings are shared, so the clone decrypts to the same secrets.
        /// </summary>
        public SNMPReportConnection Clone()
        {
            var connection = this.MemberwiseClone() as SNMPReportConnection;
            return connection;
        }

        /// <summary>
        /// The single key used by every EncryptBasic and DecryptBasic call in this class, for all
        /// three secrets.
        /// </summary>
        private static string Key()
        {
            return "SNMP_REPORT_CONNECTION_KEY_PLACEHOLDER";
        }
    }
}
