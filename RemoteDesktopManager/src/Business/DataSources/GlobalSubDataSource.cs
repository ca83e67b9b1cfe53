/*
 * Changes connections in the parent data source and then refreshes the global connection manager
 * for that parent. Each public method runs an overridable Do* step first and calls Refresh only
 * after it returns, so subclasses can change how connections are stored while the refresh still
 * follows.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class GlobalSubDataSource : SubDataSource
    {
        public void Add(Connection connection)
        {
            DoAdd(connection);
            GlobalConnectionManager.Refresh(Parent);
        }

        public void AddConnections(Connection[] connections)
        {
            DoAddConnections(connections);
            GlobalConnectionManager.Refresh(Parent);
        }

        public void Delete(Connection connection)
        {
            DoDelete(connection);
            GlobalConnectionManager.Refresh(Parent);
        }

        public void Edit(Connection connection)
        {
            DoEdit(connection);
            GlobalConnectionManager.Refresh(Parent);
        }

        protected virtual void DoAdd(Connection connection)
        {
            // DoEdit makes this same call with null, so adding and editing store a connection
            // identically unless a subclass overrides one.
            Parent.SaveConnection(connection, null);
        }

        protected virtual void DoAddConnections(Connection[] connections)
        {
            Parent.SaveConnections(connections);
        }

        protected virtual void DoDelete(Connection connection)
        {
            Parent.DeleteConnection(connection);
        }

        protected virtual void DoEdit(Connection connection)
        {
            Parent.SaveConnection(connection, null);
        }
    }
}
