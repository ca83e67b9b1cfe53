/*
 * Holds the saved settings of a CyberArk dashboard entry as XML-serializable properties on top of
 * BaseConnection. String settings start empty and carry a matching DefaultValue, so XmlSerializer
 * leaves them out while unchanged. The password lives only in encrypted form in SafePassword:
 * Password encrypts on set and decrypts on get. Copy produces a memberwise clone of the whole
 * entry.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of a CyberArk dashboard entry: the PVWA it opens and how its accounts are shown and connected to.
    /// </summary>
    [Serializable]
    public class CyberArkDashboardConnection : BaseConnection
    {
        [DefaultValue("")]
        public string Host { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Username { get; set; } = string.Empty;

        /// <summary>
        /// XmlSerializer skips this property, so only the encrypted text in SafePassword is written
        /// out.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            // An empty SafePassword returns an empty string without calling decryption; both
            // accessors pass the same class-name argument to the encryption manager.
            get => string.IsNullOrEmpty(this.SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafePassword, nameof(CyberArkDashboardConnection));
            // Null or empty input clears SafePassword instead of being encrypted, so reading it
            // back gives an empty string.
            set => this.SafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(CyberArkDashboardConnection));
        }

        /// <summary>
        /// This is the persisted form; assigning it directly bypasses EncryptBasic, so it must
        /// already hold encrypted text.
        /// </summary>
        [DefaultValue("")]
        public string SafePassword { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DefaultSafe { get; set; } = string.Empty;

        [DefaultValue("")]
        public string IdPSignInURL { get; set; } = string.Empty;

        /// <summary>
        /// Bool and enum settings have no DefaultValue, so XmlSerializer writes them even when they
        /// are false or zero.
        /// </summary>
        public bool LoadFavoritesByDefault { get; set; }

        [DefaultValue("")]
        public string VirtualDirectory { get; set; } = string.Empty;

        public CyberArkAuthenticationMode AuthenticationMode { get; set; }

        public CyberArkDashboardAuthenticationMode DashboardAuthenticationMode { get; set; }

        public CyberArkApiVersion Version { get; set; }

        [DefaultValue("")]
        public string CyberArkRSASecurIDConnectionID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string RSASecurIDUserVaultSearchString { get; set; } = string.Empty;

        public CyberArkRSASecurIDCredentialSource RsaSecurIdCredentialSource { get; set; }

        public bool CyberArkAppendRSASecurIDCodeToPassword { get; set; }

        public bool AlwaysAskPassword { get; set; }

        [DefaultValue("")]
        public string MFADelimiter { get; set; } = string.Empty;

        public CyberArkDomainField CyberArkDomainField { get; set; }

        public CyberArkDomainSearchMethod CyberArkDomainSearchMethod { get; set; }

        [DefaultValue("")]
        public string CyberArkDomainCustomField { get; set; } = string.Empty;

        public ConnectionUserNameFormat UserNameFormat { get; set; }

        public bool OpenSessionsExternally { get; set; }

        public bool AllowConnectHost { get; set; }

        public bool AllowConnectPVWA { get; set; }

        public bool AllowConnectPSM { get; set; }

        [DefaultValue("")]
        public string AAMUserVaultSearchString { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CyberArkAAMConnectionID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PSMServerConnectionID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PSMServerConnectionName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string TicketingSystem { get; set; } = string.Empty;

        public bool AskForReason { get; set; }

        public bool AskForTicket { get; set; }

        public bool AutoRefresh { get; set; }

        /// <summary>
        /// No initializer, so this is null until assigned.
        /// </summary>
        public BaseConnectionOverride RDPOverride { get; set; }

        /// <summary>
        /// The PVWA's virtual directory with its variables replaced.
        /// </summary>
        public string GetResolvedVirtualDirectory() => Managers.VariableManager.ExpandVariables(this.VirtualDirectory).Trim('/');

        /// <summary>
        /// Shallow copy; reference-type members are shared with the source.
        /// </summary>
        public CyberArkDashboardConnection Copy()
        {
            // Changing a member inside RDPOverride on the copy also changes the source, but
            // assigning a new override to the copy does not; strings are immutable, so sharing
            // them is harmless.
            return ((CyberArkDashboardConnection)this.MemberwiseClone());
        }
    }
}
