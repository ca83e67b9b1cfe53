using System;
using System.Security;

namespace Daldevel.AMT
{
    /// <summary>
    /// Represents the settings required to contact an AMT device.
    /// </summary>
    public class AmtConfiguration
    {
        /// <summary>
        /// Initializes an instance of <see cref="AmtConfiguration"/>.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <param name="username">The digest authentication username.</param>
        /// <param name="password">The digest authentication password.</param>
        /// <param name="useTls">A value indicating if TLS is to be used.</param>
        public AmtConfiguration(string host, string username, SecureString password, bool useTls)
        {
            // The arguments are stored without checks, so a null or empty host only fails later,
            // when GetUri builds the address.
            this.Host = host;
            this.Username = username;
            // The SecureString is kept by reference rather than copied, so disposing it in the
            // caller leaves this configuration holding a disposed password.
            this.Password = password;
            this.UseTls = useTls;
        }

        /// <summary>
        /// Gets a value indicating if TLS is to be used.
        /// </summary>
        public bool UseTls
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the password used for authentication.
        /// </summary>
        public SecureString Password
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the username used for authentication.
        /// </summary>
        public string Username
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the host that is used.
        /// </summary>
        public string Host
        {
            get;
            private set;
        }

        /// <summary>
        /// The TCP port used for KVM over AMT.
        /// </summary>
        private const int TCP_KVM_PORT = 16994;
        /// <summary>
        /// The TCP port used for web service over AMT.
        /// </summary>
        private const int TCP_WEB_PORT = 16992;

        /// <summary>
        /// The TLS port used for KVM over AMT.
        /// </summary>
        private const int TLS_KVM_PORT = 16995;
        /// <summary>
        /// The TLS port used for web service over AMT.
        /// </summary>
        private const int TLS_WEB_PORT = 16993;

        /// <summary>
        /// Gets the port used.
        /// </summary>
        /// <param name="type">The type of port of which the value is to be returned.</param>
        /// <returns>Returns the port.</returns>
        internal int GetPort(PortType type)
        {
            switch (type)
            {
                // Both cases depend on UseTls, so the KVM and web ports always use the same
                // transport.
                case PortType.KVM:
                    // TLS moves each service up one port: KVM is 16994 in plain TCP and 16995 over
                    // TLS.
                    return this.UseTls ? AmtConfiguration.TLS_KVM_PORT : AmtConfiguration.TCP_KVM_PORT;
                case PortType.WEB:
                    return this.UseTls ? AmtConfiguration.TLS_WEB_PORT : AmtConfiguration.TCP_WEB_PORT;
            }

            // Any PortType value outside KVM and WEB yields 0, which is not a usable port, so a
            // new enum member needs its own case here.
            return 0;
        }

        /// <summary>
        /// Gets a <see cref="Uri"/> based on the configuration settings.
        /// </summary>
        /// <returns>Returns an instance of <see cref="Uri"/>.</returns>
        internal Uri GetUri(string document)
        {
            // The scheme follows UseTls so that it always matches the web port chosen below; a
            // mismatch would send plain HTTP to the TLS port or the reverse.
            var scheme = this.UseTls ? "https" : "http";
            var format = "{0}://{1}:{2}/{3}";

            return new Uri(string.Format(format, scheme, this.Host, this.GetPort(PortType.WEB), document));
        }
    }
}
