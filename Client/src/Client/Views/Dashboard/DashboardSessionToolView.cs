/*
 * Lists the dashboard actions and dashboard tabs offered for session tool entries, overriding the
 * empty base lists. AllowedActions is expression-bodied, so each read returns a new list, while
 * AllowedDashboards is built once per instance and shared across reads.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard;

public class DashboardSessionToolView : IBaseDashoardView
{
    public override List<DashboardActionType> AllowedActions =>
    [
        DashboardActionType.VIEW_SCRIPT,
        DashboardActionType.EXECUTE,
        DashboardActionType.COPY_CUSTOM_FIELD_1,
        DashboardActionType.COPY_CUSTOM_FIELD_2,
        DashboardActionType.COPY_CUSTOM_FIELD_3,
        DashboardActionType.ADD_ENTRY,
        DashboardActionType.PROPERTIES,
        DashboardActionType.SWITCH_TO_CONNECTON_REPOSITORY,
        DashboardActionType.SELECT_CONNECTION_VAULT,
        DashboardActionType.SELECT_AND_OPEN
    ];

    public override List<DashboardViewsOption> AllowedDashboards { get; } =
    [
        DashboardViewsOption.OVERVIEW,
        DashboardViewsOption.DOCUMENTATION,
        DashboardViewsOption.ATTACHMENTS,
        DashboardViewsOption.LOGS
    ];
}
