/*
 * Read-only contract for a PAM dashboard: availability and readiness flags, its menu text and a
 * Connection.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Interfaces
{
    #region [SEC-2569]

    public interface IPAMDashboard
    {
        
        #region Properties

        bool IsAvailable { get; }

        bool Ready { get; }
        
        string MenuText { get; }
        
        Connection DashboardConnection { get; }

        #endregion

    }
    #endregion
}
