/*
 * Builds the dashboard pane for the item selected in the connection tree: a header with the item's
 * image, name and status message, an action list, and a secondary view in the second pane of a
 * split view. RefreshDashboard runs a fixed order of type checks on the selected connection to
 * pick one of the dashboard instances held in the fields, and passes it to SwitchToDashboard.
 * Choosing a new dashboard goes through the CurrentDashboard setter, which pushes its allowed
 * actions to the action list and its allowed dashboards to the secondary view. Choosing the same
 * dashboard again only reloads the secondary view. Whatever is chosen, the refresh ends by
 * reloading the secondary view and the header.
 */
using System.Linq;
using Client.Enums;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Controls.Dashboard;
using Client.Views.Dashboard;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using DashboardCredentialView = Client.Views.Dashboard.DashboardCredentialView;
using DashboardDataEntryView = Client.Views.Dashboard.DashboardDataEntryView;
using DashboardRootView = Client.Views.Dashboard.DashboardRootView;
using DashboardConnectionView = Client.Views.Dashboard.DashboardConnectionView;
using DashboardContactView = Client.Views.Dashboard.DashboardContactView;
using DashboardDocumentView = Client.Views.Dashboard.DashboardDocumentView;
using DashboardGroupView = Client.Views.Dashboard.DashboardGroupView;
using DashboardVPNView = Client.Views.Dashboard.DashboardVPNView;

namespace Client.Views.Embedded
{
    public class EmbeddedDashboardView : CustomBox
    {
        [UI] private readonly Gtk.Box boxStatus;
        [UI] private readonly Gtk.Image connectionImage;
        [UI] private readonly Gtk.Image imgStatus;
        [UI] private readonly Gtk.Label connectionName;
        [UI] private readonly Gtk.Label lblStatus;
        [UI] private readonly Gtk.Paned splitView;
        [UI] private readonly Gtk.Viewport actionContainer;

        /// <summary>
        /// Each dashboard is built once and reused; the code compares them by reference, as in
        /// IsRootSelected and SwitchToDashboard.
        /// </summary>
        private readonly IBaseDashoardView rootView = new DashboardRootView();
        private readonly IBaseDashoardView connectionView = new DashboardConnectionView();
        private readonly IBaseDashoardView contactView = new DashboardContactView();
        private readonly IBaseDashoardView credentialView = new DashboardCredentialView();
        private readonly IBaseDashoardView dataEntryView = new DashboardDataEntryView();
        private readonly IBaseDashoardView documentView = new DashboardDocumentView();
        private readonly IBaseDashoardView groupView = new DashboardGroupView();
        private readonly IBaseDashoardView vpnView = new DashboardVPNView();
        private readonly IBaseDashoardView sessionToolView = new DashboardSessionToolView();
        private readonly IBaseDashoardView unsupportedView = new DashboardUnsupportedConnectionView();
        private readonly IBaseDashoardView pamVaultView = new DashboardPamVaultView();
        private readonly IBaseDashoardView pamVaultRootView = new DashboardPamVaultRootView();
        private readonly IBaseDashoardView macroView = new DashboardMacroView();
        private DashboardActionList actionList;
        /// <summary>
        /// Null before the first refresh and again after Translate, which makes the next switch go
        /// through the setter.
        /// </summary>
        private IBaseDashoardView currentDashboard;
        /// <summary>
        /// Kept from the last refresh so RefreshDocumentation can reload the views without a source
        /// argument.
        /// </summary>
        private IConnectionSource loadedSource;

        public EmbeddedDashboardView() : base()
        {
            AddSecondaryView();
        }

