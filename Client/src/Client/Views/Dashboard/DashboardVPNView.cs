/*
 * Lists the dashboard actions and dashboard tabs offered for VPN entries, overriding the empty
 * base lists. Both lists are created once per instance, so a caller that modifies a returned list
 * changes what later reads see. Compared with session tools, VPN entries add session,
 * check-in/check-out and credential-copy actions but have no attachments tab.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard;

public class DashboardVPNView : IBaseDashoardView
{
    public override List<DashboardActionType> AllowedActions { get; } =
    [
        DashboardActionType.OPEN_SESSION,
        DashboardActionType.CLOSE_SESSION,
        DashboardActionType.CHECK_IN,
        DashboardActionType.CHECK_OUT,
        DashboardActionType.REVOKE_TEMPORARY_ACCESS,
        DashboardActionType.COPY_USERNAME_PASSWORD,
        DashboardActionType.COPY_USERNAME,
        DashboardActionType.COPY_PASSWORD,
        DashboardActionType.COPY_DOMAIN,
        DashboardActionType.COPY_CUSTOM_FIELD_1,
        DashboardActionType.COPY_CUSTOM_FIELD_2,
        DashboardActionType.COPY_CUSTOM_FIELD_3,
        DashboardActionType.ADD_ENTRY,
        DashboardActionType.PROPERTIES,
        DashboardActionType.SELECT_ENTRY_IN_NAVIGATION_PANE,
        DashboardActionType.SELECT_CONNECTION_VAULT,
        DashboardActionType.SELECT_AND_OPEN
    ];

    public override List<DashboardViewsOption> AllowedDashboards { get; } =
    [
        DashboardViewsOption.OVERVIEW,
        DashboardViewsOption.DOCUMENTATION,
        DashboardViewsOption.LOGS
    ];
}
