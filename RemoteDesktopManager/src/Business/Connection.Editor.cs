using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members that the macOS entry editor (Client.Scaffolds.ConnectionModel) reads and writes and that the class's
    /// other parts don't hold.
    /// </summary>
    public partial class Connection
    {
        [DefaultValue("")]
        public string ClearTextPrivateKeyData { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ConfluenceDocumentationUrl { get; set; } = string.Empty;

        public bool ConfluenceIgnoreCertificateAuthentication { get; set; }

        public bool ConfluenceIgnoreCertificateErrors { get; set; }

        [DefaultValue("")]
        public string CustomDnsServer { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Details { get; set; } = string.Empty;

        public bool DisableSpecificSettingsApplyCredentialsOnMain { get; set; }

        [DefaultValue("")]
        public string DocumentationTitle { get; set; } = string.Empty;

        [DefaultValue("")]
        public string HostConnectionSavedPath { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PromptOnConnectionCredentialConnectionID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string SvgName { get; set; } = string.Empty;

        /// <summary>Set by the data source that loads the entry; not saved with it.</summary>
        [XmlIgnore]
        public string RepositoryName { get; set; }

        [XmlIgnore]
        public string ModelInformation { get; set; }

        [XmlIgnore]
        public string HostDomainValue { get; set; }

        [XmlIgnore]
        public int DynamicPort { get; set; }

        [XmlIgnore]
        public bool IsDisposed { get; set; }

        private WaykDenConnection waykDen;

        public WaykDenConnection WaykDen
        {
            get => waykDen ??= new WaykDenConnection { Cid = ID };
            set => waykDen = value;
        }

        /// <summary>The alternate hosts with their variables replaced.</summary>
        [XmlIgnore]
        public string AlternateHostsResolved => string.IsNullOrEmpty(AlternateHosts) ? AlternateHosts : VariableManager.ReplaceVariables(AlternateHosts, this);

        /// <summary>Blank with no stats or no handbook, like AttachmentCountLabel.</summary>
        [XmlIgnore]
        public string HandbookCountLabel => stats == null || stats.HandbookCount == 0 ? string.Empty : stats.HandbookCount.ToString(CultureInfo.InvariantCulture);

        [XmlIgnore]
        public bool HasCredentials => credentials != null;

        [XmlIgnore]
        public bool HasOTP => otp != null;

        [XmlIgnore]
        public bool IsExpiring => ConnectionStatusManager.IsExpiring(this);

        [XmlIgnore]
        public bool IsExpiringWarranty => ConnectionStatusManager.IsExpiringWarranty(this);

        [XmlIgnore]
        public bool IsExpiringPassport => ConnectionStatusManager.IsExpiringPassport(this);

        [XmlIgnore]
        public bool IsExpiredAny => ConnectionStatusManager.IsExpired(this) || ConnectionStatusManager.IsExpiredWarranty(this)
            || ConnectionStatusManager.IsExpiredSoftwareRenewal(this) || ConnectionStatusManager.IsExpiredPassport(this);

        [XmlIgnore]
        public bool IsExpiringAny => IsExpiring || IsExpiringWarranty || ConnectionStatusManager.IsExpiringSoftwareRenewal(this) || IsExpiringPassport;

        /// <summary>The port given in the host ("host:port"), blank when there is none.</summary>
        [XmlIgnore]
        public string PortLabel
        {
            get
            {
                int port = BusinessHelper.ExtractPort(Url ?? string.Empty, -1);
                return port > 0 ? port.ToString(CultureInfo.InvariantCulture) : string.Empty;
            }
        }
    }
}
