/*
 * Lists recently used sessions from SELROVIAConnectionManager twice, as rows in tvDetailsView and
 * as tiles in flowTileView, and keeps the two selections in step. As an IConnectionSource it works
 * through CurrentConnection, which reads the selected row; the other current-connection members
 * derive from it, and the selection, expand and rename calls do nothing. RefreshView and
 * LoadSELROVIAConnections rebuild both views, activating a row or tile opens the selected entry or
 * switches to its repository, and selection changes are reported to EmbeddedViewManager.
 */
#region

using System;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;

#endregion

namespace Client.Views.Navigation
{
    public class NavigationSELROVIAConnectionView : Box, IConnectionSource
    {
        /// <summary>
        /// Index of the store column that holds the SELROVIAConnectionDetail itself; the row is appended
        /// with six values, so this must stay the sixth.
        /// </summary>
        private const int DETAILSVIEW_VALUE_COLUMN = 5;

        #region Components

        [UI]
        private readonly Button butClearSELROVIA = null;

        [UI]
        private readonly FlowBox flowTileView = null;

        [UI]
        private readonly PopoverMenu popmenuSettings = null;

        [UI]
        private readonly Stack stackView = null;

        [UI]
        private readonly ListStore storeDetailsView = null;

        [UI]
        private readonly TreeView tvDetailsView = null;

        #endregion

        public NavigationSELROVIAConnectionView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private NavigationSELROVIAConnectionView(Builder builder) : base(builder.GetRawOwnedObject(nameof(NavigationSELROVIAConnectionView)))
        {
            // Binds the [UI] fields before Translate and the sensitivity line below use them.
            builder.Autoconnect(this);

            this.Translate();
            this.popmenuSettings.Translate();

            // In limited registration mode the clear button is disabled;
            // OnClearMostRecentlyUsedSessions repeats the check, so the clear is refused even if
            // that handler runs while the button is sensitive.
            this.butClearSELROVIA.Sensitive = !RegistrationManager.IsLimitedMode();
        }

        public ConnectionSourceContext ConnectionSourceContext { get; }

        /// <summary>
        /// Null when no row is selected; a tile selection counts only because OnSelectionChanged
        /// mirrors it onto the row selection.
        /// </summary>
        public Connection CurrentConnection => this.tvDetailsView.GetSelectedValue<SELROVIAConnectionDetail>(DETAILSVIEW_VALUE_COLUMN)?.Connection;

        public Connection[] CurrentConnections => this.CurrentConnection?.ToSingleArray();

        public Connection[] CurrentConnectionsWithGroups => this.CurrentConnections;

        public Connection CurrentConnectionWithGroup => this.CurrentConnection;

        /// <summary>
        /// CurrentConnections is null without a selection, so this yields null then and otherwise
        /// the same connection as CurrentConnection.
        /// </summary>
        public Connection CurrentFocusedConnection => this.CurrentConnectionsWithGroups.IsNullOrEmpty() ? null : this.CurrentConnection;

        public string CurrentGroup => this.CurrentConnection?.GroupMain;

        public Connection CurrentGroupConnection => EngineCurrencyManager.CurrentUIEngine.GetVirtualGroupConnection(this.CurrentGroup);

        public bool IsConnectionRootSelected => false;

        public bool IsGroupSelected => false;

        public ConnectionRootType RootType { get; }

        public void BeginRefreshView(bool checkOnline)
        {
        }

        public void BeginRename()
        {
        }

        public void EndRefreshView(bool checkOnline)
        {
        }

        public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
        {
        }

        public void NotifyCurrentConnectionListChanged()
        {
        }

        public void RefreshView(bool checkOnline)
        {
            this.LoadSELROVIAConnections();
        }

        public void RefreshViewChangeRepository(bool checkOnline)
        {
        }

        public void SelectConnection(Connection connection, bool expand)
        {
        }

        public void SelectConnection(Connection connection)
        {
        }

        public void SelectConnections(Connection[] connections, bool includeGroups = false)
        {
        }

        public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
        {
        }

        public void LoadSELROVIAConnections()
        {
            // When the connection manager is neither ready nor offline, an empty array is loaded,
            // which clears both views.
            var sessions = ConnectionManager.IsReadyOrOffline() ? SELROVIAConnectionManager.SELROVIADetails : Array.Empty<SELROVIAConnectionDetail>();
            this.LoadConnectionList(sessions);
        }

