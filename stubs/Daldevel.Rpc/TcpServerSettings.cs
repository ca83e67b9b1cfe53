// Stand-in for the maker's RPC library (not in the first commit): where the RPC server listens; port 0 lets the
// system choose a free port. A certificate, when given, makes the server speak TLS.
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.Rpc
{
    public sealed class TcpServerSettings
    {
        public TcpServerSettings(IPAddress address, int port, X509Certificate2 certificate)
        {
            Address = address;
            Port = port;
            Certificate = certificate;
        }

        public IPAddress Address { get; }

        public int Port { get; }

        public X509Certificate2 Certificate { get; }
    }
}
