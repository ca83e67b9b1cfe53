/*
 * Abstract transport that the other connection types implement: callers connect by host and port
 * or by endpoint, read and write through Stream, and finish with SendEofAsync or Close. The
 * wrapping types pass most calls on to an inner connection.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
namespace Daldevel.Protocols.Core
{
    internal abstract class Connection
    {
        public abstract bool Connected { get; }
        public abstract Stream Stream { get; }
        public abstract void Close();
        public abstract Task ConnectAsync(string host, int port, NetworkFamilyHint hint, CancellationToken cancellationToken);
        public abstract Task ConnectAsync(EndPoint address, CancellationToken cancellationToken);
        public abstract EndPoint? GetPeerEndpoint();
        public abstract Socket? GetSocket();
        public abstract Task SendEofAsync(CancellationToken cancellationToken = default);
    }
}