        public IBaseDashoardView CurrentDashboard
        {
            get => this.currentDashboard;
            // The action list is built on first use and placed in the container only when it is
            // not already its child; any other child is removed first. After Translate drops the
            // list, a new one is built here and swapped in for the old.
            set
            {
                this.currentDashboard = value;
                this.actionList ??= new DashboardActionList();
                this.actionList.ActionTypes = value.AllowedActions.ToArray();
                this.SecondaryView.AllowedDashboards = value.AllowedDashboards.ToArray();
                this.SecondaryView.LoadAllowedViews();

                if (this.actionContainer.Child == this.actionList)
                {
                    return;
                }

                if (this.actionContainer.Child != null)
                {
                    this.actionContainer.Remove(this.actionContainer.Child);
                }

                this.actionContainer.Add(this.actionList);
                this.actionList.ShowAll();
            }
        }

        public Gtk.Widget CurrentPageWidget => this.SecondaryView.CurrentContainer;
        
        public Gtk.Widget CurrentView => this.SecondaryView.CurrentView;

        public bool ForceRefreshDocumentation
        {
            get => this.SecondaryView.ForceRefreshDocumentation;
            set => this.SecondaryView.ForceRefreshDocumentation = value;
        }

        /// <summary>
        /// Documentation is selected when the secondary view currently shows a
        /// ConnectionHandbookView.
        /// </summary>
        public bool IsDocumentationSelected => this.SecondaryView.CurrentView is DetailViews.ConnectionHandbookView;

        public bool IsRootSelected => CurrentDashboard == this.rootView;
        
        private DashboardSecondaryView SecondaryView { get; set; }

        public void Translate()
        {
            // Clearing both fields means the refresh below takes the setter path even if the same
            // dashboard is picked, so a new action list is built and attached.
            this.actionList = null;
            this.currentDashboard = null;
            this.RefreshDashboard(UIManager.FrmMain.TreeSource);
        }

        public void LoadConnectionViews(IConnectionSource source)
        {
            // The secondary view takes the engine of the view the source shows, as the engine-less calls do.
            ConnectionEngine engine = null;
            EngineCurrencyManager.AssertNotNull(ref engine, source);
            this.SecondaryView?.LoadConnectionViews(engine, source);
        }

        /// <summary>
        /// The checks run in order and the first match wins. Root selection uses rootView unless
        /// PAM root applies; in that case, and in every other case while the root is selected, the
        /// guarded checks are skipped, so a root selection with the PAM vault current and no
        /// connection reaches pamVaultRootView. When no check matches, the dashboard shown stays
        /// unchanged.
        /// </summary>
        public void RefreshDashboard(IConnectionSource source)
        {
            if (source == null)
            {
                return;
            }
            
            this.loadedSource = source;
            Connection connection = source.CurrentConnectionWithGroup;
            
            try
            {
                if (source.IsConnectionRootSelected && !IsPamRootSelected(connection))
                {
                    this.SwitchToDashboard(this.rootView);
                    return;
                }

                // Port-forward and terminal entries skip the support check, and so does a VPN that
                // VPNManager supports; any other connection whose descriptor SupportManager
                // rejects gets the unsupported dashboard and no further checks.
                if (connection != null && connection.ConnectionType != ConnectionType.PortForward && connection.ConnectionType != ConnectionType.Terminal)
                {
                    if (connection.ConnectionType != ConnectionType.VPN || !VPNManager.IsSupported(connection.VPN))
                    {
                        if (!SupportManager.IsSupported(ConnectionTypeManager.GetDescriptor(connection)))
                        {
                            this.SwitchToDashboard(this.unsupportedView);
                            return;
                        }
                    }
                }

                // IsConnectionSelected excludes VPNs, so a VPN goes on to the VPN check further
                // down.
                if (this.IsConnectionSelected(connection) && !source.IsConnectionRootSelected)
                {
                    this.SwitchToDashboard(this.connectionView);
                    return;
                }

                if (IsContactSelected(connection) && !source.IsConnectionRootSelected)
                {
                    this.SwitchToDashboard(this.contactView);
                    return;
                }

                if (IsGroupSelected(connection) && !source.IsConnectionRootSelected)
                {
                    this.SwitchToDashboard(this.groupView);
                    return;
                }

                if (IsCredentialSelected(connection) && !source.IsConnectionRootSelected)
                {
                    this.SwitchToDashboard(this.credentialView);
                    return;
                }

                if (IsDataEntrySelected(connection) && !source.IsConnectionRootSelected)
                {
                    this.SwitchToDashboard(this.dataEntryView);
                    return;
                }

                if (IsDocumentSelected(connection) && !source.IsConnectionRootSelected)
                {
                    this.SwitchToDashboard(this.documentView);
                    return;
                }

                if (IsVPNSelected(connection) && !source.IsConnectionRootSelected)
                {
                    this.SwitchToDashboard(this.vpnView);
                    return;
                }

                // Macros are excluded here so the macro check at the end can take them.
                if (IsSessionToolSelected(connection) && !IsMacroSelected(connection) && !source.IsConnectionRootSelected)
                {
                    this.SwitchToDashboard(this.sessionToolView);
                    return;
                }

                if (IsPamRootSelected(connection))
                {
                    this.SwitchToDashboard(this.pamVaultRootView);
                    return;
                }

                // Every PAM root has already returned above, so this covers PAM entries below the
                // root.
                if (IsPamConnectionSelected(connection) && !IsPamRootSelected(connection))
                {
                    this.SwitchToDashboard(this.pamVaultView);
                    return;
                }

                // A macro is a session tool too; the session tool check above leaves macros to
                // this branch.
                if (IsMacroSelected(connection))
                {
                    this.SwitchToDashboard(this.macroView);
                }
            }
            finally
            {
                // The finally block also runs after each early return, so the secondary view and
                // the header follow every refresh; the header is cleared while the root is
                // selected.
                this.LoadConnectionViews(source);
                this.SetConnectionInfo(source.IsConnectionRootSelected ? null : connection);
            }
        }

