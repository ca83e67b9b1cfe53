using System.Net;
using System.Net.Sockets;

namespace Daldevel.Protocols.Core;

internal partial class Tftp
{
    private IPEndPoint server;

    private static async Task<IPEndPoint> ResolveAsync(string host, int port)
    {
        IPAddress address = await host.GetIPAddressAsync(NetworkFamilyHint.IPV_ANY) ?? throw new SocketException((int)SocketError.HostNotFound);
        return new IPEndPoint(address, port);
    }

    /// <summary>
    /// Each transfer has its own socket: the request goes to the server's port, and its answers
    /// come from the transfer port the server picks (RFC 1350's TID).
    /// </summary>
    private async Task<UdpClient> SendRequestAsync(ReadOnlyMemory<byte> request)
    {
        UdpClient connection = new(this.server.AddressFamily);
        await connection.SendAsync(request, this.server, this.upper.Cancel.Token);
        return connection;
    }

    private static void ConnectToTransferPort(UdpClient connection, UdpReceiveResult result)
    {
        if (!connection.Client.Connected)
        {
            connection.Connect(result.RemoteEndPoint);
        }
    }
}
