/*
 * Holds a basic credential prompt's outcome: the entered username and password, or a cancel flag.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IBasicAuthenticationResult
    {
        string Password { get; set; }
        string Username { get; set; }
        bool Canceled { get; set; }
    }
}
