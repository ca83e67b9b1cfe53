/*
 * Keeps the target host, domain, user name and password for a remote connection, and holds the
 * password only in encrypted form in SafeHostPassword. Because HostPassword is XML-ignored, only
 * the encrypted value is serialized. Every read or write of HostPassword goes through
 * RemoteManagementManager with the key from Key(). NormalizeDomainAndUsername either returns this
 * instance or returns a copy whose domain and user name have been split out.
 */
#nullable enable
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.RemoteManagement;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConnectionContext
    {
        public ConnectionContext()
        {
            Host = string.Empty;
            HostDomain = string.Empty;
            HostPassword = string.Empty;
            HostUsername = string.Empty;
            RemoteExecution = false;
        }

        [DefaultValue("")]
        public string Host { get; set; }
        [DefaultValue("")]
        public string HostDomain { get; set; }
        [XmlIgnore]
        public string HostPassword
        {
            get
            {
                // An empty stored value is returned as empty without calling DecryptBasic.
                if (string.IsNullOrEmpty(SafeHostPassword))
                    return string.Empty;

                return RemoteManagementManager.DecryptBasic(SafeHostPassword, Key());
            }
            set
            {
                // A null or empty value is stored as an empty string rather than encrypted, so the
                // getter gives back an empty string.
                if (string.IsNullOrEmpty(value))
                    SafeHostPassword = string.Empty;
                else
                    SafeHostPassword = RemoteManagementManager.EncryptBasic(value, Key());
            }
        }

        [DefaultValue("")]
        public string HostUsername { get; set; }
        [XmlIgnore]
        public bool RemoteExecution { get; set; }
        [DefaultValue("")]
        public string SafeHostPassword { get; set; }

        public ConnectionContext NormalizeDomainAndUsername()
        {
            // If GetDomain finds a domain inside the user name, that domain overrides HostDomain
            // and the domain part is trimmed from the user name.
            var hostUsername = this.HostUsername;
            var hostDomain = RemoteManagementManager.GetDomain(hostUsername);

            if (string.IsNullOrEmpty(hostDomain))
            {
                // If there is no domain in the user name but HostDomain is set, the same instance
                // is returned unchanged instead of a copy.
                if (!string.IsNullOrEmpty(HostDomain))
                    return this;

                // If neither the user name nor HostDomain has a domain, "." is used as the domain.
                hostDomain = ".";
            }
            else
            {
                hostUsername = RemoteManagementManager.TrimDomain(hostUsername);
            }

            return new ConnectionContext()
            {
                Host = this.Host,
                HostDomain = hostDomain,
                HostUsername = hostUsername,
                RemoteExecution = RemoteExecution,
                SafeHostPassword = SafeHostPassword
            };
        }

        #region private and internals

        /// <summary>
        /// Key() supplies the key for both EncryptBasic and DecryptBasic, so any change to it must
        /// keep the two matched.
        /// </summary>
        private static string Key()
        {
            return "{00000000-0000-0000-0000-000000000000}";
        }
        #endregion
    }
}
