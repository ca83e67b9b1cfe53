/*
 * Dashboard panel that picks one of twelve dashboard views for the item selected in a connection
 * source. It sets up the shared action list and secondary view from that dashboard, and shows the
 * item's image, name and status message. RefreshDashboard is the entry point: it loads the engine
 * and walks an ordered chain of type checks that stops at the first match. In a finally block it
 * always reloads the secondary views and the connection info. SwitchToDashboard goes through the
 * CurrentDashboard setter only when the chosen view differs from the current one; otherwise it
 * just reloads the allowed views. Translate clears the action list and the current dashboard so
 * the next refresh rebuilds both.
 */
using Gdk;
using Gtk;
using Daldevel.RemoteDesktopManager;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

using Client.Utils;
using Client.Views.Controls;
using Client.Views.Controls.Dashboard;
using Client.Views.Dashboard;
using Client.Views.DetailViews;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Views.Embedded;

public class EmbeddedDashboardView : BaseView
{
    [UI]
    private readonly Box boxStatus = default;

    [UI]
    private readonly Image connectionImage = default;

    [UI]
    private readonly Image imgStatus = default;

    [UI]
    private readonly Label connectionName = default;

    [UI]
    private readonly Label lblStatus = default;

    [UI]
    private readonly Paned splitView = default;

    [UI]
    private readonly Viewport actionContainer = default;

    /// <summary>
    /// Created on the first CurrentDashboard assignment and reused after that; Translate sets it to
    /// null so that a new list is built.
    /// </summary>
    private DashboardActionList actionList;

    /// <summary>
    /// Each dashboard object exists once per view and is compared by reference in SwitchToDashboard
    /// and IsRootSelected.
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

    private readonly IBaseDashoardView pamVaultView = new DashboardPamVaultView();

    private readonly IBaseDashoardView pamVaultRootView = new DashboardPamVaultRootView();

    private readonly IBaseDashoardView macroView = new DashboardMacroView();

    private IBaseDashoardView currentDashboard;

    /// <summary>
    /// Source of the last RefreshDashboard call that had a non-null source; RefreshDocumentation
    /// reads its current item.
    /// </summary>
    private IConnectionSource loadedSource;

    public EmbeddedDashboardView(ConnectionEngine engine) : base(engine)
    {
        // Creating the secondary view in the constructor puts it in the split view before the
        // first refresh loads it.
        this.AddSecondaryView();
    }

    public IBaseDashoardView CurrentDashboard
    {
        get => this.currentDashboard;
        // The action list is created once and then reused. Its action types and the allowed
        // sub-views are reset on every assignment, and it is added to the container only when it is
        // not already there, replacing any earlier list.
        set
        {
            this.currentDashboard = value;

            if (this.actionList is null)
            {
                this.actionList = new DashboardActionList();
            }

            // Both arrays are copied from the new dashboard on every assignment, even when the
            // action list is reused.
            this.actionList.ActionTypes = value.AllowedActions.ToArray();
            this.SecondaryView.AllowedDashboards = value.AllowedDashboards.ToArray();
            this.SecondaryView.LoadAllowedViews();

            if (this.actionContainer.Child == this.actionList)
            {
                return;
            }

            if (this.actionContainer.Child is not null)
            {
                this.actionContainer.Remove(this.actionContainer.Child);
            }

            this.actionContainer.Add(this.actionList);
            this.actionList.ShowAll();
        }
    }

    public Widget CurrentPageWidget => this.SecondaryView.CurrentContainer;

    public Widget CurrentView => this.SecondaryView.CurrentView;

    public bool ForceRefreshDocumentation { get => this.SecondaryView.ForceRefreshDocumentation; set => this.SecondaryView.ForceRefreshDocumentation = value; }

    public bool IsDocumentationSelected => this.SecondaryView.CurrentView is ConnectionHandbookView;

    /// <summary>
    /// This is a reference comparison with rootView, so the PAM root dashboard does not count.
    /// </summary>
    public bool IsRootSelected => this.CurrentDashboard == this.rootView;

    private DashboardSecondaryView SecondaryView { get; set; }

    public void Translate()
    {
        // With both cleared, SwitchToDashboard always takes the setter path, which builds a new
        // action list. Since the container's child is still the old list, the setter removes it
        // and adds the new one.
        this.actionList = null;
        this.currentDashboard = null;
        this.RefreshDashboard(this.Engine, UIManager.FrmMain);
    }

    public void LoadConnectionViews(ConnectionEngine engine, IConnectionSource source)
    {
        this.SecondaryView?.LoadConnectionViews(engine, source);
    }

