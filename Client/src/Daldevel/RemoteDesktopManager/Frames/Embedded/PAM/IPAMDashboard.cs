/*
 * Defines a dashboard's menu text, availability and readiness, its backing connection, and
 * connecting from the tree view.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Frames.Embedded.PAM;

public interface IPAMDashboard
{
    string MenuText { get; }
    bool IsAvailable { get; }
    bool Ready { get; }
    Connection DashboardConnection { get; }
    bool SupportConnectFromTreeView { get; }
    void ConnectFromTreeView(Connection connection);
}
