/*
 * Stores dashboard layouts for legacy personal hub data sources by forwarding each operation to
 * DaldevelHubPersonalLegacyDataSourceManager. Each call is keyed by the parent data source ID. API
 * errors are passed to the parent when it implements IHubPersonalLegacyApiExceptionHandler and are
 * otherwise dropped. Layouts are not saved to local app data.
 */
using Daldevel.HubPersonal.Clients;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.Business.Shared.Dashboard;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class HubPersonalLegacyDashboardSubDataSource : DashboardSubDataSource
{
    /// <summary>
    /// Null when the parent is another kind of data source.
    /// </summary>
    protected HubPersonalConnectionDataSource? DataSource => Parent as HubPersonalConnectionDataSource;

    public override bool IsLocalAppDataSave => false;

    public override bool IsSupported => true;

    /// <summary>
    /// Adding and editing both go through the same upsert call, so one stored layout per user is
    /// created or replaced.
    /// </summary>
    public override void AddDashboardVaultLayout(DashboardWidgetVaultLayout widgetVaultLayout, Guid userId)
    {
        try
        {
            DaldevelHubPersonalLegacyDataSourceManager.UpsertDashboard(DataSource!.ID, widgetVaultLayout, userId);
        }
        catch (HubPersonalApiException e)
        {
            HandleApiException(e);
        }
    }

    public override void DeleteDashboardVaultLayout(Guid layoutID, Guid userId)
    {
        try
        {
            // The layout ID is not sent; the dashboard is removed by data source and user.
            DaldevelHubPersonalLegacyDataSourceManager.DeleteDashboard(DataSource!.ID, userId);
        }
        catch (HubPersonalApiException e)
        {
            HandleApiException(e);
        }
    }

    public override void EditDashboardVaultLayout(DashboardWidgetVaultLayout widgetVaultLayout, Guid userId)
    {
        try
        {
            DaldevelHubPersonalLegacyDataSourceManager.UpsertDashboard(DataSource!.ID, widgetVaultLayout, userId);
        }
        catch (HubPersonalApiException e)
        {
            HandleApiException(e);
        }
    }

    public override DashboardWidgetVaultLayout? GetDashboardVaultLayoutByID(Guid vaultLayoutID, Guid userId, Guid vaultId)
    {
        try
        {
            // Returns the data source's user dashboard whatever IDs are requested, or null after
            // an API error has been handled.
            return DaldevelHubPersonalLegacyDataSourceManager.GetUserDashboard(DataSource!.ID);
        }
        catch (HubPersonalApiException e)
        {
            HandleApiException(e);

            return null;
        }
    }

    /// <summary>
    /// When the parent is not a handler, the exception is swallowed and the caller continues as if
    /// the call had finished.
    /// </summary>
    private void HandleApiException(HubPersonalApiException e)
    {
        if (Parent is IHubPersonalLegacyApiExceptionHandler handler)
        {
            handler.HandleApiException(e);
        }
    }
}
