/*
 * Holds a signed-in user's tokens and profile values, keeping the bearer token current by
 * exchanging the refresh token at the OAuth token endpoint. The token constructor performs one
 * refresh and throws if it fails. Reading BearerToken once HalfLife has passed triggers another
 * refresh under a lock, and logs the user off when that refresh fails. Each successful refresh
 * stores the new tokens, updates claims and, when PersistTokens is set, saves the new refresh
 * token to the sensitive options.
 */
using System;
using IdentityModel.Client;
using System.Net.Http;
using System.Linq;
using System.Security.Claims;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.LucidAuthentication
{
	public class LucidAuthenticatedUser
	{
		private const bool ENABLE_LOG_PROMPT = true;
		/// <summary>
		/// Serializes the refreshes that BearerToken reads start.
		/// </summary>
		private readonly object refreshLock = new object();

		#region Constructors

		public LucidAuthenticatedUser()
		{

		}

		public LucidAuthenticatedUser(string token, bool isStaging)
		{
			RefreshToken = token;
			IsStaging = isStaging;
			PersistTokens = true;
			var refreshResult = RefreshTokens();

			// Email is still empty only when the refresh gave no identity token or it lacked a
			// username claim, so the profile fields are fetched from the user-info endpoint
			// instead.
			if (refreshResult && string.IsNullOrEmpty(this.Email))
			{
				var userInfo = LucidAuthentication.GetUserInfo(this.bearerToken, isStaging);
				this.Email = userInfo.Claims.FirstOrDefault(x => x.Type == "username")?.Value;
				this.GravatarImageUrl = userInfo.Claims.FirstOrDefault(x => x.Type == "picture")?.Value;
				this.UserId = userInfo.Claims.FirstOrDefault(x => x.Type == "sub")?.Value;            
				this.IsSSO = !string.IsNullOrEmpty(userInfo.Claims.FirstOrDefault(x => x.Type == "pid")?.Value);
				this.OrgId = userInfo.Claims.FirstOrDefault(x => x.Type == "org")?.Value;
			}
			
			// This runs after the user-info step, which only happens on success, so any failed
			// refresh ends in this exception.
			if (!refreshResult)
			{
				throw new Exception("Cannot initialize user: Error refreshing token");
			}
		}

		#endregion Constructors

		#region Properties

		public string BearerToken
		{
			get
			{
				if (this.HalfLife <= DateTime.Now)
				{
					lock (refreshLock)
					{
						var refreshResult = RefreshTokens();
						if (!refreshResult)
						{
							// After logoff the getter still returns the previous bearer token.
							LucidAuthentication.LogOff(this);
						}
					}
				}
				return bearerToken;
			}
			set
			{ 
				bearerToken = value; 
			}
		}

		public string Email { get; set; }
		public string GravatarImageUrl { get; set; }
		public DateTime HalfLife { get; set; }
		public bool IsSSO { get; set; }
		public string OrgId { get; set; }
		public bool IsStaging { get; set; }
		public bool PersistTokens { get; set; }
		public string PrivateKeyBase64Url { get; set; }
		public string RefreshToken { get; set; }
		public string UserId { get; set; }
		private string bearerToken { get; set; }

		#endregion Properties

		/// <summary>
		/// Overwrites every profile field from the claims, including the private key; a present pid
		/// claim marks the user as SSO.
		/// </summary>
		internal void RefreshUserFromClaims(UserClaims claims)
		{
			UserId = claims.GetClaimValue("sub");
			Email = claims.GetClaimValue("username");
			GravatarImageUrl = claims.GetClaimValue("picture");
			PrivateKeyBase64Url = claims.GetClaimValue("private_key");
			IsSSO = !string.IsNullOrEmpty(claims.GetClaimValue("pid"));
			OrgId = claims.GetClaimValue("org");
		}

		private void RefreshSSOStatusFromClaims(UserClaims claims)
		{
			// sso is true if the pid claim is present
			// pid = provider id
			IsSSO = !string.IsNullOrEmpty(claims.GetClaimValue("pid"));
			OrgId = claims.GetClaimValue("org");
		}

		/// <summary>
		/// Reports failure as false instead of throwing: error responses and exceptions are both
		/// only logged.
		/// </summary>
		private bool RefreshTokens()
		{
			// The same proxy handler serves both the endpoint lookup and the token client.
			var handler = ProxyManager.GetWebProxy();
			try
			{
				var clientId = LucidAuthenticationConstants.GetClientId(this.IsStaging);
				var endpoints = LucidAuthentication.GetEndpoints(this.IsStaging, handler);
				var client = LucidAuthentication.GetClient(handler);
				var request = new RefreshTokenRequest()
				{
					Address = endpoints.TokenEndpoint,
					ClientId = clientId,
					ClientCredentialStyle = ClientCredentialStyle.PostBody,
					RefreshToken = this.RefreshToken,
					Parameters = new Parameters(new System.Collections.Generic.Dictionary<string, string>())
				};

				// Result blocks the calling thread until the token request completes.
				var refreshTokenResult = client.RequestRefreshTokenAsync(request).Result;

				if (!refreshTokenResult.IsError && !string.IsNullOrEmpty(refreshTokenResult.AccessToken))
				{
					this.bearerToken = refreshTokenResult.AccessToken;
					this.RefreshToken = refreshTokenResult.RefreshToken;
					// Expiry is moved 30 seconds early, e.g. ExpiresIn 3600 gives HalfLife now
					// plus 3570 seconds, so renewal happens before the token lapses.
					this.HalfLife = DateTime.Now.AddSeconds(refreshTokenResult.ExpiresIn - 30);

					// An identity token refreshes the full profile; without one, the access token
					// is parsed without a client ID and only SSO status and org are updated.
					if (!string.IsNullOrEmpty(refreshTokenResult.IdentityToken))
					{
						var claims = UserClaims.FromIdentityToken(refreshTokenResult.IdentityToken, clientId, endpoints);
						this.RefreshUserFromClaims(claims);
					}
					else if (!string.IsNullOrEmpty(refreshTokenResult.AccessToken))
					{
						var claims = UserClaims.FromIdentityToken(refreshTokenResult.AccessToken, null, endpoints);
						this.RefreshSSOStatusFromClaims(claims);
					}

					if (this.PersistTokens)
					{
						// Saves the newly issued refresh token, which has already replaced
						// RefreshToken above.
						OptionManager.OptionSensitive.AddLucidRefreshToken(refreshTokenResult.RefreshToken);
						OptionManager.SaveOptionsSensitive();
					}

					return true;
				}
				else
				{
					LogManager.LogDebug(refreshTokenResult.ErrorDescription, DebugLevel.Info);
					return false;
				}

			}
			catch (Exception ex)
			{
				LogManager.LogDebug(ex);
				return false;
			}
		}
	}
}
