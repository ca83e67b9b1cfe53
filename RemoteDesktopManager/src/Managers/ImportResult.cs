/*
 * Tallies the outcome of an import: the connections given to it, the distinct connections added,
 * and counts of entries skipped, overwritten or ignored. The importing code records each outcome
 * with one call at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class ImportResult
    {
        private readonly List<Connection> _added = new List<Connection>();
        private int _addCount;
        private Connection[] _connections;
        private int _ignoreCount;
        private int _overwriteCount;
        private int _skipCount;

        public ImportResult(Connection[] connections)
        {
            Connections = connections;
        }

        public int AddCount
        {
            get { return _addCount; }
            private set { _addCount = value; }
        }

        /// <summary>
        /// Returns a new array on each read, so callers cannot change the internal list.
        /// </summary>
        public Connection[] Added
        {
            get { return _added.ToArray(); }
        }

        public Connection[] Connections
        {
            get { return _connections; }
            private set { _connections = value; }
        }

        public int IgnoreCount
        {
            get { return _ignoreCount; }
            private set { _ignoreCount = value; }
        }

        public int NotificationCount
        {
            // Counts every outcome other than an add; for example, 2 skips, 1 overwrite and 0
            // ignores give 3.
            get { return SkipCount + OverwriteCount + IgnoreCount; }
        }

        public int OverwriteCount
        {
            get { return _overwriteCount; }
            private set { _overwriteCount = value; }
        }

        public int SkipCount
        {
            get { return _skipCount; }
            private set { _skipCount = value; }
        }

        public void Add(Connection connection)
        {
            // Null connections and repeated ones, as List.Contains judges equality, are dropped
            // without being counted, so AddCount always equals the length of Added.
            if (connection == null)
            {
                return;
            }

            if (_added.Contains(connection))
            {
                return;
            }

            AddCount++;
            _added.Add(connection);
        }

        public void Ignore()
        {
            IgnoreCount++;
        }

        public void Overwrite()
        {
            OverwriteCount++;
        }

        public void Skip()
        {
            SkipCount++;
        }
    }
}
