using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The IDs of the built-in entry statuses that the tree's filters compare Connection.Status
    /// with (the IDs ConnectionStatusManager and FilterManager use).
    /// </summary>
    public static class ConnectionStatus
    {
        public const string Expired = ConnectionStatusManager.ConnectionStatusExpiredID;

        public const string Archived = "{333FB448-F180-448E-BE46-4773AD0F1679}";

        public const string Disabled = ConnectionStatusManager.ConnectionStatusDisabledID;
    }
}
