using System;

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Results
{
    /// <summary>
    /// What a refresh of entries gives back: whether anything was reloaded, and the entries as they
    /// stand after it (looked up again in the refreshed engine).
    /// </summary>
    public class RefreshConnectionResult
    {
        public RefreshConnectionResult(bool hasRefreshed)
            : this(hasRefreshed, Array.Empty<Connection>())
        {
        }

        public RefreshConnectionResult(bool hasRefreshed, Connection connection)
            : this(hasRefreshed, connection == null ? Array.Empty<Connection>() : new[] { connection })
        {
        }

        public RefreshConnectionResult(bool hasRefreshed, Connection[] connections)
        {
            HasRefreshed = hasRefreshed;
            Connections = connections ?? Array.Empty<Connection>();
        }

        /// <summary>
        /// The first entry, or null when there is none.
        /// </summary>
        public Connection Connection => Connections.Length > 0 ? Connections[0] : null;

        public Connection[] Connections { get; }

        public bool HasRefreshed { get; }
    }
}
