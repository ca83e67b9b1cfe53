/*
 * Holds the target host, credentials and execution mode for a remote connection, and keeps the
 * password only in encrypted form. HostPassword is a view over SafeHostPassword: setting it
 * encrypts through RemoteManagementManager with the fixed Key, reading it decrypts, and an empty
 * value maps to empty both ways. XML serialization skips HostPassword and RemoteExecution, so
 * SafeHostPassword is the form that persists. NormalizeDomainAndUsername gives a context whose
 * domain and username are split apart before use.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.RemoteManagement;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConnectionContext
    {
        public ConnectionContext()
        {
            // Assigning HostPassword below runs its setter, which leaves SafeHostPassword empty
            // rather than null.
            this.Host = string.Empty;
            HostDomain = string.Empty;
            HostPassword = string.Empty;
            HostUsername = string.Empty;
            RemoteExecution = false;
        }

        /// <summary>
        /// Host name or address
        /// </summary>
        [DefaultValue("")]
        public string Host { get; set; }

        /// <summary>
        /// Host's domain name 
        /// </summary>
        [DefaultValue("")]
        public string HostDomain { get; set; }

        /// <summary>
        /// Host's password
        /// </summary>
        [XmlIgnore]
        public string HostPassword
        {
            get
            {
                // An empty stored value is returned as empty without calling DecryptBasic.
                if (string.IsNullOrEmpty(this.SafeHostPassword))
                {
                    return string.Empty;
                }

                return RemoteManagementManager.DecryptBasic(this.SafeHostPassword, Key());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafeHostPassword = string.Empty;
                    return;
                }

                this.SafeHostPassword = RemoteManagementManager.EncryptBasic(value, Key());
            }
        }

        /// <summary>
        /// Host's username
        /// </summary>
        [DefaultValue("")]
        public string HostUsername { get; set; }

        /// <summary>
        /// Determines if the execution is remote or local
        /// </summary>
        [XmlIgnore]
        public bool RemoteExecution { get; set; }

        /// <summary>
        /// Safe host's password
        /// </summary>
        [DefaultValue("")]
        public string SafeHostPassword { get; set; }

        /// <summary>
        /// If GetDomain finds a domain in the username, that domain wins over HostDomain and is
        /// trimmed from the username. If it finds none and HostDomain is set, this same instance is
        /// returned. Otherwise the domain becomes "." and the username is unchanged.
        /// </summary>
        public ConnectionContext NormalizeDomainAndUsername()
        {
            var username = this.HostUsername;
            var domain = RemoteManagementManager.GetDomain(username);

            if (string.IsNullOrEmpty(domain))
            {
                if (!string.IsNullOrEmpty(this.HostDomain))
                {
                    return this;
                }

                domain = ".";
            }
            else
            {
                username = RemoteManagementManager.TrimDomain(username);
            }

            // The copy takes SafeHostPassword directly, so the password is not decrypted and
            // encrypted again.
            return new ConnectionContext()
            {
                Host = this.Host,
                HostDomain = domain,
                HostUsername = username,
                RemoteExecution = this.RemoteExecution,
                SafeHostPassword = this.SafeHostPassword
            };
        }

        /// <summary>
        /// The getter and the setter pass this same constant, so stored SafeHostPassword text is
        /// read back with the key it was written with.
        /// </summary>
        private static string Key()
        {
            return "{ENCRYPTION-KEY-PLACEHOLDER}";
        }

    }
}
