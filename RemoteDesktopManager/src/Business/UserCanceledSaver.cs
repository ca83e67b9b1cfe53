/*
 * Tracks which data sources the user cancelled while at least one saver is alive. Each saver joins
 * a static list on creation. UserCancel records a data source in every live saver, and
 * IsUserCancelled asks whether any saver holds it. Dispose clears the saver and removes it, so
 * cancellations last only as long as the saver's scope.
 */
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class UserCanceledSaver : System.IDisposable
    {
        private readonly List<BaseConnectionDataSource> dataSources = new List<BaseConnectionDataSource>();

        private static readonly List<UserCanceledSaver> savers = new List<UserCanceledSaver>();

        public static UserCanceledSaver[] Savers => savers.ToArray();

        public bool UserCanceled { get; set; }

        public UserCanceledSaver()
        {
            savers.Add(this);
        }

        public static bool IsUserCancelled(BaseConnectionDataSource dataSource)
        {
            return savers.Any(s => s.dataSources.Contains(dataSource));
        }

        public static void UserCancel(BaseConnectionDataSource dataSource)
        {
            savers.ForEach(s => s.Register(dataSource));
        }

        public void Dispose()
        {
            dataSources.Clear();
            savers.Remove(this);
        }

        private void Register(BaseConnectionDataSource dataSource)
        {
            dataSources.Add(dataSource);
        }
    }
}