    public void RefreshDashboard(ConnectionEngine engine, IConnectionSource source)
    {
        EngineCurrencyManager.AssertNotNull(ref engine);

        this.LoadEngine(engine);

        // A null source returns before the try, so the engine is loaded but the dashboard, the
        // secondary views and the connection info are left as they were.
        if (source is null)
        {
            return;
        }

        this.loadedSource = source;

        var connection = source.CurrentConnectionWithGroup;

        try
        {
            // With no connection, IsPamRootSelected is true when PamVaultManager.IsCurrent holds,
            // which picks the PAM root view instead of the root view. A selected root that is not
            // a PAM root also ends here.
            if (connection is null || (source.IsConnectionRootSelected && !EmbeddedDashboardView.IsPamRootSelected(connection)))
            {
                this.SwitchToDashboard(EmbeddedDashboardView.IsPamRootSelected(connection) ? this.pamVaultRootView : this.rootView);
                return;
            }

            // Reaching this point with the root selected means the item is a PAM root. Every check
            // below that needs no root selection then skips it, and the PAM root check further
            // down takes it. Order matters: VPN sessions are excluded from IsConnectionSelected so
            // they reach vpnView.
            if (this.IsConnectionSelected(connection) && !source.IsConnectionRootSelected)
            {
                this.SwitchToDashboard(this.connectionView);
                return;
            }

            if (EmbeddedDashboardView.IsContactSelected(connection) && !source.IsConnectionRootSelected)
            {
                this.SwitchToDashboard(this.contactView);
                return;
            }

            if (EmbeddedDashboardView.IsGroupSelected(connection) && !source.IsConnectionRootSelected)
            {
                this.SwitchToDashboard(this.groupView);
                return;
            }

            if (EmbeddedDashboardView.IsCredentialSelected(connection) && !source.IsConnectionRootSelected)
            {
                this.SwitchToDashboard(this.credentialView);
                return;
            }

            if (EmbeddedDashboardView.IsDataEntrySelected(connection) && !source.IsConnectionRootSelected)
            {
                this.SwitchToDashboard(this.dataEntryView);
                return;
            }

            if (EmbeddedDashboardView.IsDocumentSelected(connection) && !source.IsConnectionRootSelected)
            {
                this.SwitchToDashboard(this.documentView);
                return;
            }

            if (EmbeddedDashboardView.IsVPNSelected(connection) && !source.IsConnectionRootSelected)
            {
                this.SwitchToDashboard(this.vpnView);
                return;
            }

            // Macros are script tools too, so they are excluded here and picked up by the macro
            // check at the end.
            if (EmbeddedDashboardView.IsSessionToolSelected(connection) && !EmbeddedDashboardView.IsMacroSelected(connection) && !source.IsConnectionRootSelected)
            {
                this.SwitchToDashboard(this.sessionToolView);
                return;
            }

            if (EmbeddedDashboardView.IsPamRootSelected(connection))
            {
                this.SwitchToDashboard(this.pamVaultRootView);
                return;
            }

            if (EmbeddedDashboardView.IsPamConnectionSelected(connection) && !EmbeddedDashboardView.IsPamRootSelected(connection))
            {
                this.SwitchToDashboard(this.pamVaultView);
                return;
            }

            // When no check matches, the current dashboard stays as it was, yet the finally block
            // still runs.
            if (EmbeddedDashboardView.IsMacroSelected(connection))
            {
                this.SwitchToDashboard(this.macroView);
            }
        }
        finally
        {
            // Runs after every early return, and also when a check throws. A selected root passes
            // null here, which clears the image and the name.
            this.LoadConnectionViews(engine, source);
            this.SetConnectionInfo(source.IsConnectionRootSelected ? null : connection);

            this.Visible = true;
        }
    }

    public void RefreshDocumentation()
    {
        if (this.CurrentDashboard is null)
        {
            return;
        }

        if (!this.IsDocumentationSelected)
        {
            return;
        }

        // Documentation is reloaded only for session, data entry, credential, document, session
        // tool, VPN, contact and PAM items. Groups, and items matching none of these, keep what is
        // shown.
        if (!this.IsConnectionSelected(this.loadedSource.CurrentConnectionWithGroup) &&
           !EmbeddedDashboardView.IsDataEntrySelected(this.loadedSource.CurrentConnectionWithGroup) &&
           !EmbeddedDashboardView.IsCredentialSelected(this.loadedSource.CurrentConnectionWithGroup) &&
           !EmbeddedDashboardView.IsDocumentSelected(this.loadedSource.CurrentConnectionWithGroup) &&
           !EmbeddedDashboardView.IsSessionToolSelected(this.loadedSource.CurrentConnectionWithGroup) &&
           !EmbeddedDashboardView.IsVPNSelected(this.loadedSource.CurrentConnectionWithGroup) &&
           !EmbeddedDashboardView.IsContactSelected(this.loadedSource.CurrentConnectionWithGroup) &&
           !EmbeddedDashboardView.IsPamConnectionSelected(this.loadedSource.CurrentConnectionWithGroup))
        {
            return;
        }

        // The flag is set before LoadConnectionViews so the reload it starts sees it.
        this.ForceRefreshDocumentation = true;
        this.LoadConnectionViews(this.Engine, this.loadedSource);
    }

