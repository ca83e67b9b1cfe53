/*
 * Sets the dashboard actions and tabs a document entry offers, as lists built once per instance
 * and returned as the same objects by their getters.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard
{
    public class DashboardDocumentView : IBaseDashoardView
    {
        /// <summary>
        /// VIEW_DOCUMENT, SAVE_DOCUMENT_AS and UPDATE_DOCUMENT appear only here among the shown
        /// views, and no username, password or OTP copy is offered.
        /// </summary>
        public override List<DashboardActionType> AllowedActions { get; } = new List<DashboardActionType>(){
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

        public override List<DashboardViewsOption> AllowedDashboards { get; } = new List<DashboardViewsOption>(){
            DashboardViewsOption.OVERVIEW,
            DashboardViewsOption.DOCUMENTATION,
            DashboardViewsOption.ATTACHMENTS,
            DashboardViewsOption.LOGS,
        };
    }
}
