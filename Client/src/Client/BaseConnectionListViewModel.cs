using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    /// <summary>
    /// What the entry list and the entry tree share: loading entries, finding an item, the filter (the
    /// application's filter options, or the view's own text when UseOptionFilter is off) and which roots
    /// (sessions, credentials, session tools) the view shows.
    /// </summary>
    public abstract class BaseConnectionListViewModel
    {
        private string _filter = string.Empty;

        /// <summary>
        /// The filter text: the application's filter, or the view's own text when UseOptionFilter is off.
        /// </summary>
        public string Filter
        {
            get => UseOptionFilter ? FilterManager.Filter : _filter;
            set => _filter = value ?? string.Empty;
        }

        /// <summary>
        /// The view's own filter text, under the name the selection views set it by (with UseOptionFilter off).
        /// </summary>
        public string CustomFilterString
        {
            get => _filter;
            set => Filter = value;
        }

        public bool IgnoreSubConnection { get; set; }

        /// <summary>
        /// A read-only view opens no entry, unless AllowOpenConnectionInReadOnly is set.
        /// </summary>
        public bool ReadOnly { get; set; }

        public bool AllowOpenConnectionInReadOnly { get; set; }

        public bool IsFavorites => UseOptionFilter && OptionManager.Options.IncludeOnlyFavoriteOnlyInFilter;

        public bool IsFiltered => UseOptionFilter ? IsFavorites || !string.IsNullOrEmpty(FilterManager.Filter) : !string.IsNullOrEmpty(_filter);

        public bool ShowCredentialGroupOnly { get; set; }

        public bool ShowSessionGroupOnly { get; set; }

        public bool ShowSessionToolGroupOnly { get; set; }

        /// <summary>
        /// On by default: the application's filter options apply. Selection views turn it off.
        /// </summary>
        public bool UseOptionFilter { get; set; } = true;

        /// <summary>
        /// Credentials go under the sessions unless the view shows credential groups only.
        /// </summary>
        protected bool LoadCredentialsInSessions => !ShowCredentialGroupOnly;

        public abstract object FindItem(Guid connectionId, string groupName);

        public virtual object FindItem(string groupName)
        {
            return null;
        }

        public abstract void LoadConnectionList(Connection[] connections);

        public virtual void UpdateConnectedConnection(Guid id, string groupName, string remoteAppName)
        {
        }

        public virtual void UpdateDisconnectedConnection(Guid id, string groupName, string remoteAppName)
        {
        }

        /// <summary>
        /// Whether the entry passes the filter. Without the option filter, only the view's own text applies,
        /// as a case-insensitive part of the name.
        /// </summary>
        public bool Include(Connection connection)
        {
            if (!UseOptionFilter && connection != null)
            {
                return string.IsNullOrEmpty(_filter) || FilterManager.ToCaseInsensitiveFilter(connection.Name).Contains(FilterManager.ToCaseInsensitiveFilter(_filter));
            }

            return FilterManager.Include(connection);
        }

        protected virtual bool CanLoadCredentialRoot(Connection[] connections)
        {
            if (LoadCredentialsInSessions)
            {
                return false;
            }

            if (ShowCredentialGroupOnly)
            {
                return true;
            }

            if (ShowSessionGroupOnly || ShowSessionToolGroupOnly)
            {
                return false;
            }

            return (HasConnectionType(connections, ConnectionType.Credential) || HasCredentialGroup(connections)) && (OptionManager.Options.IncludeCredentialsInFilter || !UseOptionFilter);
        }

        /// <summary>
        /// With the option filter on, the sessions root is always shown.
        /// </summary>
        protected virtual bool CanLoadSessionRoot(Connection[] connections)
        {
            if (ShowSessionGroupOnly)
            {
                return true;
            }

            if ((LoadCredentialsInSessions && ShowCredentialGroupOnly) || ShowSessionToolGroupOnly)
            {
                return false;
            }

            if (UseOptionFilter)
            {
                return true;
            }

            connections ??= Array.Empty<Connection>();
            return connections.Any(c => ConnectionDefinitionManager.IsSessionType(c, true) || ConnectionDefinitionManager.IsDataEntryType(c, true) || ConnectionDefinitionManager.IsContactType(c, true) || ConnectionDefinitionManager.IsDocumentType(c, true))
                || (LoadCredentialsInSessions && connections.Any(c => ConnectionDefinitionManager.IsCredentialType(c, true)))
                || (DataSourceManager.MergeSessionTools && connections.Any(c => ConnectionDefinitionManager.IsSessionScriptToolType(c, true)));
        }

        protected virtual bool CanLoadSessionToolRoot(Connection[] connections)
        {
            if (ShowSessionToolGroupOnly)
            {
                return true;
            }

            if (ShowSessionGroupOnly || ShowCredentialGroupOnly || OptionManager.Options.HideMacroScriptToolNode)
            {
                return false;
            }

            return HasConnectionType(connections, ConnectionType.SessionTool) && (OptionManager.Options.IncludeSessionToolsInFilter || !UseOptionFilter);
        }

        protected static bool HasConnectionType(Connection[] connections, ConnectionType connectionType)
        {
            return connections != null && connections.Any(c => c.ConnectionType == connectionType);
        }

        protected static bool HasCredentialGroup(Connection[] connections)
        {
            return connections != null && connections.Any(c => c.ConnectionType == ConnectionType.Group && c.GroupDetails.IsCredendialOnly);
        }
    }
}
