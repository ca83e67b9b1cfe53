using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using IdentityModel.Client;

namespace Daldevel.RemoteDesktopManager.Business.WebAuthentication
{
    /// <summary>
    /// Sign-in to the identity service for one authentication context, over LucidAuthentication (its device sign-in,
    /// endpoints, connected users and device keys).
    /// </summary>
    public class WebAuthentication
    {
        private readonly DaldevelAuthenticationContext context;

        public WebAuthentication(DaldevelAuthenticationContext context)
        {
            this.context = context ?? new DaldevelAuthenticationContext();
        }

        /// <summary>
        /// Signs the user in; requireKey skips a session already connected (a new key is to be registered). Null when
        /// the sign-in was cancelled or failed, or when the context allows no sign-in window.
        /// </summary>
        public LucidAuthenticatedUser Authenticate(string username, bool requireKey, Dictionary<string, string> extraParameters = null)
        {
            if (context.Windowless)
            {
                return null;
            }

            return LucidAuthentication.LucidAuthentication.Authenticate(new LucidAuthenticationParams
            {
                DefaultUser = username,
                RequireKey = requireKey,
                ExtraAuthenticationParameters = extraParameters,
                UseStaging = context.UseStaging
            });
        }

        public Endpoints GetEndpoints()
        {
            return LucidAuthentication.LucidAuthentication.GetEndpoints(context.UseStaging, ProxyManager.GetWebProxy());
        }

        /// <summary>
        /// The ID of the connected user of that name; null when none is connected.
        /// </summary>
        public string GetUserIDFromUsername(string username)
        {
            return LucidAuthentication.LucidAuthentication.GetConnectedUserByUsername(username, context.UseStaging)?.UserId;
        }

        /// <summary>
        /// Registers the private key encrypted with this device's key for the user of the bearer token.
        /// </summary>
        public void ReEncryptWithDeviceKey(byte[] privateKey, string bearerToken)
        {
            // HalfLife far ahead: the given token is used as it is, never refreshed.
            var user = new LucidAuthenticatedUser { BearerToken = bearerToken, IsStaging = context.UseStaging, HalfLife = DateTime.MaxValue };
            LucidAuthentication.LucidAuthentication.ReEncryptWithDeviceKey(privateKey, user);
        }

        /// <summary>
        /// A new refresh token and access token for the refresh token, without a sign-in window; (null, null) when the
        /// identity service refuses it.
        /// </summary>
        public (string RefreshToken, string AccessToken) RefreshToken(string refreshToken)
        {
            if (string.IsNullOrEmpty(refreshToken))
            {
                return (null, null);
            }

            try
            {
                var proxy = ProxyManager.GetWebProxy();
                var endpoints = LucidAuthentication.LucidAuthentication.GetEndpoints(context.UseStaging, proxy);
                var client = LucidAuthentication.LucidAuthentication.GetClient(proxy);
                var request = new RefreshTokenRequest()
                {
                    Address = endpoints.TokenEndpoint,
                    ClientId = LucidAuthenticationConstants.GetClientId(context.UseStaging),
                    ClientCredentialStyle = ClientCredentialStyle.PostBody,
                    RefreshToken = refreshToken,
                    Parameters = new Parameters(new Dictionary<string, string>())
                };

                var result = client.RequestRefreshTokenAsync(request).Result;
                if (!result.IsError && !string.IsNullOrEmpty(result.AccessToken))
                {
                    return (result.RefreshToken, result.AccessToken);
                }

                LogManager.LogDebug(result.ErrorDescription, DebugLevel.Info);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }

            return (null, null);
        }

        public (string RefreshToken, string AccessToken) RefreshTokenWithoutAuthenticationContext(string refreshToken) => RefreshToken(refreshToken);
    }
}
