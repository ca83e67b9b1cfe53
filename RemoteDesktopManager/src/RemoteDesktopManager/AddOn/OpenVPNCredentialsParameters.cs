/*
 * Holds the user name, password, timeout and credential type for an OpenVPN login, either through
 * the four-argument constructor or by setting each property after the empty constructor.
 */
using RemoteDesktopManager.AddOn;
using System;

namespace RemoteDesktopManager.AddOn
{
    public class OpenVPNCredentialsParameters
    {
        public OpenVPNCredentialsParameters()
        {

        }
        public OpenVPNCredentialsParameters(string userName, string password, int timeout, OpenVPNCredentialTypes type)
        {
            UserName = userName;
            Password = password;
            Timeout = timeout;
            Type = type;
        }

        public string Password { get; set; }
        /// <summary>
        /// No unit or range is enforced here; the value is stored as given.
        /// </summary>
        public int Timeout { get; set; }
        public OpenVPNCredentialTypes Type { get; set; }
        public string UserName { get; set; }
    }
}
