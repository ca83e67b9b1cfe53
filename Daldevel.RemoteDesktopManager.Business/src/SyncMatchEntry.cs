/*
 * Copies a connection's ID, name, host, group, type and subtype at construction and keeps a
 * reference to the connection, with a Selected flag that starts false. The copied fields do not
 * follow later changes to the connection.
 */
namespace Daldevel.RemoteDesktopManager.Business;

public class SyncMatchEntry
{
    public SyncMatchEntry(Connection connection)
    {
        Connection = connection;
        ConnectionId = connection.ID;
        Name = connection.Name;
        Host = connection.Host;
        Group = connection.Group;
        ConnectionType = connection.ConnectionType;
        ConnectionSubType = connection.ConnectionSubType;
        Selected = false;
    }

    public Connection Connection { get; }

    public Guid ConnectionId { get; }

    public string ConnectionSubType { get; }

    public ConnectionType ConnectionType { get; }

    public string Group { get; }

    public string Host { get; }

    public string Name { get; }

    public bool Selected { get; set; }
}
