using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Keeps connections in insertion order with no duplicates, using the dictionary for lookups
    /// and the list for ordered access.
    /// </summary>
    public class ConnectionIndexContainer
    {
        /// <summary>
        /// Keys use Connection's own equality, so what counts as a duplicate depends on how
        /// Connection defines it.
        /// </summary>
        private readonly Dictionary<Connection, Connection> m_dictionnary = new Dictionary<Connection, Connection>();

        public int Count
        {
            get
            {
                return m_ItemList.Count;
            }
        }

        public Connection[] Items
        {
            get
            {
                // Returns a copy, so callers cannot change the container through this array.
                return m_ItemList.ToArray();
            }
        }

        //we need both a dictionnary for fast query and a list for fast indexing;
        private readonly List<Connection> m_ItemList = new List<Connection>();

        /// <summary>
        /// A second Add of an equal connection is silently ignored. A null connection throws from
        /// the dictionary.
        /// </summary>
        public void Add(Connection connection)
        {
            if(m_dictionnary.ContainsKey(connection))
                return;
                m_dictionnary.Add(connection, connection);
            
            m_ItemList.Add(connection);
        }


        public void AddRange(Connection[] connections)
        {
            if(ArrayUtils.IsNullOrEmpty(connections))
                return;


            //it better to use the internal array instead of Add many time because it really a lot faster
            if (m_ItemList.Count == 0)
            {
                // This bulk path skips the per-item duplicate check, so the list can hold
                // duplicates and nulls that the dictionary does not.
                m_ItemList.AddRange(connections);

                foreach (Connection connection in connections)
                {
                    if (connection == null)
                        continue;

                    try
                    {
                        // Throws ArgumentException on a repeated key; it is logged and skipped so
                        // the rest of the range still gets indexed.
                        m_dictionnary.Add(connection, connection);
                    }
                    catch(ArgumentException ex)
                    {
                        BusinessManager.LogService.LogDebug(ex);
                        //ignored because we can have double outer
                        //connection
                    }

                }
            }
            else
            {
                // Once items exist, each goes through Add so duplicates are filtered against the
                // current content.
                foreach (Connection connection in connections)
                {
                    Add(connection);
                }
            }
        }
    }
}
