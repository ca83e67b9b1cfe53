/*
 * Sets the dashboard actions and tabs for a document entry. Both lists are built in the
 * constructor and returned through get-only overrides.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard
{
    public class DashboardDocumentView : IBaseDashoardView
    {
        public override List<DashboardActionType> AllowedActions { get; }

        public override List<DashboardViewsOption> AllowedDashboards { get; }

        public DashboardDocumentView()
        {
            // Fourteen actions. VIEW_DOCUMENT, SAVE_DOCUMENT_AS and UPDATE_DOCUMENT appear only in
            // this view. OPEN_SESSION is shared with the connection and group views. There are no
            // username, password or OTP copies.
            AllowedActions = new List<DashboardActionType>()
            {
                DashboardActionType.OPEN_SESSION,
                DashboardActionType.VIEW_DOCUMENT,
                DashboardActionType.CHECK_IN,
                DashboardActionType.CHECK_OUT,
                DashboardActionType.SAVE_DOCUMENT_AS,
                DashboardActionType.UPDATE_DOCUMENT,
                DashboardActionType.COPY_CUSTOM_FIELD_1,
                DashboardActionType.COPY_CUSTOM_FIELD_2,
                DashboardActionType.COPY_CUSTOM_FIELD_3,
                DashboardActionType.ADD_ENTRY,
                DashboardActionType.PROPERTIES,
                DashboardActionType.SWITCH_TO_CONNECTON_REPOSITORY,
                DashboardActionType.SELECT_CONNECTION_VAULT,
                DashboardActionType.SELECT_AND_OPEN,
            };

            // The same four tabs as the contact, credential and data entry views.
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
