/*
 * Holds the outcome of synchronizing one source: the new, deleted, expired, moved, updated and
 * added-item-ID entries, each kept in its own private list. The constructor copies the given
 * arrays in. Each property returns a fresh array, so callers cannot change the stored lists,
 * although the entries themselves are shared.
 */
using System.Collections.Generic;
using System.Linq;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SyncConnectionAction
    {
        /// <summary>
        /// Each list starts empty and stays empty when its matching argument is null or empty.
        /// </summary>
        readonly List<Connection> addedItemIDConnections = new List<Connection>();
        readonly List<Connection> deletedConnections = new List<Connection>();
        readonly List<Connection> expiredConnections = new List<Connection>();
        readonly List<Connection> movedConnections = new List<Connection>();
        readonly List<Connection> newConnections = new List<Connection>();                                           
        readonly List<Connection> updatedConnections = new List<Connection>();

        /// <summary>
        /// The argument order differs from the property order: new, deleted, expired, moved,
        /// updated, then added-item-ID. Swapping two arrays would file entries under the wrong
        /// action.
        /// </summary>
        public SyncConnectionAction(Connection source, Connection[] newConnections, Connection[] deletedConnections, Connection[] expiredConnections,
            Connection[] movedConnections, Connection[] updatedConnections, Connection[] addedItemIDConnections)
        {
            Source = source;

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
            if (!ArrayUtils.IsNullOrEmpty(addedItemIDConnections))
            {
                this.addedItemIDConnections.AddRange(addedItemIDConnections);
            }
        }

        /// <summary>
        /// Each read allocates a new array copy, so cache the result when reading it repeatedly.
        /// </summary>
        public Connection[] AddedItemIDConnections => addedItemIDConnections.ToArray();
        public Connection[] DeletedConnections => deletedConnections.ToArray();
        public Connection[] ExpiredConnections => expiredConnections.ToArray();
        public Connection[] MovedConnections => movedConnections.ToArray();
        public Connection[] NewConnections => newConnections.ToArray();
        /// <summary>
        /// Set once in the constructor and not checked, so it may be null.
        /// </summary>
        public Connection Source { get; private set; }
        public Connection[] UpdatedConnections => updatedConnections.ToArray();
    }
}
