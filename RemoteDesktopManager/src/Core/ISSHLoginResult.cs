/*
 * SSH login prompt outcome: user name, password and a cancel flag.
 */
namespace Core
{
    public interface ISSHLoginResult
    {
        bool Cancel { get; }
        string Password { get; }
        string UserName { get; }
    }
}
