/*
 * Carries the password a SQLite login prompt collected, with a Cancel flag.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISQLiteLoginResult
    {
        bool Cancel { get; }

        string Password { get; }
    }
}
