/*
 * Handbook sub-data source for MySQL that adds nothing to the database handbook base class.
 */
using System.Data.Common;
using System.Data.SQLite;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class MySQLHandbookSubDataSource : DatabaseHandbookSubDataSource
    {
    }
}
