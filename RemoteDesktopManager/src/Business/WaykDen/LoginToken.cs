/*
 * Holds a login credential as an immutable IToken: the constructor stores the access token,
 * refresh token and lifetime in seconds, and the read-only properties return them unchanged.
 */
using Daldevel.WaykDen.Credentials;

namespace Daldevel.RemoteDesktopManager.Business.WaykDen
{
    public class LoginToken : IToken
    {
        /// <summary>
        /// Nothing is validated: null tokens or a zero or negative lifetime are stored as given.
        /// </summary>
        public LoginToken(string accessToken, string refreshToken, int expiresInSeconds)
        {
            this.accessToken = accessToken;
            this.refreshToken = refreshToken;
            this.expiresInSeconds = expiresInSeconds;
        }

        public string AccessToken
        {
            get
            {
                return this.accessToken;
            }
        }

        public int ExpiresInSeconds
        {
            get
            {
                return this.expiresInSeconds;
            }
        }

        public string RefreshToken
        {
            get
            {
                return this.refreshToken;
            }
        }

        private readonly string accessToken;
        private readonly int expiresInSeconds;
        private readonly string refreshToken;
    }
}
