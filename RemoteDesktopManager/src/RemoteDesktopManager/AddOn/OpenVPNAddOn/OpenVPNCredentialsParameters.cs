/*
 * Bundles a user name, password, timeout and credential type for OpenVPN. The four-argument
 * constructor sets all of them at once, while the empty one leaves them at their defaults.
 */
namespace RemoteDesktopManager.AddOn.OpenVPNAddOn
{
    public class OpenVPNCredentialsParameters
    {
        public OpenVPNCredentialsParameters()
        {

        }

        public OpenVPNCredentialsParameters(string userName, string password, int timeout, OpenVPNCredentialTypes type)
        {
            this.UserName = userName;
            this.Password = password;
            this.Timeout = timeout;
            this.Type = type;
        }

        public string Password { get; set; }

        public int Timeout { get; set; }

        public OpenVPNCredentialTypes Type { get; set; }

        public string UserName { get; set; }
    }
}
