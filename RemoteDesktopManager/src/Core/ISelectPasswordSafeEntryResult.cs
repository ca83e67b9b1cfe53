/*
 * Result of picking a Password Safe entry: username, password, a settable dynamic parameter browse
 * result and a cancel flag.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Core
{
    public interface ISelectPasswordSafeEntryResult
    {
        bool Canceled { get; }
        string Username { get; }
        string Password { get; }
        CredentialDynamicParameterBrowseResult CredentialDynamicParameter { get; set; }
    }
}
