/*
 * Describes a session add-on that can create a file explorer session from a parameter string and a
 * session.
 */
using RemoteDesktopManager.AddOn;

namespace Client
{
    public interface IWindowsExplorerSession : ISessionAddOn3
    {
        IWindowsExplorerSession CreateFileExplorerSession(string parameters, ISession2 session);
    }
}
