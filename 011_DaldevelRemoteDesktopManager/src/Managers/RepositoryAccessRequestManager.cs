using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Requests for access to a vault.
    /// </summary>
    public static class RepositoryAccessRequestManager
    {
        public static bool IsRequestedByCurrentUser(RepositoryAccessRequestEntity request, ConnectionEngine engine)
        {
            return request.RequestedUserID.ToGuid() == engine.DataSource.Context.User.UserID;
        }
    }
}
