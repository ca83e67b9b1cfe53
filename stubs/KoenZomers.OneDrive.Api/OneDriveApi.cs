// Stand-in for KoenZomers.OneDrive.Api (not served by NuGet): the OneDrive client's sign-in members the
// core calls. OneDrive's sign-in service can't be reached from here: asking for its sign-in page or an
// access token fails as not reachable.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using KoenZomers.OneDrive.Api.Entities;

namespace KoenZomers.OneDrive.Api
{
    public abstract class OneDriveApi
    {
        protected OneDriveApi(string clientId)
        {
            ClientId = clientId;
        }

        public string ClientId { get; }

        public string AuthenticationRedirectUrl { get; set; }

        public string AuthorizationToken { get; private set; }

        public OneDriveAccessToken AccessToken { get; private set; }

        /// <summary>The page where the user signs in; it redirects to AuthenticationRedirectUrl with a code.</summary>
        public Uri GetAuthenticationUri()
        {
            throw NotReachable();
        }

        /// <summary>The code of the redirect's query, or null when it has none.</summary>
        public string GetAuthorizationTokenFromUrl(string url)
        {
            var query = new Uri(url).Query;
            AuthorizationToken = HttpUtility.ParseQueryString(query).Get("code");
            return AuthorizationToken;
        }

        public Task<OneDriveAccessToken> GetAccessToken()
        {
            return Task.FromException<OneDriveAccessToken>(NotReachable());
        }

        private static HttpRequestException NotReachable()
        {
            return new HttpRequestException("OneDrive is not reachable: this build has no OneDrive client.");
        }
    }

    /// <summary>OneDrive through Microsoft Graph.</summary>
    public class OneDriveGraphApi : OneDriveApi
    {
        public OneDriveGraphApi(string applicationId) : base(applicationId)
        {
        }
    }
}

namespace KoenZomers.OneDrive.Api.Entities
{
    public class OneDriveAccessToken
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }
    }
}
