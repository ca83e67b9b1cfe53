/*
 * Sets the dashboard actions and tabs a data entry offers, as per-instance lists that are created
 * once and returned unchanged by their getters.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard
{
    public class DashboardDataEntryView : IBaseDashoardView
    {
        /// <summary>
        /// This list holds every action of the credential view, plus NAVIGATE_URL, VIEW and
        /// COPY_SERIAL. NAVIGATE_URL and COPY_SERIAL appear in no other shown view, and VIEW is
        /// shared only with the contact view.
        /// </summary>
        public override List<DashboardActionType> AllowedActions { get; } = new List<DashboardActionType>(){
            DashboardActionType.NAVIGATE_URL,
            DashboardActionType.VIEW_PASSWORD,
            DashboardActionType.VIEW_OTP,
            DashboardActionType.VIEW,
            DashboardActionType.CHECK_IN,
            DashboardActionType.CHECK_OUT,
            DashboardActionType.REVOKE_TEMPORARY_ACCESS,
            DashboardActionType.COPY_SERIAL,
            DashboardActionType.COPY_CUSTOM_1,
            DashboardActionType.COPY_CUSTOM_2,
            DashboardActionType.COPY_CUSTOM_3,
            DashboardActionType.COPY_CUSTOM_FIELD_1,
            DashboardActionType.COPY_CUSTOM_FIELD_2,
            DashboardActionType.COPY_CUSTOM_FIELD_3,
            DashboardActionType.COPY_USERNAME_PASSWORD,
            DashboardActionType.COPY_USERNAME,
            DashboardActionType.COPY_PASSWORD,
            DashboardActionType.COPY_OTP,
            DashboardActionType.COPY_DOMAIN,
            DashboardActionType.ADD_ENTRY,
            DashboardActionType.PROPERTIES,
            DashboardActionType.SWITCH_TO_CONNECTON_REPOSITORY,
            DashboardActionType.SELECT_CONNECTION_VAULT,
            DashboardActionType.SELECT_AND_OPEN,
        };
        
        /// <summary>
        /// These tabs match the contact and credential views: overview, documentation, attachments
        /// and logs, with no recordings or entries tab.
        /// </summary>
        public override List<DashboardViewsOption> AllowedDashboards { get; } = new List<DashboardViewsOption>(){
            DashboardViewsOption.OVERVIEW,
            DashboardViewsOption.DOCUMENTATION,
            DashboardViewsOption.ATTACHMENTS,
            DashboardViewsOption.LOGS
        };
    }
}
