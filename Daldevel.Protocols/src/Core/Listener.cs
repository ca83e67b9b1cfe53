/*
 * Abstract listener: Listen starts on an endpoint or on a port with an address-family hint, and
 * AcceptAsync hands back each incoming peer as a Connection.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    internal abstract class Listener
    {
        public abstract bool Connected { get; }
        public abstract Task<Connection> AcceptAsync(CancellationToken cancellationToken);
        public abstract void Close();
        public abstract Socket? GetSocket();
        public abstract void Listen(EndPoint endpoint);
        public abstract void Listen(int port, NetworkFamilyHint hint);
    }
}
