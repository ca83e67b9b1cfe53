using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.DetailViews
{
    public partial class ConnectionLogListView
    {
        /// <summary>
        /// The logs of the entry, read through the given engine.
        /// </summary>
        public ConnectionLogListView(ConnectionEngine engine, Connection connection) : this(connection)
        {
            this.engine = engine;
        }
    }
}
