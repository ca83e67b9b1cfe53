using Daldevel.RemoteDesktopManager.Business;

namespace Client.Interfaces
{
    /// <summary>
    /// Dashboard for PAM entries. IsAvailable and Ready are separate flags, so check the one that
    /// matches the need.
    /// </summary>
    public interface IPAMDashboard
    {
        /// <summary>
        /// Determine if the dashboard is ready for usage.
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>
        /// Return the pam management connection
        /// </summary>
        Connection DashboardConnection { get; }

        /// <summary>
        /// Data shown for the connection on the menu
        /// </summary>
        string MenuText { get; }

        /// <summary>
        /// Tell if the dashboard is fully built and displayed
        /// </summary>
        bool Ready { get; }
    }
}