        /// <summary>
        /// Documentation is reloaded only when a dashboard is set, the documentation view is shown
        /// and the loaded item is of a type listed below; groups and macros other than session
        /// tools are left out. ForceRefreshDocumentation is set before the reload so the secondary
        /// view does not skip it.
        /// </summary>
        public void RefreshDocumentation()
        {
        
            if (this.CurrentDashboard == null)
            {
                return;
            }
            
            if (!this.IsDocumentationSelected)
            {
                return;
            }
            
            if (!this.IsConnectionSelected(loadedSource.CurrentConnectionWithGroup) && !IsDataEntrySelected(loadedSource.CurrentConnectionWithGroup) &&
                !IsCredentialSelected(loadedSource.CurrentConnectionWithGroup) && !IsDocumentSelected(loadedSource.CurrentConnectionWithGroup) && 
                !IsSessionToolSelected(loadedSource.CurrentConnectionWithGroup) && !IsVPNSelected(loadedSource.CurrentConnectionWithGroup) &&
                !IsContactSelected(loadedSource.CurrentConnectionWithGroup) && !IsPamConnectionSelected(loadedSource.CurrentConnectionWithGroup))
            {
                return;
            }
            
            ForceRefreshDocumentation = true;
            this.LoadConnectionViews(this.loadedSource);
        }

        public void SaveAsAdministrationDashboardOverView()
        {
            this.SecondaryView.SaveAsAdministrationDashboardOverView();
        }

        public void SaveCurrentView()
        {
            this.SecondaryView?.SaveEmbeddedViews();
        }
        public void SelectDashboardView(DashboardViewsOption view)
        {
            this.SecondaryView.SelectDashboardView(view);
        }
        
        /// <summary>
        /// Does nothing until a dashboard has created the action list; the list is pointed at the
        /// main window's tree source before its buttons are refreshed for that source.
        /// </summary>
        public void SetControlStates()
        {
            if (this.actionList == null)
            {
                return;
            }

            this.actionList.Source = UIManager.FrmMain.TreeSource;
            this.actionList.RefreshActionButtons(new ConnectionControlStates(this.actionList.Source));
        }

        private void AddInSplitView(Gtk.Widget view)
        {
            this.splitView.Add2(view);
        }