        private void LoadConnectionList(SELROVIAConnectionDetail[] details)
        {
            try
            {
                this.storeDetailsView.Clear();
                this.flowTileView.ClearWidgets();

                foreach (var detail in details)
                {
                    // Serial connections are left out of both views.
                    if (detail.Connection.ConnectionType == ConnectionType.SerialCom)
                    {
                        continue;
                    }
                    // Row layout: image, name, group, repository name, date, the detail object at
                    // DETAILSVIEW_VALUE_COLUMN, then true.
                    this.storeDetailsView.AppendValues(detail.Image.ToPixbuf(), detail.Name, detail.GroupName, detail.RepositoryName, detail.DateSince, detail, true);
                    this.flowTileView.Add(new SELROVIAConnectionItem(detail));
                }

                // The first tile is selected after each load that added at least one tile.
                if (this.flowTileView.Children.Length > 0)
                {
                    this.flowTileView.SelectChild(this.flowTileView.Children[0] as FlowBoxChild);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged without a prompt; rows and tiles added before the failure stay
                // in place.
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
            }
        }

        private void Execute()
        {
            if (this.CurrentConnection == null)
            {
                return;
            }

            // An entry from an external repository is not opened here; the repository is switched
            // to the entry's instead.
            if (this.CurrentConnection.IsExternalRepository)
            {
                ActionManager.SwitchConnectionRepository(this.CurrentConnection, true);
                return;
            }

            ConnectionResult result = ActionManager.OpenConnection(this.CurrentConnection, new OpenConnectionParameter(OpenConnectionMode.Default));
            // The result is focused only when one came back and the open was not cancelled.
            // Example: on a null result, result?.CancelOpenConnection is null, and null == false
            // is false, so Focus is skipped.
            if (result?.CancelOpenConnection == false)
            {
                result.Focus();
            }
        }

        private void OnChildActivated(object sender, ChildActivatedArgs args)
        {
            this.Execute();
        }

        private void OnClearMostRecentlyUsedSessions(object sender, EventArgs args)
        {
            if (RegistrationManager.IsLimitedMode())
            {
                return;
            }

            ActionManager.ClearSELROVIA();
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            this.Execute();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            // A tile selection is mirrored onto the matching row and a row selection onto the
            // matching tile, so CurrentConnection, which reads only the row, follows either view.
            if (sender.Equals(this.flowTileView))
            {
                // An empty tile selection returns before the notification at the end.
                if (this.flowTileView.SelectedChildren.Length == 0)
                {
                    return;
                }

                var selectedDetail = (this.flowTileView.SelectedChildren[0] as SELROVIAConnectionItem)?.ConnectionDetail;

                this.storeDetailsView.Foreach((model, _, iter) =>
                {
                    // Rows are matched by SELROVIAConnectionDetail equality; returning true stops the
                    // walk at the first match.
                    if (!(model.GetValue(iter, DETAILSVIEW_VALUE_COLUMN) is SELROVIAConnectionDetail details) || !details.Equals(selectedDetail))
                    {
                        return false;
                    }

                    this.tvDetailsView.Selection.SelectIter(iter);

                    return true;
                });
            }
            else if (sender.Equals(this.tvDetailsView.Selection))
            {
                // With no row selected the detail is null and no tile matches, so the tile
                // selection is left as it is.
                var selectedDetail = this.tvDetailsView.GetSelectedValue<SELROVIAConnectionDetail>(DETAILSVIEW_VALUE_COLUMN);

                foreach (FlowBoxChild child in this.flowTileView.Children)
                {
                    if (child is SELROVIAConnectionItem selroviaConnectionItem && selroviaConnectionItem.ConnectionDetail.Equals(selectedDetail))
                    {
                        this.flowTileView.SelectChild(child);
                        break;
                    }
                }
            }

            // Sent for either sender, after the other view has been brought in line.
            EmbeddedViewManager.ConnectionDidChange(this);
        }

        private void OnSettings(object sender, EventArgs args)
        {
            this.popmenuSettings.Popup();
        }
    }
}
