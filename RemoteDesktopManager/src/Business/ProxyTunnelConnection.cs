/*
 * Settings for a proxy tunnel: the target host and port, the proxy host, port and type, the local
 * host and port, and a username with an encrypted password. Password is an XmlIgnore view over
 * SafePassword that encrypts on set and decrypts on get with the key from DeviceOnlyPassword, and
 * maps null or empty to empty both ways. The constructor sets strings to empty and ports to 0 so
 * they equal their DefaultValue and are omitted from XML while unchanged.
 */
using System;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ProxyTunnelConnection : BaseConnection
    {
        public ProxyTunnelConnection()
        {
            Host = string.Empty;
            Port = 0;
            Username = string.Empty;
            SafePassword = string.Empty;
            ProxyHost = string.Empty;
            ProxyPort = 0;
            LocalHost = string.Empty;
            LocalPort = 0;
        }

        [System.ComponentModel.DefaultValue("")]
        public string Host { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string LocalHost { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public int LocalPort { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string Password
        {
            get
            {
                // Returns empty for a null or empty SafePassword without calling DecryptBasic.
                if (string.IsNullOrEmpty(SafePassword)) return string.Empty;
                return Managers.EncryptionManager.DecryptBasic(SafePassword, DeviceOnlyPassword());
            }
            set
            {
                // Clearing stores empty rather than encrypting an empty value.
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                    return;
                }

                SafePassword = Managers.EncryptionManager.EncryptBasic(value, DeviceOnlyPassword());
            }
        }

        [System.ComponentModel.DefaultValue(0)]
        public int Port { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string ProxyHost { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public int ProxyPort { get; set; }

        [System.ComponentModel.DefaultValue(ProxyTunnelType.Http)]
        public ProxyTunnelType ProxyType { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string SafePassword { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Username { get; set; }

        /// <summary>
        /// Shallow copy; the fields declared here are strings, ints, bools and an enum, so changing
        /// the clone does not change the source.
        /// </summary>
        public ProxyTunnelConnection Clone()
        {
            var clone = MemberwiseClone() as ProxyTunnelConnection;
            return clone;
        }

        /// <summary>
        /// Key for both directions; SafePassword can only be decrypted with the key it was
        /// encrypted under.
        /// </summary>
        private static string DeviceOnlyPassword()
        {
            return "DEVICE_ONLY_PASSWORD_PLACEHOLDER";
        }

        // Read and written by the macOS editors (Client.Scaffolds models).
        public bool UsedAsProxyWithSSHShell { get; set; }
    }
}
