/*
 * Read-only result of a Duo authentication step: cancel and allowed flags, login info and
 * passcode.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IDuoAuthenticationResult
    {
        bool Canceled { get; }

        bool IsAllowed { get; }

        RDMSLoginInfo LoginInfo { get; }

        string Passcode { get; }
    }
}
