/*
 * Turns an array of Connection objects into the groups and rows of a connection list.
 * LoadConnectionList clears the shared _list and passes each connection, and unless
 * IgnoreSubConnection is set its direct children, through DataImport. DataImport filters by
 * options and connection type, finds or creates a group, and builds a ListItem tagged with the
 * connection; all items are added together at the end. Column values come from the ColumnData
 * entries that InitializeAvailableColumns registers in the constructor. Flags such as Group,
 * AllowGroups, AllowCredentials and LoadedGroup are read for every item, so set them before
 * calling LoadConnectionList.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client
{
    public class ConnectionListViewModel : BaseConnectionListViewModel
    {
        /// <summary>
        /// These names match Name values registered in InitializeAvailableColumns, so
        /// GetColumnBinding can resolve each of them.
        /// </summary>
        private const string DescriptionColumn = "Description";
        private const string HostColumn = "Host";
        private const string NameColumn = "Name";
        private const string ParameterColumn = "Parameter";
        private const string TypeColumn = "Type";
        private const string UserNameColumn = "UserName";

        /// <summary>
        /// Backs both the List property and the ListItemRenamed event; LoadConnectionList clears
        /// its groups and items on every load, so nothing from an earlier load remains.
        /// </summary>
        private readonly IList _list = new List();

        private string[] _connectionColumnsText;
        /// <summary>
        /// Filled on first read of ConnectionColumns; in this class only the string part (Item1) of
        /// each pair is read, by GetPropertyValue.
        /// </summary>
        private ValueTuple<string, int>[] _connectionColumns;
        /// <summary>
        /// Starts as an empty array rather than null, so ImportColumnValues adds no sub-items until
        /// a caller assigns columns instead of throwing in its foreach.
        /// </summary>
        private ConnectionListViewModel.ColumnData[] _displayedColumns = new ConnectionListViewModel.ColumnData[0];
        private bool _allowCredentials;
        private bool _allowGroups;
        private List<ColumnBinding> _availableColumns;
        private List<ConnectionListViewModel.ColumnData> _availableColumnList;
        private bool _group;
        private string _loadedGroup;
        private bool _showSubConnectionParentName;

        #region public event

        public event RenameListItemEventHandler ListItemRenamed { add => _list.ListItemRenamed += value; remove => _list.ListItemRenamed -= value; }
        public event ConnectionListViewModel.LoadItemStyleValue OnLoadItemStyleValue;
        public event ConnectionListViewModel.ParseColumnValue OnParseColumnValue;
        #endregion

        /// <summary>
        /// Columns are registered first so name lookups work at once; Group and
        /// ShowSubConnectionParentName default to true, while AllowGroups and AllowCredentials stay
        /// false, so DataImport drops group and credential entries until a caller enables them.
        /// </summary>
        public ConnectionListViewModel()
        {
            InitializeAvailableColumns();

            Group = true;
            ShowSubConnectionParentName = true;
        }

        /// <summary>
        /// Built once and cached; the index passed to GetPropertyValue follows this order, for
        /// example index 3 resolves to "Description".
        /// </summary>
        public ValueTuple<string, int>[] ConnectionColumns
        {
            get
            {
                if (_connectionColumns == null)
                {
                    _connectionColumns = new ValueTuple<string, int>[5]
                    {
           new ValueTuple<string, int>("Name", 200),
           new ValueTuple<string, int>("Parameter", 100),
           new ValueTuple<string, int>("UserName", 100),
           new ValueTuple<string, int>("Description", 350),
           new ValueTuple<string, int>("Type", 100)
                    };
                }
                return this._connectionColumns;
            }
        }

        public string[] ConnectionColumnsText
        {
            get { return _connectionColumnsText; }
            set { _connectionColumnsText = value; }
        }

        public bool AllowCredentials
        {
            get { return _allowCredentials; }
            set { _allowCredentials = value; }
        }
        public bool AllowGroups
        {
            get { return _allowGroups; }
            set { _allowGroups = value; }
        }

        public List<ColumnBinding> AvailableColumns
        {
            get => _availableColumns;
            private set => this._availableColumns = value;
        }

        public List<ConnectionListViewModel.ColumnData> AvailableColumnList
        {
            get => this._availableColumnList;
            private set => this._availableColumnList = value;
        }

        public ConnectionListViewModel.ColumnData[] DisplayedColumns
        {
            get { return _displayedColumns; }
            set { _displayedColumns = value; }
        }
        public bool Group
        {
            get { return _group; }
            set { _group = value; }
        }

        public IList List => _list;

        public string LoadedGroup
        {
            get { return _loadedGroup; }
            set { _loadedGroup = value; }
        }

        public bool ShowSubConnectionParentName
        {
            get { return _showSubConnectionParentName; }
            set { _showSubConnectionParentName = value; }
        }

        #region public method

        /// <summary>
        /// Scans the loaded items in order and returns the first whose Tag is a Connection with the
        /// given ID and a GroupMain equal to groupName under ordinal, case-sensitive comparison.
        /// Items with another kind of Tag are skipped, and null comes back when the list is empty
        /// or nothing matches.
        /// </summary>
        public override object FindItem(Guid connectionID, string groupName)
        {
            if (_list.Items.Count == 0)
                return null;

            foreach (IListItem item in _list.Items)
            {
                var connection = item.Tag as Connection;
                if (connection != null)
                {
                    // The switch on a bool acts as an if: only an ID match goes on to the group
                    // test, and the break leaves the switch, not the loop, so scanning continues
                    // after a group mismatch.
                    switch (connection.ID == connectionID)
                    {
                        case true:
                            if (connection.GroupMain == groupName)
                                return item;
                            break;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A null array is treated as empty, so the list is still cleared. The whole load runs
        /// inside a profiling scope that is disposed when the method returns.
        /// </summary>
        public override void LoadConnectionList(Connection[] connections)
        {
            using (DebugStopwatchManager.Create("RefreshList", true, ProfilerLevel.Level2))
            {
                if (connections == null)
                {
                    connections = new Connection[0];
                }

                // Runs before any item is built, so any column setup it performs applies to every
                // row of this load.
                InitializeDisplayedColumns();
                List<IListItem> items = new List<IListItem>();
                // Groups are cleared before import because DataImport reuses any group
                // FindListGroup returns, which would otherwise pick up groups left over from a
                // previous load.
                _list.Groups.Clear();
                _list.Items.Clear();

                // Children are imported right after their parent and only one level deep; children
                // of a child are not visited here.
                foreach (Connection connection in connections)
                {
                    DataImport(connection, items);
                    if (!IgnoreSubConnection)
                    {
                        foreach (Connection connection1 in connection.Children)
                            DataImport(connection1, items);
                    }
                }
                // Items are gathered in a local list while groups fill up, then handed to
                // _list.Items in a single AddRange after the group notification.
                _list.Groups.SendChangeNotification();
                _list.Items.AddRange(items.ToArray());
            }
        }
        #endregion

        #region protected method
        /// <summary>
        /// Maps a position in ConnectionColumns to its column name and reads that column through
        /// GetColumnValue. A null connection or an index at or past the end yields an empty string
        /// without raising OnParseColumnValue; for example i = 1 reads the "Parameter" column.
        /// </summary>
        protected string GetPropertyValue(Connection connection, int i)
        {
            if (connection == null || ConnectionColumns.Length <= i)
            {
                return string.Empty;
            }
            return GetColumnValue(connection, ConnectionColumns[i].Item1);
        }

        protected void InvokeOnLoadItemStyleValue(LoadItemStyleValueEventArgs e)
        {
            // Copying the delegate to a local before the null check means the invocation uses the
            // handler list as it was at the check.
            var handler = OnLoadItemStyleValue;
            handler?.Invoke(this, e);
        }

        protected void InvokeOnParseColumnValue(ParseColumnValueEventArgs e)
        {
            var handler = OnParseColumnValue;
            handler?.Invoke(this, e);
        }
        #endregion

        #region private

        private static void OnListItemRenamed(IListItem item)
        {

        }

        private void DataImport(Connection connection, List<IListItem> aList)
        {
            // check if Pass filter option is use and connection pass it
            if (UseOptionFilter && !FilterManager.Include(connection, false))
                return;

            // Group is allowed
            if (connection.ConnectionType == ConnectionType.Group)
            {
                // With AllowGroups false, group-type connections are dropped before any other
                // check.
                if (!AllowGroups)
                    return;
            }


            //Credential
            if (ConnectionDefinitionManager.IsCredentialType(connection, true))
            {
                // Credential-type entries are likewise dropped unless AllowCredentials is set.
                if (!AllowCredentials)
                    return;
            }

            // Not Session
            if (!ConnectionDefinitionManager.IsSessionType(connection, true))
            {
                // Not Data Entry
                if(!ConnectionDefinitionManager.IsDataEntryType(connection, true))
                {
                    // Not Credential
                    if(!ConnectionDefinitionManager.IsCredentialType(connection, true) &&
                        !ConnectionDefinitionManager.IsGroupType(connection, true))
                    {
                        // Not Contact
                        if(!ConnectionDefinitionManager.IsContactType(connection, true))
                        {
                            // Not Document
                            if (!ConnectionDefinitionManager.IsDocumentType(connection, true) && !ConnectionDefinitionManager.IsSessionScriptToolType(connection, true))
                            {
                                // Reached only by a connection that is none of the session, data
                                // entry, credential, group, contact, document or session script
                                // tool types; such a connection gets no row.
                                return;
                            }
                        }
                    }
                }
            }


            // With a parent and ShowSubConnectionParentName set, a child named "Console" under
            // "Server1" is shown as "Server1 - Console".
            string connection_name = connection.NameFormatted;
            if (connection.Parent != null && ShowSubConnectionParentName)
                connection_name = connection.Parent.NameFormatted + " - " + connection_name;

            IListItem listItem;
            // In grouped mode each item is attached to a ListGroup keyed by a group name;
            // otherwise items are built without a group.
            if (this.Group)
            {
                ListGroup listGroup1;
                // A top-level connection is grouped by its own GroupMain.
                if (connection.Parent == null)
                {
                    bool isLoadGroup = false;
                    // A group matching LoadedGroup is placed first when it is created.
                    if (connection.GroupMain == this.LoadedGroup)
                        isLoadGroup = true;

                    string groupName;
                    string group_text;
                    // An empty GroupMain falls under the root's name, or under the data source
                    // name when the root name is empty or equals DEFAULT_ROOT_NAME ignoring case.
                    // That group is always created at the front.
                    if (string.IsNullOrEmpty(connection.GroupMain))
                    {
                        isLoadGroup = true;
                        groupName = RootConnectionManager.RootConnection.Name;
                        if (string.IsNullOrEmpty(groupName) || groupName.ToUpper() == RootConnectionManager.DEFAULT_ROOT_NAME.ToUpper())
                            groupName = ConnectionManager.DataSource.Name;
                        group_text = groupName;
                    }
                    else
                    {
                        groupName = group_text = connection.GroupMain;
                    }

                    // Groups are looked up by name, so only the first connection of a group
                    // decides its position; later connections never move an existing group.
                    // Because every front group uses Insert(0), the last one created ends up on
                    // top.
                    listGroup1 = (ListGroup)_list.FindListGroup(groupName);
                    if (listGroup1 == null)
                    {
                        if (isLoadGroup)
                            listGroup1 = (ListGroup)_list.Groups.Insert(0, groupName, group_text);
                        else
                            listGroup1 = (ListGroup)_list.Groups.Add(groupName, group_text);
                    }
                }
                else
                {
                    // A child is placed in its parent's group, but whether that group goes to the
                    // front still depends on the child's own GroupMain compared with LoadedGroup,
                    // or on the parent's GroupMain being empty.
                    bool isLoadGroup = false;
                    if (connection.GroupMain == this.LoadedGroup)
                        isLoadGroup = true;

                    string groupName;
                    if (string.IsNullOrEmpty(connection.Parent.GroupMain))
                    {
                        isLoadGroup = true;
                        groupName = RootConnectionManager.RootConnection.Name;
                        if (string.IsNullOrEmpty(groupName) || groupName.ToUpper() == RootConnectionManager.DEFAULT_ROOT_NAME.ToUpper())
                            groupName = ConnectionManager.DataSource.Name;
                    }
                    else
                    {
                        groupName = connection.Parent.GroupMain;

                    }

                    listGroup1 = (ListGroup)_list.FindListGroup(groupName);
                    if (listGroup1 == null)
                    {
                        if (isLoadGroup)
                            listGroup1 = (ListGroup)_list.Groups.Insert(0, groupName, groupName);
                        else
                            listGroup1 = (ListGroup)_list.Groups.Add(groupName, groupName);
                    }
                }

                if (connection.ConnectionType == ConnectionType.Group)
                {
                    if (!AllowGroups)
                        return;
                }

                // The item is attached to its group before its image, tag and sub-items are set.
                listItem = new ListItem(connection_name);
                listItem.Group = listGroup1;
                listGroup1.AddItem(listItem);
            }
            else
            {
                // Without grouping, group-type connections get no row whatever AllowGroups says.
                if (connection.ConnectionType == ConnectionType.Group)
                    return;
                listItem = new ListItem(connection_name);
            }

            // The image is chosen first so that SetItemIsOpen can override it for connections that
            // are open.
            listItem.ImageIndex = ImageManager.GetImageIndex(connection, false);

            SubItemImport(connection, listItem);

            if (OpenedConnectionManager.IsOpenedEmbedded(connection))
                SetItemIsOpen(listItem);

            // FindItem relies on this tag to match items back to connections by ID and group.
            listItem.Tag = connection;
            ImportColumnValues(connection, listItem);
            aList.Add(listItem);
        }

        /// <summary>
        /// Adds one sub-item per displayed column, keyed by the binding's DataPropertyName. Values
        /// come straight from each column's GetValue delegate, not from GetColumnValue, so
        /// OnParseColumnValue is not raised for these cells.
        /// </summary>
        private void ImportColumnValues(Connection connection, IListItem item)
        {
            foreach (ConnectionListViewModel.ColumnData column in DisplayedColumns)
                item.SubItems.Add(column.Binding.DataPropertyName, column.GetValue(connection));
        }

        private bool IsOpen(IListItem item)
        {
            return false;
        }

        /// <summary>
        /// Linear search of AvailableColumnList by exact, case-sensitive Name; returns the first
        /// match, or null when no column has that name.
        /// </summary>
        private ColumnBinding GetColumnBinding(string columnName)
        {
            foreach (ConnectionListViewModel.ColumnData availableColumn in this.AvailableColumnList)
            {
                if (availableColumn.Binding.Name == columnName)
                    return availableColumn.Binding;
            }
            return null;
        }

        /// <summary>
        /// Reads the value through Connection.GetProperty using the binding's Name and
        /// DataPropertyName, not through the column's delegate. Line feeds become spaces, so "a\nb"
        /// is shown as "a b"; carriage returns are kept. The event is raised even when the
        /// connection is null or the column is unknown, in which case handlers see an empty string,
        /// and whatever Value the handlers leave is returned.
        /// </summary>
        private string GetColumnValue(Connection connection, string columnName)
        {
            string columnValue = string.Empty;
            if (connection != null && !string.IsNullOrEmpty(columnName))
            {
                ColumnBinding columnBinding = this.GetColumnBinding(columnName);
                if (columnBinding != null)
                {
                    object property = connection.GetProperty(columnBinding.Name, columnBinding.DataPropertyName);
                    if (property != null)
                        columnValue = StringUtils.NullToEmpty(property.ToString()).Replace('\n', ' ');
                }
            }
            ParseColumnValueEventArgs e = new ParseColumnValueEventArgs(columnName, columnValue, connection);
            InvokeOnParseColumnValue(e);
            return e.Value;
        }
        /// <summary>
        /// Registers every selectable column in a fixed order, which is also the order
        /// GetColumnBinding searches. Each entry gets a name, used as both binding Name and
        /// DataPropertyName, a header from UIResources and a getter. Several getters pass text
        /// through VariableManager.ReplaceVariables with the connection, so variables in those
        /// fields show their resolved values.
        /// </summary>
        private void InitializeAvailableColumns()
        {
            this.AvailableColumnList = new List<ConnectionListViewModel.ColumnData>();
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("Name", UIResources.gbName, (Func<Connection, string>)(c => c.NameFormatted)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("Parameter", UIResources.gbParameter, (Func<Connection, string>)(c => VariableManager.ReplaceVariables(c.Parameter, false, true, c))));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("Description", UIResources.gbDescription, (Func<Connection, string>)(c => VariableManager.ReplaceVariables(c.Description, false, true, c))));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("Host", UIResources.gbHost, (Func<Connection, string>)(c => VariableManager.ReplaceVariables(c.Host, false, true, c))));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("UserName", UIResources.gbUserName, (Func<Connection, string>)(c => VariableManager.ReplaceVariables(ConnectionManager.ExtractUserName(c, false), false, true, c))));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("Type", UIResources.gbConnectionType, (Func<Connection, string>)(c => c.ConnectionTypeName)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("AlternateHost", UIResources.gbAlternateHost, (Func<Connection, string>)(c => c.AlternateHostsResolved)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("AttachmentCount", UIResources.gbAttachmentCountLabel, (Func<Connection, string>)(c => c.AttachmentCountLabel)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CEBirthday", UIResources.gbBirthdayLabel, (Func<Connection, string>)(c => c.MetaInformation.BirthdayDateTimeString)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CECompany", UIResources.gbCompanyLabel, (Func<Connection, string>)(c => c.MetaInformation.Company)));
            // Reads the same ConnectionTypeName as the "Type" column, under a different name and
            // header.
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CEConnectionType", UIResources.gbConnectionTypeName, (Func<Connection, string>)(c => c.ConnectionTypeName)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CECustomField1", UIResources.gbCustomField1, (Func<Connection, string>)(c => c.CustomField1ValueLabel)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CECustomField2", UIResources.gbCustomField2, (Func<Connection, string>)(c => c.CustomField2ValueLabel)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CECustomField3", UIResources.gbCustomField3, (Func<Connection, string>)(c => c.CustomField3ValueLabel)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CEDetails", UIResources.gbDetails, (Func<Connection, string>)(c => c.Details)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CEDomain", UIResources.gbDomain, (Func<Connection, string>)(c => c.HostDomainValue)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CEDynamicCredential", UIResources.gbDynamicCredential, (Func<Connection, string>)(c => c.CredentialDynamicDescription)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CEExpirationText", UIResources.gbExpiration, (Func<Connection, string>)(c => c.ExpirationText)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CEIPAddress", UIResources.gbIPAddressLabel, (Func<Connection, string>)(c => c.IPAddressLabel)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CELastLoadFromInventoryDate", UIResources.gbLastLoadFromInventoryDate, (Func<Connection, string>)(c => c.MetaInformation.LastLoadFromInventoryDate.ToString())));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CEMAC", UIResources.gbMac, (Func<Connection, string>)(c => c.MetaInformation.MAC)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CEModelInformation", UIResources.lblModelInformation, (Func<Connection, string>)(c => c.MetaInformation.ModelInformation)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CEOS", UIResources.gbOS, (Func<Connection, string>)(c => c.MetaInformation.OS)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CEPermission", UIResources.gbPermissions, (Func<Connection, string>)(c => c.PermissionLabel)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CEPort", UIResources.gbPort, (Func<Connection, string>)(c => c.PortLabel)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CERack", UIResources.gbRack, (Func<Connection, string>)(c => c.MetaInformation.Rack)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CESecurityGroupName", UIResources.gbSecurity, (Func<Connection, string>)(c => c.SecurityGroupName)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CESerialNumber", UIResources.gbSerial, (Func<Connection, string>)(c => c.SerialNumberLabel)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CESite", UIResources.gbSite, (Func<Connection, string>)(c => c.MetaInformation.Site)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CESpecificSettings", UIResources.gbSpecificSettings, (Func<Connection, string>)(c => c.OverrideModeLabel)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CEStatus", UIResources.gbStatus, (Func<Connection, string>)(c => c.StatusText)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CEStatusMessage", UIResources.gbStatusMessage, (Func<Connection, string>)(c => c.StatusMessage)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CETag", UIResources.gbTag, (Func<Connection, string>)(c => c.MetaInformation.Keywords)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CETodoOpenCount", UIResources.gbTodoOpenCount, (Func<Connection, string>)(c => c.TodoOpenCountLabel)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CEUrl", UIResources.gbUrl, (Func<Connection, string>)(c => c.Url)));
            this.AvailableColumnList.Add(new ConnectionListViewModel.ColumnData("CEVersion", UIResources.gbVersion, (Func<Connection, string>)(c => c.MetaInformation.Version)));
        }

        private void InitializeDisplayedColumns()
        {
        }

        private void SubItemImport(Connection connection, IListItem item)
        {
        }

        /// <summary>
        /// Marks an open connection in bold and replaces the image index picked earlier in
        /// DataImport.
        /// </summary>
        private void SetItemIsOpen(IListItem item)
        {
            item.Bold = true;
            item.ImageIndex = 2;
        }

        /// <summary>
        /// Carries an item and its connection to style handlers; Item can be replaced by a handler,
        /// while Connection can be set only through the constructor.
        /// </summary>
        public class LoadItemStyleValueEventArgs : EventArgs
        {
            private Connection _connection;
            private IListItem _item;

            public LoadItemStyleValueEventArgs(IListItem item, Connection connection)
            {
                this.Item = item;
                this.Connection = connection;
            }

            public Connection Connection
            {
                get => _connection;
                private set => _connection = value;
            }

            public IListItem Item
            {
                get => _item;
                set => _item = value;
            }
        }

        /// <summary>
        /// Value is the only writable member, so handlers can replace the column text;
        /// GetColumnValue reads Value after all handlers have run, so the last handler to write it
        /// wins.
        /// </summary>
        public class ParseColumnValueEventArgs : EventArgs
        {
            private Connection _connection;
            private string _propertyName;
            private string _value;

            public ParseColumnValueEventArgs(string propertyName, string value, Connection connection)
            {
                this.PropertyName = propertyName;
                this.Value = value;
                this.Connection = connection;
            }

            public Connection Connection
            {
                get => _connection;
                private set => _connection = value;
            }

            public string PropertyName
            {
                get => _propertyName;
                private set => _propertyName = value;
            }

            public string Value
            {
                get => _value;
                set => _value = value;
            }
        }

        /// <summary>
        /// Pairs a ColumnBinding with a getter; the constructor uses propertyName for both the
        /// binding's Name and DataPropertyName, and label as its header text.
        /// </summary>
        public class ColumnData
        {
            private Func<Connection, string> _getValue;
            private ColumnBinding _binding;
            private string _connectionProperty;

            public ColumnData(string propertyName, string label, Func<Connection, string> getValue)
            {
                // Because Name and DataPropertyName are the same, GetColumnValue passes the column
                // name twice to Connection.GetProperty.
                _binding = new ColumnBinding() { Name = propertyName, DataPropertyName = propertyName, HeaderText = label };
                GetValue = getValue;
            }
            public Func<Connection, string> GetValue
            {
                get => _getValue;
                private set => this._getValue = value;
            }

            public ColumnBinding Binding
            {
                get => _binding;
                private set => _binding = value;
            }

            public string ConnectionProperty
            {
                get => _connectionProperty;
                private set => _connectionProperty = value;
            }
        }
        #endregion

        /// <summary>
        /// Signature for OnLoadItemStyleValue handlers; the sender is the view model that raises
        /// the event.
        /// </summary>
        public delegate void LoadItemStyleValue(
          object sender,
          LoadItemStyleValueEventArgs e);

        /// <summary>
        /// Signature for OnParseColumnValue handlers, which may rewrite the Value on the args they
        /// receive.
        /// </summary>
        public delegate void ParseColumnValue(
          object sender,
          ParseColumnValueEventArgs e);
    }
}
