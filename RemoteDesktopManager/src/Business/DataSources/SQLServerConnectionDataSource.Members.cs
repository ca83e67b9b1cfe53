using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public partial class SQLServerConnectionDataSource
    {
        /// <summary>
        /// The Azure AD application registration the data source signs in through.
        /// </summary>
        [DefaultValue("")]
        public string AzureApplicationID { get; set; }

        [DefaultValue("")]
        public string AzureRedirectUri { get; set; }

        /// <summary>
        /// Whether the database is the store of a server (RDMS) rather than used directly: the vault
        /// screens then hide what the server manages.
        /// </summary>
        [DefaultValue(false)]
        public bool IsRDMSMode { get; set; }
    }
}
