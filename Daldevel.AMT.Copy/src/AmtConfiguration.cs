/*
 * Holds the credentials for one host, and whether to use TLS. GetPort picks the plain or TLS port
 * for KVM or web traffic from that flag. GetUri builds a web address on the web port.
 */
using System;
using System.Security;

namespace Daldevel.AMT
{
    public class AmtConfiguration
    {
        const int TCP_KVM_PORT = 16994;
        const int TLS_KVM_PORT = 16995;
        const int TCP_WEB_PORT = 16992;
        const int TLS_WEB_PORT = 16993;

		public string Host { get; private set; }
		public string Username { get; private set; }
		public SecureString Password { get; private set; }

        public bool UseTls { get; private set; }

        public AmtConfiguration(string host, string username, SecureString password, bool useTls)
        {
			Host = host;
			Username = username;
			Password = password;
			UseTls = useTls;
        }

        internal int GetPort(PortType type)
        {
            switch (type)
            {
                case PortType.KVM:
                    return UseTls ? TLS_KVM_PORT : TCP_KVM_PORT;
                case PortType.WEB:
                    return UseTls ? TLS_WEB_PORT : TCP_WEB_PORT;
                default:
                    // Any PortType other than KVM or WEB yields port 0.
                    return 0;
            }
        }

        internal Uri GetUri(string document)
        {
            var scheme = UseTls ? "https" : "http";

            return new Uri(String.Format("{0}://{1}:{2}/{3}", scheme, Host, GetPort(PortType.WEB), document));
        }
    }
}
