/*
 * Carries resolved user name, domain and password, with a bool Result beside them.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IResolvedAuthAnvilResult
    {
        string Domain { get; }

        string Password { get; }

        bool Result { get; }

        string UserName { get; }
    }
}
