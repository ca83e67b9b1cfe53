/*
 * Supports Pleasant Password Server logins: it asks the user for a second-factor code and stores
 * it on the client, and it derives a lookup key from host and user name. SetTwoFactor turns the
 * server's provider identifier into a display name for the prompt, and a cancelled prompt leaves
 * the client unchanged.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using PassMan.Client;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PleasantPasswordManager
    {
        private static string AskTwoFactor(string headerTitle, string host)
        {
            // The title reads "<provider> - <host>"; the caller treats a null result as a
            // cancelled prompt.
            return UIService.ShowTextFieldDialog(($"{headerTitle} - {host}"), null, UIResources.lblKey, null, false);
        }
        public static string CurrentKey { get; set; }
        
        public static string GenerateDictionaryKey(string host, string username)
        {
            // Hashes host and user name joined by ';', e.g. "srv" and "bob" hash "srv;bob", so the
            // same pair always gives the same key.
            return UnsafeEncryptionUtils.CreateSHAHash(string.Join(";", host, username));
        }

        public static bool SetTwoFactor(PassManClient passManClient, string host, string username)
        {
            if (passManClient == null || string.IsNullOrWhiteSpace(host) || string.IsNullOrWhiteSpace(username))
                return false;

            string twofactorprovider;
            switch (passManClient.TwoFactorProvider)
            {
                case "google-authenticator":
                    twofactorprovider = Properties.BusinessResources.TwoFactorAuthenticationType_GoogleAuthenticator;
                    break;
                case "radius":
                    twofactorprovider = Properties.BusinessResources.TwoFactorAuthenticationType_Radius;
                    break;
                // Both Yubikey identifiers share one display name; any identifier not listed here
                // is shown as the server sent it.
                case "yubikey" or "yubikey-embedded-server":
                    twofactorprovider = Properties.BusinessResources.TwoFactorAuthenticationType_Yubikey;
                    break;
                default: 
                    twofactorprovider = passManClient.TwoFactorProvider;
                    break;
            }

            string twofactorvalue = AskTwoFactor(twofactorprovider, host);

            // Only null counts as cancelled; an empty entry is still stored as the token and
            // returns true.
            if (twofactorvalue == null)
                return false;

            passManClient.TwoFactorToken = twofactorvalue;
            return true;

        }
    }
}
