using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The entries a temporary access request covers: the requested entry with the entries it links
    /// to, the entries of the group or root it stands for, each with its own linked entries, and all
    /// those linked entries together.
    /// </summary>
    public class AccessRequestEntryStructure
    {
        public (Connection, Connection[]) Owner { get; set; }

        public (Connection, Connection[])[] ConnectionsInGroup { get; set; } = Array.Empty<(Connection, Connection[])>();

        public Connection[] LinkedConnections { get; set; } = Array.Empty<Connection>();
    }
}
