// Stand-in (stubs/Daldevel.WaykDen): the Wayk Den client library's token interfaces, which the core's TokenStore and LoginToken implement.
namespace Daldevel.WaykDen.Credentials
{
    /// <summary>
    /// The tokens a sign-in to a Wayk Den server gives.
    /// </summary>
    public interface IToken
    {
        string AccessToken { get; }

        int ExpiresInSeconds { get; }

        string RefreshToken { get; }
    }

    /// <summary>
    /// Where the refresh token of a Wayk Den sign-in is kept between sessions.
    /// </summary>
    public interface ITokenStore
    {
        string Get();

        void Remove();

        void Store(string token);
    }
}
