/*
 * Wraps an interactive OAuth sign-in around the web client given at construction, and keeps the
 * refresh token only after a successful login.
 */
using System.Net;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Server.ApiWrapper;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class BRAROVANOauthConnector
    {
        public string RefreshToken { get; set; }
        public RDMSWebClient WebClient { get; }
        
        public BRAROVANOauthConnector(RDMSWebClient webClient)
        {
            WebClient = webClient;
        }

        public bool Login(string refreshToken, string loginHint = null, bool isWindowsAuth = false)
        {
            // The call may replace refreshToken through ref. On a false result the stored
            // RefreshToken is left unchanged.
            if (UIService.ShowBRAROVANOauthAuthentication(WebClient, ref refreshToken, loginHint, isWindowsAuth))
            {
                RefreshToken = refreshToken;
                return true;
            }

            return false;
        }
    }
}
