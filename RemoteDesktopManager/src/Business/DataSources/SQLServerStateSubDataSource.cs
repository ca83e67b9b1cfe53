/*
 * Reports support for state handling and for IsSupportedMarkAsClosedRunnings, and takes all other
 * behaviour from DatabaseStateSubDataSource.
 */
using Daldevel.RemoteDesktopManager.Properties;
using System.Data.Common;
using System.Data.SqlClient;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class SQLServerStateSubDataSource : DatabaseStateSubDataSource
    {
        public override bool IsSupported => true;
        public override bool IsSupportedMarkAsClosedRunnings => true;
    }
}
