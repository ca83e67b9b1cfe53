/*
 * Adds nothing to DatabaseTodoSubDataSource; it differs only by type.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources.SQLServer
{
    public class SQLServerTodoSubDataSource : DatabaseTodoSubDataSource
    {
    }
}