        /// <summary>
        /// The secondary view is created only once, with the current UI engine, and placed in the
        /// split view's second pane; later calls only show it again.
        /// </summary>
        private void AddSecondaryView()
        {
            if (this.SecondaryView == null)
            {
                this.SecondaryView = new DashboardSecondaryView(EngineCurrencyManager.CurrentUIEngine);
                this.AddInSplitView(this.SecondaryView);
            }
            
            this.SecondaryView.ShowAll();
        }

        private bool IsConnectionSelected(Connection connection)
        {
            return ConnectionDefinitionManager.IsSessionType(connection) && !IsVPNSelected(connection);
        }

        /// <summary>
        /// Passing null clears the header. The image and name are each hidden when empty, their
        /// parent is hidden when both are, and the status box shows only when the connection has a
        /// status message.
        /// </summary>
        private void SetConnectionInfo(Connection connection)
        {
            Pixbuf image = null;
            string text = string.Empty;

            if (connection != null)
            {
                image = connection.GetLargeImage().ToPixbuf();
                text = connection.GetNameExpanded();
            }

            this.connectionImage.Pixbuf = image;
            this.connectionName.Text = text;
            this.connectionImage.Visible = this.connectionImage.Pixbuf != null;
            this.connectionName.Visible = !string.IsNullOrEmpty(text);
            this.connectionImage.Parent.Visible = this.connectionImage.Visible || this.connectionName.Visible;
            this.boxStatus.Visible = !string.IsNullOrEmpty(connection?.StatusMessage);
            this.imgStatus.Pixbuf = ImageResources.RibbonStatusSmall;
            this.lblStatus.Text = connection?.StatusMessage ?? string.Empty;
        }

        /// <summary>
        /// Re-selecting the current dashboard only reloads the secondary view's allowed views and
        /// leaves the action list as it is.
        /// </summary>
        private void SwitchToDashboard(IBaseDashoardView dashboard)
        {
            if (this.CurrentDashboard != null && this.CurrentDashboard == dashboard)
            {
                this.SecondaryView.LoadAllowedViews();
            }
            else
            {
                this.CurrentDashboard = dashboard;
            }
        }

        private static bool IsContactSelected(Connection connection)
        {
            return ConnectionDefinitionManager.IsContactType(connection);
        }

        private static bool IsCredentialSelected(Connection connection)
        {
            return ConnectionDefinitionManager.IsCredentialType(connection);
        }

        private static bool IsDataEntrySelected(Connection connection)
        {
            return ConnectionDefinitionManager.IsDataEntryType(connection);
        }

        private static bool IsDocumentSelected(Connection connection)
        {
            return ConnectionDefinitionManager.IsDocumentType(connection);
        }

        private static bool IsGroupSelected(Connection connection)
        {
            return ConnectionDefinitionManager.IsGroupType(connection);
        }

        /// <summary>
        /// A macro is a session script tool whose Tools.ConnectionType is Macro.
        /// </summary>
        private static bool IsMacroSelected(Connection connection)
        {
            return ConnectionDefinitionManager.IsSessionScriptToolType(connection) && connection.Tools.ConnectionType == SessionToolConnectionType.Macro;
        }

        private static bool IsPamConnectionSelected(Connection connection)
        {
            return ConnectionDefinitionManager.IsPamType(connection);
        }
        
        private static bool IsPamRootSelected(Connection connection)
        {
            // Also true when no connection is selected while the PAM vault is current, which is
            // how a PAM root selection with no connection is recognised.
            return ConnectionDefinitionManager.IsPamRootType(connection) || (connection == null && PamVaultManager.IsCurrent);
        }

        private static bool IsSessionToolSelected(Connection connection)
        {
            return ConnectionDefinitionManager.IsSessionScriptToolType(connection);
        }

        /// <summary>
        /// A null connection is never a VPN.
        /// </summary>
        private static bool IsVPNSelected(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }
            return connection.ConnectionType == ConnectionType.VPN;
        }
        
    }
}
