/*
 * Result of picking an ITPortal credential, with a cancel flag.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Core
{
    public interface ISelectITPortalEntryResult
    {
        bool Canceled { get; }
        ITPortalCredential ITPortalCredential { get; }
    }
}
