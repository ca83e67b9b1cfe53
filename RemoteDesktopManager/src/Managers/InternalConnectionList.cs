/*
 * Keeps a list of connections behind ListLock, along with a cached array and four lookup
 * dictionaries that are built on first read. Every change to the list goes through MarkAsDirty.
 * MarkAsDirty drops the array and all dictionaries, clears the sorted flag and raises Dirty, so
 * the next read rebuilds from the current list. Sort reorders the list in place through
 * ConnectionManager.SortConnection and records that the list is sorted until the next change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class InternalConnectionList
    {
        public List<Connection> List { get; } = new List<Connection>();
        public readonly object ListLock = new object();

        private readonly object connectionsCacheLock = new object();
        /// <summary>
        /// Indexes top-level connections plus the children of legacy parents by ID. Each entry
        /// holds an array because the same ID can appear more than once. A cached dictionary is
        /// returned without locking. If building fails, null is returned and nothing is cached, so
        /// the next read tries again.
        /// </summary>
        public Dictionary<Guid, Connection[]> ConnectionsCached
        {
            get
            {
                if (connectionsCached != null)
                    return connectionsCached;
                lock (connectionsCacheLock)
                {
                    try
                    {
                        return this.connectionsCached = this.List.Concat(this.List.Where(c => c.HasChildrenLegacy).ToList().SelectMany(d => d.Children)).GroupBy(c => c.ID, r => r).ToDictionary(t => t.Key, f => f.ToArray());
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
        }

        public int Count => List.Count;

        private readonly object groupsLock = new object();
        /// <summary>
        /// Maps each GroupMain value to the first Group-type connection with that value; later
        /// duplicates are dropped. If the first attempt throws, the build is retried after copying
        /// the list with ToList before filtering.
        /// </summary>
        public Dictionary<string, Connection> GroupsCached
        {
            get
            {
                if (groups != null)
                    return groups;
                lock (groupsLock)
                {
                    try
                    {
                        return this.groups = this.List.Where(c => null != c && c.ConnectionType == ConnectionType.Group)
                            .ToList().GroupBy(t => t.GroupMain, r => r).ToDictionary(t => t.Key, f => f.FirstOrDefault());
                    }
                    catch
                    {
                        return this.groups = this.List.ToList().Where(c => null != c && c.ConnectionType == ConnectionType.Group)
                            .GroupBy(t => t.GroupMain, r => r).ToDictionary(t => t.Key, f => f.FirstOrDefault());
                    }
                }
            }
        }
        private bool isSorted;
        /// <summary>
        /// Stays true from any change until a Sort call completes.
        /// </summary>
        public bool IsDirty => !isSorted;

        private readonly object parentsLegacyLock = new object();
        /// <summary>
        /// Maps each child ID to the first legacy parent whose Children contains it. This lets a
        /// child find its parent without scanning the list.
        /// </summary>
        public Dictionary<Guid, Connection> ParentsLegacyCached
        {
            get
            {
                if (parentsLegacy != null)
                    return parentsLegacy;

                lock (parentsLegacyLock)
                {
                    try
                    {
                        return this.parentsLegacy = this.List.Where(c => null != c && c.HasChildrenLegacy).ToArray().SelectMany(parentConnection => parentConnection.Children.Select(childConnection => new KeyValuePair<Guid, Connection>(childConnection.ID, parentConnection))).GroupBy(kv => kv.Key).ToDictionary(kv => kv.Key, kv => kv.FirstOrDefault().Value);
                    }
                    catch
                    {
                        return this.parentsLegacy = this.List.ToArray().Where(c => null != c && c.HasChildrenLegacy).SelectMany(parentConnection => parentConnection.Children.Select(childConnection => new KeyValuePair<Guid, Connection>(childConnection.ID, parentConnection))).GroupBy(kv => kv.Key).ToDictionary(kv => kv.Key, kv => kv.FirstOrDefault().Value);
                    }
                }
            }
        }

        private readonly object subConnectionsLock = new object();
        /// <summary>
        /// Groups sub-connections under a key made of GroupMain, a backslash, then ParentID. For
        /// example, GroupMain "Servers" gives keys starting "Servers\".
        /// </summary>
        public Dictionary<string, Connection[]> SubConnectionsCached
        {
            get
            {
                if (subConnections != null)
                    return subConnections;
                lock (subConnectionsLock)
                {
                    try
                    {
                        return this.subConnections = this.List.Where(c => null != c && c.IsSubConnection).ToArray().GroupBy(c => c.GroupMain + "\\" + c.ParentID).ToDictionary(kv => kv.Key, kv => kv.ToArray());
                    }
                    catch
                    {
                        return this.subConnections = this.List.ToArray().Where(c => null != c && c.IsSubConnection).GroupBy(c => c.GroupMain + "\\" + c.ParentID).ToDictionary(kv => kv.Key, kv => kv.ToArray());
                    }

                }
            }
        }

        public event Action Dirty;

        public void Add(Connection connection)
        {
            if (connection == null)
                return;

            lock (ListLock)
            {
                this.List.Add(connection);
                MarkAsDirty();
            }
        }

        /// <summary>
        /// Null entries are filtered out before the add. On a development computer, a null entry
        /// makes the method throw ArgumentException, but only after the lock is released and the
        /// non-null items have been added. If nothing non-null remains, the method returns early,
        /// without marking the list dirty and without throwing.
        /// </summary>
        public void AddRange(Connection[] connections)
        {
            var hasNullConnectionInArray = false;
            lock (ListLock)
            {
                hasNullConnectionInArray = SystemManager.IsDevelopmentComputer && connections != null && connections.Any(c => null == c);
                connections = connections?.Where(c => null != c).ToArray();
                if (ArrayUtils.IsNullOrEmpty(connections))
                    return;

                this.List.AddRange(connections);
                MarkAsDirty();
            }

            //throw an exception on the caller thread to trace the error
            if(hasNullConnectionInArray)
                throw new ArgumentException("[RDMM-4018] - Null connection added to InternalConnectionList - Contact jdoe or asmith.");
        }

        /// <summary>
        /// Reads Count without taking ListLock.
        /// </summary>
        public bool Any()
        {
            return this.List.Count != 0;
        }

        public void Clear()
        {
            lock (ListLock)
            {
                this.List.Clear();
                MarkAsDirty();
            }
        }

        /// <summary>
        /// The dictionaries are cleared before being set to null, so any caller still holding one
        /// sees it empty. The groups dictionary is only set to null. Dirty is raised after every
        /// cache has been reset.
        /// </summary>
        public void MarkAsDirty()
        {
            isSorted = false;
            array = null;
            lock (connectionsCacheLock)
            {
                connectionsCached?.Clear();
                connectionsCached = null;
            }
            lock (groupsLock)
            {
                groups = null;
            }
            lock (parentsLegacyLock)
            {
                parentsLegacy?.Clear();
                parentsLegacy = null;
            }
            lock (subConnectionsLock)
            {
                subConnections?.Clear();
                subConnections = null;

            }
            Dirty?.Invoke();
        }

        /// <summary>
        /// Marks the list dirty only when at least one item was removed.
        /// </summary>
        public void RemoveAll(Predicate<Connection> match)
        {
            lock (ListLock)
            {
                if (this.List.RemoveAll(match) > 0)
                    MarkAsDirty();
            }
        }

        /// <summary>
        /// Marks the list dirty whether or not a matching ID was found.
        /// </summary>
        public void RemoveByID(Connection connection)
        {
            if (connection == null)
                return;
            lock (ListLock)
            {
                this.List.Remove(c => c.ID == connection.ID);
                MarkAsDirty();
            }
        }

        public void RemoveByReference(Connection connection)
        {
            if (connection == null)
                return;
            lock (ListLock)
            {
                // List.Remove deletes the first item equal to the argument under the default
                // equality comparer.
                this.List.Remove(connection);
                MarkAsDirty();
            }
        }

        /// <summary>
        /// Returns early on an empty list, while a sort is already running, or when the list is
        /// already sorted and forceSort is false. The cached array is dropped because its order no
        /// longer matches the list. The lookup dictionaries are left as they are.
        /// </summary>
        public void Sort(bool forceSort = false)
        {
            try
            {
                if (isSorting || this.List.Count == 0)
                    return;

                if (isSorted && !forceSort)
                    return;
                isSorting = true;

                SortConnections();
                array = null;
                this.isSorted = true;
            }
            catch(Exception e)
            {
                LogManager.LogDebug(e);
            }
            finally
            {
                isSorting = false;
            }
        }

        /// <summary>
        /// Builds the snapshot array once and shares the same instance with every caller until the
        /// next change or sort.
        /// </summary>
        public Connection[] ToArray()
        {
            lock (ListLock)
                return array ?? (array = List.ToArray());
        }

        #region PrivateMethods

        private bool isSorting;
        private Connection[] array;
        private Dictionary<Guid, Connection[]> connectionsCached;
        private Dictionary<string, Connection> groups;
        private Dictionary<Guid, Connection> parentsLegacy;
        private Dictionary<string, Connection[]> subConnections;

        /// <summary>
        /// VariableManager.Initialize runs before the list is sorted under ListLock. Errors during
        /// the sort are logged here and not rethrown.
        /// </summary>
        private void SortConnections()
        {
            VariableManager.Initialize();
            try
            {
                lock (ListLock)
                    this.List.Sort(ConnectionManager.SortConnection);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }
        }

        #endregion
    }
}
