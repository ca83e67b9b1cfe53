/*
 * Turns a raw JWT into a validated ClaimsPrincipal and returns null instead of throwing on any
 * failure. FromIdentityToken first parses the token unvalidated to screen its header algorithm.
 * ValidateSignature then builds RSA keys from the discovery key set and lets
 * JwtSecurityTokenHandler check the signature, issuer, lifetime and, given a client id, the
 * audience. Last, CheckRequiredClaim demands the registered claims before a UserClaims is built.
 */
using IdentityModel;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using Microsoft.IdentityModel.Tokens;
using JsonWebKeySet = IdentityModel.Jwk.JsonWebKeySet;

namespace Daldevel.RemoteDesktopManager.Business.LucidAuthentication
{
    internal class UserClaims
    {
        private UserClaims(ClaimsPrincipal user, string algorithm)
        {
            User = user;
            Algorithm = algorithm;
        }

        public string Algorithm { get; }
        public ClaimsPrincipal User { get; }

        /// <summary>
        /// Only these RSA algorithms pass. The set uses the default ordinal comparer, so "rs256" is
        /// rejected just like "HS256".
        /// </summary>
        private static ICollection<string> ValidSignatureAlgorithms { get; set; } = new HashSet<string>
        {
            "RS256",
            "RS384",
            "RS512"
        };

        public static UserClaims FromIdentityToken(string identityToken, string clientId, Endpoints endpoints)
        {
            var handler = new JwtSecurityTokenHandler();

            // Clear default claim types to prevent inbound mapping
            handler.InboundClaimTypeMap.Clear();

            // Because of ClockSkew, a token that expired up to five minutes ago still passes
            // lifetime validation.
            var parameters = new TokenValidationParameters
            {
                ValidIssuer = endpoints.Issuer,
                ValidAudience = clientId,
                ValidateIssuer = true,
                NameClaimType = JwtClaimTypes.Name,
                RoleClaimType = JwtClaimTypes.Role,
                ClockSkew = TimeSpan.FromMinutes(5),
                // An access token is read without a client id: its audience need not be this client.
                ValidateAudience = clientId != null
            };

            JwtSecurityToken jwtToken;
            try
            {
                // ReadJwtToken only parses the token and checks no signature, so the header read
                // below is untrusted until ValidateToken runs.
                jwtToken = handler.ReadJwtToken(identityToken);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                return null;
            }

            var algorithm = jwtToken.Header.Alg;

            if (string.Equals(algorithm, "none", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            if (!ValidSignatureAlgorithms.Contains(algorithm))
            {
                return null;
            }

            ClaimsPrincipal user;
            try
            {
                user = ValidateSignature(identityToken, handler, parameters, endpoints.KeySet);
            }
            catch (Exception e)
            {
                BusinessManager.LogService.LogSilentError(e);
                return null;
            }

            // This works because the inbound map was cleared, so claims keep short names such as
            // sub and iat instead of mapped URI types.
            var claimCheckResult = CheckRequiredClaim(user);

            if (string.IsNullOrWhiteSpace(claimCheckResult))
            {
                return new UserClaims(user, algorithm);
            }

            return null;
        }

        public string GetClaimValue(string name)
        {
            return User?.Claims.FirstOrDefault(c => c.Type == name)?.Value;
        }

        /// <summary>
        /// Returns a message naming the first missing claim, or null when all five are present. The
        /// caller only tests the result for null or whitespace.
        /// </summary>
        private static string CheckRequiredClaim(ClaimsPrincipal user)
        {
            var requiredClaims = new List<string>
            {
                JwtClaimTypes.Issuer,
                JwtClaimTypes.Subject,
                JwtClaimTypes.IssuedAt,
                JwtClaimTypes.Audience,
                JwtClaimTypes.Expiration
            };

            foreach (var requiredClaim in requiredClaims)
            {
                if (user.FindFirst(requiredClaim) == null)
                {
                    return requiredClaim + " claim is missing";
                }
            }

            return null;
        }

        private static ClaimsPrincipal ValidateSignature(string identityToken, JwtSecurityTokenHandler handler, TokenValidationParameters parameters, JsonWebKeySet keySet)
        {
            // RequireSignedTokens is true by default in TokenValidationParameters, so keys are
            // built for the parameters made in FromIdentityToken.
            if (parameters.RequireSignedTokens)
            {
                var keys = new List<SecurityKey>();

                foreach (var webKey in keySet.Keys)
                {
                    // Keys lacking an RSA exponent or modulus are skipped, as are keys marked for
                    // a use other than signing. A key with no use is kept.
                    if (string.IsNullOrWhiteSpace(webKey.E) || string.IsNullOrWhiteSpace(webKey.N))
                        continue;

                    if (webKey.Use != "sig" && webKey.Use != null)
                        continue;

                    var decodedE = Base64Url.Decode(webKey.E);
                    var decodedN = Base64Url.Decode(webKey.N);

                    var securityKey = new RsaSecurityKey(new System.Security.Cryptography.RSAParameters
                    {
                        Exponent = decodedE,
                        Modulus = decodedN,
                    })
                    {
                        // KeyId lets the handler match the token's kid header to this key.
                        KeyId = webKey.Kid,
                    };
                    keys.Add(securityKey);

                }

                parameters.IssuerSigningKeys = keys;
            }

            // This throws on any failed check. FromIdentityToken catches the exception, logs it
            // silently and returns null.
            var user = handler.ValidateToken(identityToken, parameters, out _);


            return user;
        }
    }
}
