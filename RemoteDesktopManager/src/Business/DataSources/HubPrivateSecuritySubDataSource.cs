/*
 * Loads the current user for a private vault and always marks that user as an administrator. The
 * vault id comes from the parent's `ID`, or from its user vault id when `ID` is empty. Errors
 * yield null and are passed on only when the parent implements `IHubExceptionHandler`.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubPrivateSecuritySubDataSource : HubSecuritySubDataSource
    {
        public override UserEntity GetUser(bool refreshUser = false)
        {
            try
            {
                Guid userVaultId;
                // A non-empty parent `ID` is used as the vault id as it stands.
                if (!Parent.ID.Equals(Guid.Empty)){
                    userVaultId = Parent.ID;
                } else {
                    // The cast throws if the parent is not a private hub source; that exception is
                    // caught below. The resolved id is written back to `Parent.ID` for later
                    // calls.
                    userVaultId = ((HubPrivateConnectionDataSource)Parent).UserVaultId;
                    Parent.ID = userVaultId;
                }
                var user = DaldevelHubDataSourceManager.GetCurrentUser(userVaultId, refreshUser);
                user.UserSecurity.IsAdministrator = true;
                return user;
            }
            catch (Exception e)
            {
                HandleException(e);
                return null; 
            }
        }
        
        private void HandleException(Exception e)
        {
            // If the parent does not handle hub exceptions, the error is dropped silently.
            if (Parent is IHubExceptionHandler hubExceptionHandler)
            {
                hubExceptionHandler.HandleException(e);
            }
        }
    }
}
