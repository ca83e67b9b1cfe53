using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The names another version's callers read for the states this class computes.
    /// </summary>
    public partial class ConnectionControlStates
    {
        /// <summary>
        /// The engine-first form other versions' callers write.
        /// </summary>
        public ConnectionControlStates(ConnectionEngine engine, IConnectionSource source) : this(source, engine)
        {
        }

        public bool CanCheckOutChildConnectionManually => CanCheckOutChildLegacyConnectionManually;

        public bool IsChildSelected => IsChildLegacySelected;

        /// <summary>
        /// The status message of the selected entry may be edited while it waits for an approval.
        /// </summary>
        public bool CanEditPendingApprovalStatusMessage => HasValidConnection && CanEdit && ConnectionStatusManager.IsPendingApproval(Connection, Engine.IsAdminOrVaultOwner);

        /// <summary>
        /// Every selected entry (or the selected group) has the check-out it requires.
        /// </summary>
        public bool IsRequiredCheckOutFulfilled =>
            ConnectionStateManager.IsRequiredCheckOutFulfilled(CurrentConnections, IsGroupSelected ? ConnectionWithGroup : currentConnection, IsGroupSelected, Engine);

        /// <summary>
        /// The VPN menu shows when one of its actions does.
        /// </summary>
        public bool IsVPNVisible => IsVPNOpenVisible || IsVPNCloseVisible || IsOpenWithoutVPNVisible;
    }
}
