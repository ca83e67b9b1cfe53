/*
 * Restricts a PAM vault root view to a single action and a single dashboard option, both set in
 * the constructor on get-only overriding properties.
 */
using System.Collections.Generic;
using Client.Enums;

namespace Client.Views.Dashboard
{
    public class DashboardPamVaultRootView : IBaseDashoardView
    {
        public override List<DashboardActionType> AllowedActions { get; }
        
        public override List<DashboardViewsOption> AllowedDashboards { get; }

        public DashboardPamVaultRootView() : base()
        {
            // This is a one-element list: only REFRESH is allowed here.
            AllowedActions = new List<DashboardActionType>()
            {
                DashboardActionType.REFRESH
            };
            
            AllowedDashboards = new List<DashboardViewsOption>()
            {
                DashboardViewsOption.PAM_VAULT_ROOT
            };
        }
    }
}
