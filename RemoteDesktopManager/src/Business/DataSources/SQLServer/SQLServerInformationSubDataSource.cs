using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources.SQLServer
{
    public class SQLServerInformationSubDataSource : InformationSubDataSource
    {
        protected override string Database
        {
            // This override is used to properly resolve the database scripting variables
            get {
                if (Parent is SQLServerConnectionDataSource sqlServerDataSource)
                {
                    return sqlServerDataSource.ResolvedDatabase;
                }
                else
                {
                   return base.Database;
                }
            }
        }

        protected override string Server
        {
            // This override is used to properly resolve the database scripting variables
            get {
                if (Parent is SQLServerConnectionDataSource sqlServerDataSource)
                {
                    return sqlServerDataSource.ResolvedServer;
                }
                else
                {
                    return base.Server;
                }
            }
        }
    }
}
