using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What a session opened through the vault's web access (PVWA) was opened with: the vault account, the dashboard
    /// entry and the connection component. Kept on the session's ConnectionResult so the session can be matched to them.
    /// </summary>
    public class CyberArkPVWAOpenConnectionParameter
    {
        public CyberArkPVWAOpenConnectionParameter(string accountID, Guid dashboardConnectionID, string connectionComponent)
        {
            AccountID = accountID;
            DashboardConnectionID = dashboardConnectionID;
            ConnectionComponent = connectionComponent;
        }

        public string AccountID { get; }

        public Guid DashboardConnectionID { get; }

        public string ConnectionComponent { get; }
    }
}