    public void SaveAsAdministrationDashboardOverView()
    {
        this.SecondaryView.SaveAsAdministrationDashboardOverView();
    }

    public void SaveCurrentView()
    {
        this.SecondaryView?.SaveEmbeddedViews();
    }

    public void SelectDashboardView(Enums.DashboardViewsOption view)
    {
        this.SecondaryView.SelectDashboardView(view);
    }

    public void SetControlStates(ConnectionControlStates states)
    {
        // Do runs only when an action list exists, which means a dashboard has been assigned since
        // the last Translate. Each time, the buttons are refreshed with the main form as their
        // source.
        this.actionList?.Do(it =>
        {
            it.Source = UIManager.FrmMain;
            it.RefreshActionButtons(states);
        });
    }

    private void AddInSplitView(Widget view)
    {
        this.splitView.Add2(view);
    }

    private void AddSecondaryView()
    {
        // ??= keeps an existing secondary view. Result is given a callback that places the new
        // view in the second pane of splitView.
        this.SecondaryView ??= new DashboardSecondaryView(this.Engine).Result(v => this.AddInSplitView(v));
        this.SecondaryView.ShowAll();
    }

    private bool IsConnectionSelected(Connection connection)
    {
        // VPN sessions are excluded so that RefreshDashboard sends them to vpnView rather than
        // connectionView.
        return connection.IsSessionType() && !EmbeddedDashboardView.IsVPNSelected(connection);
    }

    private void SetConnectionInfo(Connection connection)
    {
        // With no connection the image stays null and the name stays empty, so both are hidden
        // below.
        Pixbuf pixbuf = default;
        string name = string.Empty;

        if (connection is not null)
        {
            pixbuf = connection.GetLargeImage(this.Engine).ToPixbuf();
            name = connection.GetNameExpanded(this.Engine);
        }

        this.connectionImage.Pixbuf = pixbuf;
        this.connectionName.Text = name;

        this.connectionImage.Visible = this.connectionImage.Pixbuf is not null;
        this.connectionName.Visible = !string.IsNullOrEmpty(name);
        // The container holding the image and the name is hidden when both of them are.
        this.connectionImage.Parent.Visible = this.connectionImage.Visible || this.connectionName.Visible;
        // The status box shows only when the item has a non-empty status message; the status icon
        // is set either way.
        this.boxStatus.Visible = !string.IsNullOrEmpty(connection?.StatusMessage);
        this.imgStatus.Pixbuf = (Pixbuf)(ImageResources.GetSvgSmallImage(SvgNames.Status,
            ImagePaletteType.Dark, ImageEffect.Original));
        this.lblStatus.Text = connection?.StatusMessage ?? string.Empty;
    }

    private void SwitchToDashboard(IBaseDashoardView dashboard)
    {
        // Selecting the same dashboard again only reloads the allowed views. The action types and
        // the allowed dashboard list set by the setter stay as they are.
        if (this.CurrentDashboard is not null && this.CurrentDashboard == dashboard)
        {
            this.SecondaryView.LoadAllowedViews();
            return;
        }

        this.CurrentDashboard = dashboard;
    }

    private static bool IsContactSelected(Connection connection)
    {
        return connection.IsContactType();
    }

    private static bool IsCredentialSelected(Connection connection)
    {
        return connection.IsCredentialType();
    }

    private static bool IsDataEntrySelected(Connection connection)
    {
        return connection.IsDataEntryType();
    }

    private static bool IsDocumentSelected(Connection connection)
    {
        return connection.IsDocumentType();
    }

    private static bool IsGroupSelected(Connection connection)
    {
        return connection.IsGroupType();
    }

    private static bool IsMacroSelected(Connection connection)
    {
        // A macro is a script tool whose Tools.ConnectionType is Macro.
        return connection.IsSessionScriptToolType() && connection.Tools.ConnectionType == SessionToolConnectionType.Macro;
    }

    private static bool IsPamConnectionSelected(Connection connection)
    {
        return connection.IsPamType();
    }

    private static bool IsPamRootSelected(Connection connection)
    {
        // True for a PAM root item, or when nothing is selected while PamVaultManager.IsCurrent is
        // set.
        return connection.IsPamRootType() || (connection is null && PamVaultManager.IsCurrent);
    }

    private static bool IsSessionToolSelected(Connection connection)
    {
        return connection.IsSessionScriptToolType();
    }

    private static bool IsVPNSelected(Connection connection)
    {
        // A null connection gives false, and only one ConnectionType value counts as VPN here.
        return connection is null ? false : connection.ConnectionType == ConnectionType.FortiClientVpn;
    }
}
