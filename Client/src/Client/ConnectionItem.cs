using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using Android.Text.Style;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Client.CustomComponents;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    /// <summary>
    /// A ConnectionItem represents a node in the connection tree.
    ///
    /// The instances are used to help building the interface, whether it be in the home page
    /// or in recording manager.
    /// </summary>
    public class ConnectionItem
    {
        /// <summary>
        /// Cache for SubConnections only; AddChild and SetChildren never touch it.
        /// </summary>
        private ConnectionItem[] _childArray = null;
        private List<ConnectionItem> _children = new List<ConnectionItem>();
        private DateTime? _date = null;
        
        private Connection _connection = null;

        private string _headerName = "";
        private bool _isHeader = false;
        private  bool _isSearchRoot = false;
        private ConnectionItem _parent = null;

        /// <summary>
        /// Passing a null connection with a null parent makes this item a root.
        /// </summary>
        public ConnectionItem(Connection connection, ConnectionItem parent, bool isSearchRoot = false, DateTime? date = null)
        {
            Connection = connection;
            Parent = parent;
            IsSearchRoot = isSearchRoot;
            Date = date;
        }

        public ConnectionItem(ConnectionItem parent, string headerName, bool isSearchRoot = false)
        {
            // Headers get an empty Connection, so a header with no parent is never reported as a
            // root.
            Connection = new Connection();
            Parent = parent;

            IsHeader = true;
            HeaderName = headerName;
            IsSearchRoot = isSearchRoot;
        }

        public ConnectionItem[] Children
        {
            get
            {
                // Returns a new array on each call, so changes to it never reach the list; this
                // list is separate from the lazily loaded SubConnections.
                return _children.ToArray(); 
            }
        }

        //used in the recording dialog
        public DateTime? Date
        {
            get => _date;
            private set => _date = value;
        }

        public Connection Connection
        {
            get => _connection;
            private set => _connection = value;
        }

        /// <summary>
        /// A null Connection counts as having no sub-connections.
        /// </summary>
        public bool HasSubConnections => Connection?.ShouldSerializeChildren() ?? false;

        public string HeaderName
        {
            get => _headerName;
            private set => _headerName = value;
        }

        /// <summary>
        /// Whether this item is a group used to logically organize connections.
        ///
        /// This includes RDM-typed groups and session config-typed groups (e.g. pseudo, vault, jumpbox).
        ///
        /// Root/search-root nodes are not groups.
        /// </summary>
        public bool IsGroup => !IsRoot && !IsSearchRoot && (Connection != null && ConnectionDefinitionManager.IsGroupType(Connection, false));

        public bool IsHeader
        {
            get => _isHeader;
            private set => _isHeader = value;
        }

        /// <summary>
        /// Whether this item is artificial item created by RDM (only exist on android).
        /// </summary>
        public bool IsRoot => Parent == null && Connection == null;

        public bool IsSearchRoot
        {
            get => _isSearchRoot;
            private set => _isSearchRoot = value;
        }

        public ConnectionItem Parent
        {
            get => _parent;
            set => _parent = value;
        }
        
        /// <summary>
        /// Get the children.
        ///
        /// This lazy loads the children.
        /// </summary>
        public ConnectionItem[] SubConnections
        {
            get
            {
                if (HasSubConnections)
                {
                    if (_childArray == null)
                    {
                        // Loaded on first read only; later reads reuse this array until the stored
                        // child count differs.
                        _childArray = ConnectionItemHelper.LoadConnectionItemArray(Connection.Children, false).Children;
                    }
                    else
                    {
                        //We have children in memory so make sure it's all up to date.
                        if (_childArray.Length != Connection.ChildrenCount)
                        {
                            // Only a change in count triggers a reload; if the children change but
                            // their number stays the same, the cached items stay stale.
                            _childArray = ConnectionItemHelper.LoadConnectionItemArray(Connection.Children, false).Children;
                        }
                    }
                }
                else
                {
                    // Clears the cache whenever there are no sub-connections, so the next read
                    // after children appear loads them fresh.
                    _childArray = new ConnectionItem[0];
                }

                return _childArray;
            }
        }

        /// <summary>
        /// Add a child to the array. Do not add null children to the array!!
        /// </summary>
        /// <param name="child"></param>
        public void AddChild(ConnectionItem child)
        {
            // Adds duplicates as given; nothing here checks for them.
            _children.Add(child);
        }

        public void AddChildren(List<ConnectionItem> newChildren)
        {
            _children.AddRange(newChildren);
        }

        public void SetChildren(List<ConnectionItem> newChildren)
        {
            // Keeps the caller's list itself, so later changes the caller makes to that list show
            // up in Children.
            _children = newChildren;
        }
    }
}
