// Stand-in for the Dropbox SDK (Dropbox.Api, not served by NuGet): the client, its users and files
// routes, the sign-in helpers and the objects the core and the front end read. Dropbox can't be
// reached from here: every call to it fails as not reachable.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Dropbox.Api.Files;
using Dropbox.Api.Users;

namespace Dropbox.Api
{
    public class DropboxClient : IDisposable
    {
        public DropboxClient(string oauth2AccessToken)
        {
            Users = new UsersUserRoutes();
            Files = new FilesUserRoutes();
        }

        public UsersUserRoutes Users { get; }

        public FilesUserRoutes Files { get; }

        public void Dispose()
        {
        }

        internal static Task<T> NotReachable<T>()
        {
            return Task.FromException<T>(new HttpRequestException("Dropbox is not reachable: this build has no Dropbox client."));
        }
    }

    /// <summary>An error that a route of the Dropbox API answered, with the route's error object.</summary>
    public class ApiException<TError> : Exception
    {
        public ApiException(TError errorResponse, string message) : base(message)
        {
            ErrorResponse = errorResponse;
        }

        public TError ErrorResponse { get; }
    }

    /// <summary>The state of one sign-in with a code verifier (PKCE).</summary>
    public class PKCEOAuthFlow
    {
    }

    public enum OAuthResponseType
    {
        Token,
        Code,
    }

    /// <summary>What the sign-in redirect carries back.</summary>
    public class OAuth2Response
    {
        public string AccessToken { get; set; }

        public string State { get; set; }
    }

    public static class DropboxOAuth2Helper
    {
        /// <summary>Dropbox's sign-in page can't be reached from here.</summary>
        public static Uri GetAuthorizeUri(OAuthResponseType oauthResponseType, string clientId, Uri redirectUri, string state = null)
        {
            throw new HttpRequestException("Dropbox is not reachable: this build has no Dropbox client.");
        }

        /// <summary>Reads the token and state from a redirect's fragment ("#access_token=...&amp;state=...").</summary>
        public static OAuth2Response ParseTokenFragment(Uri redirectedUri)
        {
            var fragment = HttpUtility.ParseQueryString(redirectedUri.Fragment.TrimStart('#'));
            var token = fragment.Get("access_token");
            if (string.IsNullOrEmpty(token))
                throw new ArgumentException("The redirect carries no access token.", nameof(redirectedUri));
            return new OAuth2Response { AccessToken = token, State = fragment.Get("state") };
        }
    }
}

namespace Dropbox.Api.Users
{
    public class UsersUserRoutes
    {
        public Task<FullAccount> GetCurrentAccountAsync() => DropboxClient.NotReachable<FullAccount>();
    }

    public class FullAccount
    {
        public string Email { get; set; }

        public Name Name { get; set; }
    }

    public class Name
    {
        public string DisplayName { get; set; }
    }
}
