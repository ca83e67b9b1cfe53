using System;
using System.Collections;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Entries paired with the engine (data source) each comes from, in the order they were added;
    /// views over several vaults hand these around.
    /// </summary>
    public class ConnectionCollection : IEnumerable<(ConnectionEngine Engine, Connection CurrentConnection)>
    {
        private readonly List<(ConnectionEngine Engine, Connection CurrentConnection)> items = new List<(ConnectionEngine Engine, Connection CurrentConnection)>();

        public int Length => items.Count;

        public void Add(ConnectionEngine engine, Connection connection)
        {
            items.Add((engine, connection));
        }

        public void AddRange(ConnectionEngine engine, IEnumerable<Connection> connections)
        {
            foreach (var connection in connections)
            {
                items.Add((engine, connection));
            }
        }

        /// <summary>
        /// Keeps only the pairs the predicate accepts.
        /// </summary>
        public void Filter(Func<ConnectionEngine, Connection, bool> predicate)
        {
            items.RemoveAll(item => !predicate(item.Engine, item.CurrentConnection));
        }

        public IEnumerator<(ConnectionEngine Engine, Connection CurrentConnection)> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
