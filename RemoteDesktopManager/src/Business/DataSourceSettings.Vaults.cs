using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The data source settings the GTK system settings pages edit that DataSourceSettings.cs doesn't
    /// list: the vault's role override and templates, the ticketing filter and enforcement, the
    /// auto-lock on close and reconnect, the portable licenses and the dashboard configuration.
    /// </summary>
    public partial class DataSourceSettings
    {
        public SecurityRoleOverride VaultSecurityRoleOverride { get; set; }

        /// <summary>The templates of the vault (its root templates).</summary>
        public Connection[] VaultTemplates { get; set; } = Array.Empty<Connection>();

        public string TicketingServiceFilterName { get; set; } = string.Empty;

        public DefaultBoolean AutoLockOnClose { get; set; }

        public DefaultBoolean AutoLockAutomaticallyReconnectOnActivity { get; set; }

        public bool AllowPortableLicense { get; set; }

        public int PortableLicenseDurationInDays { get; set; }

        public Enums.DashboardConfigurationMode DashboardConfigurationMode { get; set; }

        /// <summary>
        /// The largest attachment a data source without a server limit accepts: the default upload
        /// limit of a server's information (WebServerInfo.MaxUploadSizeByte).
        /// </summary>
        [XmlIgnore]
        public long FileSizeAboluteMaxBytes => 104857600;
    }
}
