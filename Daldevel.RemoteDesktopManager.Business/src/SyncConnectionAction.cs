/*
 * Records, for one source connection, which connections a sync placed in each outcome category.
 * The constructor copies each given array into a private list. Each property returns a new array
 * built from its list, so callers cannot change the stored lists, although the Connection objects
 * themselves are shared. The found, new, deleted, expired, moved and updated arguments may be null
 * or empty and then leave their lists empty.
 */
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business;

public class SyncConnectionAction
{
    private readonly List<Connection> addedItemIDConnections = [];
    private readonly List<Connection> deletedConnections = [];
    private readonly List<Connection> expiredConnections = [];
    private readonly List<Connection> foundConnections = [];
    private readonly List<Connection> movedConnections = [];
    private readonly List<Connection> newConnections = [];
    private readonly List<Connection> updatedConnections = [];

    public SyncConnectionAction(Connection source, Connection[] foundConnections, Connection[] newConnections,
        Connection[] deletedConnections, Connection[] expiredConnections, Connection[] movedConnections,
        Connection[] updatedConnections, Connection[] addedItemIDConnections)
    {
        Source = source;

        if (!ArrayUtils.IsNullOrEmpty(foundConnections))
        {
            this.foundConnections.AddRange(foundConnections);
        }

        if (!ArrayUtils.IsNullOrEmpty(newConnections))
        {
            this.newConnections.AddRange(newConnections);
        }

        if (!ArrayUtils.IsNullOrEmpty(deletedConnections))
        {
            this.deletedConnections.AddRange(deletedConnections);
        }

        if (!ArrayUtils.IsNullOrEmpty(expiredConnections))
        {
            this.expiredConnections.AddRange(expiredConnections);
        }

        if (!ArrayUtils.IsNullOrEmpty(movedConnections))
        {
            this.movedConnections.AddRange(movedConnections);
        }

        if (!ArrayUtils.IsNullOrEmpty(updatedConnections))
        {
            this.updatedConnections.AddRange(updatedConnections);
        }

        this.addedItemIDConnections.AddRange(addedItemIDConnections);
    }

    /// <summary>
    /// Every read allocates a fresh copy, so read it once when looping.
    /// </summary>
    public Connection[] AddedItemIDConnections => addedItemIDConnections.ToArray();

    public Connection[] DeletedConnections => deletedConnections.ToArray();

    public Connection[] ExpiredConnections => expiredConnections.ToArray();

    public Connection[] FoundConnections => foundConnections.ToArray();

    public Connection[] MovedConnections => movedConnections.ToArray();

    public Connection[] NewConnections => newConnections.ToArray();

    /// <summary>
    /// Fixed at construction because the setter is private.
    /// </summary>
    public Connection Source { get; private set; }

    public Connection[] UpdatedConnections => updatedConnections.ToArray();
}
