/*
 * Defines an authentication step that names its method and reports success.
 */
namespace Daldevel.AMT
{
    public interface IAuthenticator
    {
        string Method { get; }
        bool Authenticate();
    }
}
