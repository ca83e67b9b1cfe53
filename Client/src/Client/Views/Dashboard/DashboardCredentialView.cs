/*
 * Sets the dashboard actions and tabs a credential entry offers. Both lists are built once per
 * instance, and the getters return those same list objects.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard
{
    public class DashboardCredentialView : IBaseDashoardView
    {
        /// <summary>
        /// Both COPY_CUSTOM_1..3 and COPY_CUSTOM_FIELD_1..3 are listed, as in the data entry view,
        /// so each of the six is a separate allowed action. REVOKE_TEMPORARY_ACCESS comes last
        /// here, which matters only to a caller that relies on list order.
        /// </summary>
        public override List<DashboardActionType> AllowedActions { get; } = new List<DashboardActionType>(){
            DashboardActionType.VIEW_PASSWORD,
            DashboardActionType.VIEW_OTP,
            DashboardActionType.CHECK_IN,
            DashboardActionType.CHECK_OUT,
            DashboardActionType.COPY_USERNAME_PASSWORD,
            DashboardActionType.COPY_USERNAME,
            DashboardActionType.COPY_PASSWORD,
            DashboardActionType.COPY_DOMAIN,
            DashboardActionType.COPY_OTP,
            DashboardActionType.COPY_CUSTOM_1,
            DashboardActionType.COPY_CUSTOM_2,
            DashboardActionType.COPY_CUSTOM_3,
            DashboardActionType.COPY_CUSTOM_FIELD_1,
            DashboardActionType.COPY_CUSTOM_FIELD_2,
            DashboardActionType.COPY_CUSTOM_FIELD_3,
            DashboardActionType.ADD_ENTRY,
            DashboardActionType.PROPERTIES,
            DashboardActionType.SWITCH_TO_CONNECTON_REPOSITORY,
            DashboardActionType.SELECT_CONNECTION_VAULT,
            DashboardActionType.SELECT_AND_OPEN,
            DashboardActionType.REVOKE_TEMPORARY_ACCESS,
        };

        /// <summary>
        /// These are the same four tabs that the contact, data entry and document views offer.
        /// </summary>
        public override List<DashboardViewsOption> AllowedDashboards { get; } = new List<DashboardViewsOption>(){
            DashboardViewsOption.OVERVIEW,
            DashboardViewsOption.DOCUMENTATION,
            DashboardViewsOption.ATTACHMENTS,
            DashboardViewsOption.LOGS
        };
    }
}
