/*
 * Four dashboard view types each fix, in their constructors, which actions a dashboard offers and
 * which dashboard tabs it may show, exposed through two overridden get-only list properties. No
 * view shares state with another. Each instance builds its own new lists when constructed, so both
 * sets exist as soon as the object does. The sets differ between the macro, PAM vault root, PAM
 * vault and root views.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard
{
    public class DashboardMacroView : IBaseDashoardView
    {
        /// <summary>
        /// Get-only, so the property can be assigned only in the constructor, though the list it
        /// holds is still an ordinary List.
        /// </summary>
        public override List<DashboardActionType> AllowedActions { get; }

        public override List<DashboardViewsOption> AllowedDashboards { get; }

        public DashboardMacroView()
        {
            AllowedActions = new List<DashboardActionType>()
            {
                DashboardActionType.RUN_MACRO,
                DashboardActionType.RUN_MACRO_IN_PREVIOUS_WINDOW,
                DashboardActionType.ADD_ENTRY,
                DashboardActionType.PROPERTIES,
                DashboardActionType.SWITCH_TO_CONNECTON_REPOSITORY,
                DashboardActionType.SELECT_CONNECTION_VAULT,
                DashboardActionType.SELECT_AND_OPEN
            };

            // Target-typed new() infers List<DashboardViewsOption> from the property type, giving
            // the same result as the explicit form used for the actions.
            AllowedDashboards = new()
            {
                DashboardViewsOption.OVERVIEW,
                DashboardViewsOption.DOCUMENTATION,
                DashboardViewsOption.LOGS,
                DashboardViewsOption.PERMISSIONS
            };
        }
    }

    public class DashboardPamVaultRootView : IBaseDashoardView
    {
        public override List<DashboardActionType> AllowedActions { get; }

        public override List<DashboardViewsOption> AllowedDashboards { get; }

        public DashboardPamVaultRootView()
        {
            // The vault root view offers a single action, REFRESH, and a single tab of its own.
            AllowedActions = new()
            {
                DashboardActionType.REFRESH
            };

            AllowedDashboards = new()
            {
                DashboardViewsOption.PAM_VAULT_ROOT
            };
        }
    }

    public class DashboardPamVaultView : IBaseDashoardView
    {
        public override List<DashboardActionType> AllowedActions { get; }

        public override List<DashboardViewsOption> AllowedDashboards { get; }

        public DashboardPamVaultView()
        {
            // Twelve actions, covering checkout requests and approvals, connecting, and viewing or
            // copying passwords, OTPs and documents.
            AllowedActions = new List<DashboardActionType>()
            {
                DashboardActionType.APPROVE,
                DashboardActionType.PENDING_CHECKOUTS,
                DashboardActionType.CANCEL_REQUEST,
                DashboardActionType.CONNECT,
                DashboardActionType.VIEW_DOCUMENT,
                DashboardActionType.VIEW_PASSWORD,
                DashboardActionType.VIEW_OTP,
                DashboardActionType.COPY_PASSWORD,
                DashboardActionType.COPY_OTP,
                DashboardActionType.CHECK_OUT,
                DashboardActionType.CHECK_IN,
                DashboardActionType.GRANT_CHECK_OUT
            };

            AllowedDashboards = new()
            {
                DashboardViewsOption.OVERVIEW,
                DashboardViewsOption.PERMISSIONS
            };
        }
    }

    public class DashboardRootView : IBaseDashoardView
    {
        public override List<DashboardActionType> AllowedActions { get; }

        public override List<DashboardViewsOption> AllowedDashboards { get; }

        public DashboardRootView()
        {
            // Six actions, all of them adding items except ADMIN_VAULT_SETTINGS.
            AllowedActions = new List<DashboardActionType>()
            {
                DashboardActionType.ADD_ENTRY,
                DashboardActionType.ADMIN_VAULT_SETTINGS,
                DashboardActionType.ADD_SESSION,
                DashboardActionType.ADD_FOLDER,
                DashboardActionType.ADD_DATA_ENTRY,
                DashboardActionType.ADD_CREDENTIALS
            };

            // Uses ROOT_OVERVIEW rather than the OVERVIEW tab shown by the macro and vault views.
            AllowedDashboards = new()
            {
                DashboardViewsOption.ROOT_OVERVIEW,
                DashboardViewsOption.ENTRIES,
                DashboardViewsOption.DOCUMENTATION,
                DashboardViewsOption.ADMINISTRATION,
                DashboardViewsOption.RECORDINGS
            };
        }
    }
}
