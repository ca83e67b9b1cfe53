using System;

namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    /// <summary>
    /// The tokens a single sign-on to the vault's web login hands back: the access token, the refresh
    /// token and how many seconds the access token stays valid (-1 when the login doesn't say).
    /// </summary>
    public class SecretServerTokenInfo
    {
        public SecretServerTokenInfo(string accessToken, string refreshToken, int validForSeconds)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            ValidForSeconds = validForSeconds;
        }

        public string AccessToken { get; }

        public string RefreshToken { get; }

        public int ValidForSeconds { get; }

        /// <summary>
        /// Reads the "access:refresh:expires" form the login page posts; null when the text has no
        /// access token or its expiry is not a number.
        /// </summary>
        public static SecretServerTokenInfo FromDelimitedString(string value)
        {
            var parts = value?.Split(':');
            if (parts == null || parts.Length != 3 || string.IsNullOrEmpty(parts[0]) || !int.TryParse(parts[2], out var validForSeconds))
            {
                return null;
            }

            return new SecretServerTokenInfo(parts[0], parts[1], validForSeconds);
        }
    }
}
