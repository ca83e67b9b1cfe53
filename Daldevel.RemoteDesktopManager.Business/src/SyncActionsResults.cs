/*
 * Groups the connections a sync produced by outcome: found, new, deleted, expired, moved, updated
 * and added-item-ID. Each array starts empty.
 */
namespace Daldevel.RemoteDesktopManager.Business;

public class SyncActionsResults
{
    public Connection[] AddedItemIDConnections = [];
    public Connection[] DeletedConnections = [];
    public Connection[] ExpiredConnections = [];
    public Connection[] FoundConnections = [];
    public Connection[] MovedConnections = [];
    public Connection[] NewConnections = [];
    public Connection[] UpdatedConnections = [];
}
