/*
 * Sets the dashboard actions and tabs available for a credential entry. Both lists are built in
 * the constructor and returned by get-only overrides, so each instance has its own copies.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard
{
    public class DashboardCredentialView : IBaseDashoardView
    {
        public override List<DashboardActionType> AllowedActions { get; }

        public override List<DashboardViewsOption> AllowedDashboards { get; }

        public DashboardCredentialView()
        {
            // Twenty-one actions. COPY_CUSTOM_n and COPY_CUSTOM_FIELD_n are separate enum members,
            // so both sets are listed and removing one does not remove the other. Here
            // REVOKE_TEMPORARY_ACCESS comes last, after SELECT_AND_OPEN.
            AllowedActions = new List<DashboardActionType>()
            {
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

            // The same four tabs as the contact, data entry and document views.
            AllowedDashboards = new List<DashboardViewsOption>()
            {
                DashboardViewsOption.OVERVIEW,
                DashboardViewsOption.DOCUMENTATION,
                DashboardViewsOption.ATTACHMENTS,
                DashboardViewsOption.LOGS,
            };
        }
    }
}
