using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public sealed partial class ConnectionEngine
    {
        public partial class SecuritySubEngine
        {
            /// <summary>
            /// Whether the entry may be exported: the role's export right and, since an export holds the entry's
            /// password, the right to view it (the two flags as CanViewPassword takes them).
            /// </summary>
            public bool CanExport(Connection connection, bool checkSupportCopyCredentials = false, bool resolveConnection = false)
                => Engine.Role.CanExport && CanViewPassword(connection, checkSupportCopyCredentials, resolveConnection);
        }
    }
}
