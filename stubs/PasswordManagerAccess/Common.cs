// Stand-in for PasswordManagerAccess.Common (not served by NuGet): where a client keeps small values
// (device ids, remember-me tokens) between sessions; the core implements these and the clients read
// them once a service answers, which none can from here.
using System.Net.Http;

namespace PasswordManagerAccess.Common
{
    public interface ISecureStorage
    {
    }

    public interface IAsyncSecureStorage
    {
    }

    internal static class Service
    {
        /// <summary>The error every call to an online password manager ends in.</summary>
        internal static HttpRequestException NotReachable(string service)
        {
            return new HttpRequestException($"{service} is not reachable: this build has no client for it.");
        }
    }
}
