/*
 * Describes a MySQL data source: its icons, category, type, usage and display name, plus a flag
 * that marks it as removed. Its data operations return fixed results without contacting any
 * server: validation succeeds, the connection list is null, save and delete report false, and
 * creating a database connection throws a user-cancel exception. Assign lets the base class run
 * first, then copies this instance's credential and timeout settings onto the data source passed
 * in.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Data;

using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Drawing;
using DataTable = System.Data.DataTable;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class MySQLConnectionDataSource : DatabaseConnectionDataSource
    {
        public override Image DashboardImageLarge => ImageResources.DashboardMySQLLarge;
        
        public override Image ImageLarge => ImageResources.GetSvgLargeImage(SvgNames.MySQL, ImagePaletteType.MySQL);
        public override Image ImageSmall => ImageResources.GetSvgSmallImage(SvgNames.MySQL, ImagePaletteType.MySQL);

        /// <summary>
        /// Reports success for every call; logInfo, parentWindow and showUpgrade are never read.
        /// </summary>
        public override bool ValidateDatabase(Action<string> logInfo, IWindow parentWindow,
            bool showUpgrade)
        {
            return true;
        }

        /// <summary>
        /// The MySQL server's host name (the data source information page shows it).
        /// </summary>
        public string Host { get; set; }

        public DataTable GetDatabasesWithRemovedSystemDatabases(string connectionString)
        {
            return null;
        }

        public override string ConnectionString => string.Empty;        

        public override DataSourceCategory DataSourceCategory => DataSourceCategory.Database;

        public override DataSourceType DataSourceType => DataSourceType.MySQL;

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Private;

        public override bool IsRemoved => true; // Remove from configuration window

        public override string SvgName => SvgNames.MySQL;

        public override string TypeName => BusinessResources.DataSourceType_MySQL;

        private string GetResolvedHost()
        {
            return string.Empty;
        }

        private void ShowLogin()
        {
            
        }

        private Exception TestConnection(string userName, string password)
        {
            return null;
        }

        /// <summary>
        /// Each new instance starts with a CommandTimeout of 60, and Assign carries that value to
        /// the target.
        /// </summary>
        public MySQLConnectionDataSource()
        {
            CommandTimeout = 60;
        }

        /// <summary>
        /// The copy runs from this instance into the argument: the argument's fields are
        /// overwritten with this object's values.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            // For any argument that is not a MySQL data source, including null, only the base
            // assignment takes effect.
            var rdsSQLConnectionDataSource = dataSource as MySQLConnectionDataSource;
            if (rdsSQLConnectionDataSource == null)
            {
                return;
            }

            rdsSQLConnectionDataSource.Database = Database;
            rdsSQLConnectionDataSource.AlwaysAskForPassword = AlwaysAskForPassword;
            rdsSQLConnectionDataSource.ConnectionPassword = ConnectionPassword;
            rdsSQLConnectionDataSource.ConnectionUserName = ConnectionUserName;
            rdsSQLConnectionDataSource.CommandTimeout = CommandTimeout;
            rdsSQLConnectionDataSource.UserNameEditable = UserNameEditable;
            rdsSQLConnectionDataSource.AdvancedParameters = AdvancedParameters;
        }

        /// <summary>
        /// Every call throws whatever master and connectTimeout are, so no IDbConnection is ever
        /// returned.
        /// </summary>
        public override IDbConnection CreateDbConnection(bool master, int? connectTimeout = null)
        {
            throw new UserCancelConnectionException();
        }

        public override bool DeleteConnection(Connection connection)
        {
            return false;
        }

        public override Connection[] GetConnections(ConnectionEngine engine = null)
        {
            return null;
        }

        /// <summary>
        /// The nullable result is always false here, never null or true.
        /// </summary>
        public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null)
        {
            return false;
        }

        /// <summary>
        /// The transaction is ignored, and the shared empty settings instance is returned.
        /// </summary>
        internal override DataSourceSettings GetDataSourceSettings(IDbTransaction dbTransaction)
        {
            return DataSourceSettings.EmptyDataSourceSettings;
        }
    }
}
