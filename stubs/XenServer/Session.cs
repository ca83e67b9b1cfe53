// Stand-in for the XenServer SDK's XenAPI.Session (not served by NuGet). No XenServer host can be had
// here: logging in fails as not reachable, and so does every call made with a session.
using System;

namespace XenAPI
{
    public enum API_Version
    {
        API_1_1,
        API_1_2,
        API_1_3,
    }

    /// <summary>A connection to a XenServer host; nothing is sent until login.</summary>
    public class Session
    {
        public Session(string host, int port)
        {
            Url = "http://" + host + ":" + port;
        }

        public string Url { get; }

        public API_Version APIVersion { get; private set; }

        public void login_with_password(string username, string password, API_Version version)
        {
            throw NotReachable(this);
        }

        public void logout()
        {
        }

        internal static Failure NotReachable(Session session)
        {
            return new Failure("The XenServer host " + session?.Url + " is not reachable: this build has no XenServer API.");
        }
    }

    /// <summary>An error the XenServer API reports.</summary>
    public class Failure : Exception
    {
        public Failure(string message) : base(message)
        {
        }
    }
}
