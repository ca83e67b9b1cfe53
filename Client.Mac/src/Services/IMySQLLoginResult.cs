using System.Security;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// What the MySQL login prompt hands back: the user name and password entered, or Cancel.
    /// </summary>
    public interface IMySQLLoginResult
    {
        bool Cancel { get; }
        SecureString Password { get; }
        string UserName { get; }
    }
}
