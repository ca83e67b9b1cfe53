/*
 * Serializable connection string paired with the provider and data source kinds it targets. A new
 * instance starts with an empty string, and the DefaultValue attributes let XmlSerializer omit
 * each member that equals the listed value.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataConnectionString
    {
        public DataConnectionString()
        {
            this.ConnectionString = string.Empty;
        }

        [DefaultValue("")]
        public string ConnectionString { get; set; }

        [DefaultValue(ConnectionStringDataProviderType.SqlDataProvider)]
        public ConnectionStringDataProviderType DataProviderType { get; set; }

        [DefaultValue(ConnectionStringDataSourceType.SqlDataSource)]
        public ConnectionStringDataSourceType DataSourceType { get; set; }
    }
}
