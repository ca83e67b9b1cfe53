using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core;

partial class TcpListener
{
    private readonly Upper upper;

    public TcpListener()
    {
    }

    /// <summary>
    /// Listens on endpoint at once; accepts end when the session is cancelled.
    /// </summary>
    public TcpListener(EndPoint endpoint, Upper upper)
    {
        this.upper = upper;
        this.Listen(endpoint);
    }

    public Task<Connection> AcceptConnectionAsync()
    {
        return this.AcceptAsync(this.upper.Cancel.Token);
    }

    /// <summary>
    /// Listens on every local address of the family the hint allows; IPV_ANY and the PREFER hints
    /// take both families on a dual-mode socket.
    /// </summary>
    public override void Listen(int port, NetworkFamilyHint hint)
    {
        if (hint == NetworkFamilyHint.FORCE_IPV4 || !Socket.OSSupportsIPv6)
        {
            this.Listen(new IPEndPoint(IPAddress.Any, port));
            return;
        }

        Socket socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
        socket.DualMode = hint != NetworkFamilyHint.FORCE_IPV6;
        socket.Bind(new IPEndPoint(IPAddress.IPv6Any, port));
        socket.Listen();
        this.socket = socket;
    }
}
