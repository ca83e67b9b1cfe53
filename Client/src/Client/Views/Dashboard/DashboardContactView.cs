/*
 * Sets the dashboard actions and tabs a contact entry offers, as two lists built once per instance
 * and returned as the same objects on every get.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard
{
    public class DashboardContactView : IBaseDashoardView
    {
        /// <summary>
        /// No username, password or OTP copy is offered here, only the three custom-field copies.
        /// </summary>
        public override List<DashboardActionType> AllowedActions { get; } = new List<DashboardActionType>(){
            DashboardActionType.VIEW,
            DashboardActionType.CHECK_IN,
            DashboardActionType.CHECK_OUT,
            DashboardActionType.COPY_CUSTOM_FIELD_1,
            DashboardActionType.COPY_CUSTOM_FIELD_2,
            DashboardActionType.COPY_CUSTOM_FIELD_3,
            DashboardActionType.ADD_ENTRY,
            DashboardActionType.PROPERTIES,
            DashboardActionType.SWITCH_TO_CONNECTON_REPOSITORY,
            DashboardActionType.SELECT_CONNECTION_VAULT,
            DashboardActionType.SELECT_AND_OPEN
        };

        public override List<DashboardViewsOption> AllowedDashboards { get; } = new List<DashboardViewsOption>(){
            DashboardViewsOption.OVERVIEW,
            DashboardViewsOption.DOCUMENTATION,
            DashboardViewsOption.ATTACHMENTS,
            DashboardViewsOption.LOGS
        };
    }
}
