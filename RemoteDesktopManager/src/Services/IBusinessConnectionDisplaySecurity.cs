using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>The permission texts shown for an entry (who may view, edit and delete it).</summary>
    public interface IBusinessConnectionDisplaySecurity
    {
        string GetDeletePermissions(Connection connection);

        string GetEditPermissions(Connection connection);

        string GetViewPermissions(Connection connection);
    }
}
