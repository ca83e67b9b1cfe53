/*
 * Read-only result of picking a credential type: cancel flag, subtype string and resolver type.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ICredentialTypeResult
    {
        bool Canceled { get; }

        string ConnectionSubType { get; }

        CredentialResolverConnectionType CredentialType { get; }
    }
}
