using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// One step that brings entries saved by an older version up to date. Each Migrate answers
    /// true when it changed the entry, so that the caller saves it; the base step changes nothing.
    /// </summary>
    public class MigrateConnectionAction
    {
        public virtual bool Migrate(Connection connection)
        {
            return false;
        }

        public virtual bool Migrate(IConnectionEngine engine, Connection connection)
        {
            return this.Migrate(connection);
        }

        /// <summary>
        /// Migrates each entry; true when any changed.
        /// </summary>
        public bool Migrate(IConnectionEngine engine, Connection[] connections)
        {
            bool hasChanged = false;
            foreach (var connection in connections ?? new Connection[0])
            {
                hasChanged = this.Migrate(engine, connection) || hasChanged;
            }

            return hasChanged;
        }

        public virtual bool MigrateMyPersonalCredentials(Connection connection)
        {
            return false;
        }
    }
}
