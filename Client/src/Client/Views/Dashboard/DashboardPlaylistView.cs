/*
 * Declares the dashboard actions and dashboard views permitted for this view through two fixed
 * lists, one for each kind, exposed as getter-only properties.
 */
using Client.Enums;
using System.Collections.Generic;

namespace Client.Views.Dashboard;

public class DashboardPlaylistView : IBaseDashoardView
{
    /// <summary>
    /// The initializer builds one list per instance; the property cannot be reassigned, but since
    /// it returns a List, callers can still add or remove entries.
    /// </summary>
    public override List<DashboardActionType> AllowedActions { get; } =
    [
        DashboardActionType.OPEN_SELECTION,
        DashboardActionType.REVOKE_TEMPORARY_ACCESS,
        DashboardActionType.SELECT_ENTRY_IN_NAVIGATION_PANE,
        DashboardActionType.ADD_ENTRY,
        DashboardActionType.PROPERTIES,
        DashboardActionType.SWITCH_TO_CONNECTON_REPOSITORY,
        DashboardActionType.SELECT_CONNECTION_VAULT,
        DashboardActionType.SELECT_AND_OPEN
    ];
    /// <summary>
    /// Same pattern as the action list: only these five dashboard views are allowed.
    /// </summary>
    public override List<DashboardViewsOption> AllowedDashboards { get; } =
    [
        DashboardViewsOption.OVERVIEW,
        DashboardViewsOption.DOCUMENTATION,
        DashboardViewsOption.ATTACHMENTS,
        DashboardViewsOption.LOGS,
        DashboardViewsOption.RECORDINGS
    ];
}
