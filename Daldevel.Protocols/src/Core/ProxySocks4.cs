/*
 * Tunnels a connection through a SOCKS4 or SOCKS4A proxy over an inner Connection. A public
 * ConnectAsync records the destination as an IPv4 address or a host name. The private ConnectAsync
 * then opens the inner connection to the proxy configured in upper, and ConnextThroughProxyAsync
 * sends the CONNECT request and checks the reply. After that, Stream, Connected, GetSocket, Close
 * and SendEofAsync pass through to the inner connection, which now carries the tunnelled data.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;

namespace Daldevel.Protocols.Core;

internal class ProxySocks4 : Connection
{
    private const byte SOCKS4_VERSION = 0x04;
    private const int SOCKS4_REPLY_VERSION = 0x00;

    private const int SOCKS4_CONNECT = 0x01;
    private const int SOCKS4_SUCCESS = 0x5A;
    private const int SOCKS4_FAIL = 0x5B;

    /// <summary>
    /// After a public ConnectAsync, exactly one of host and ipAddress is set; host selects the name
    /// form of the request.
    /// </summary>
    private string? host;
    private IPAddress? ipAddress;
    private readonly bool is4A;
    private readonly Connection next;
    private int port;
    private readonly Upper upper;

    public override bool Connected => next.Connected;

    public override Stream Stream => next.Stream;

    public ProxySocks4(Connection next, Upper upper, bool is4A = false)
    {
        this.next = next;
        this.upper = upper;
        this.is4A = is4A;
    }

    public override void Close()
    {
        next.Close();
    }

    private async Task ConnectAsync(CancellationToken cancellationToken)
    {
        string proxyHost = upper.String(5, 0) ?? throw new ArgumentException("No proxy host provided");
        int proxyPort = (int)upper.Value(2, 0);

        if ( upper.VerboseLevel > 1 )
        {
            upper.LogVerbose($"Connecting to SOCKS proxy {proxyHost}:{proxyPort}");
        }

        await next.ConnectAsync(proxyHost, proxyPort, NetworkFamilyHint.IPV_ANY, cancellationToken);
        await ConnextThroughProxyAsync(cancellationToken);
    }

    public override async Task ConnectAsync(string host, int port, NetworkFamilyHint familyHint, CancellationToken cancellationToken)
    {
        this.ipAddress = null;
        this.host = null;

        this.port = port;

        // Plain SOCKS4 always resolves locally, because its request holds only a four-byte IPv4
        // address. SOCKS4A resolves locally only when setting 0x04 is 1. If the lookup returns
        // null, the name is kept and sent instead.
        if ( (is4A ? upper.Value(0x04, 0) : 1) == 1 )
        {
            this.ipAddress = await StringExtensions.GetIPAddressAsync(host, NetworkFamilyHint.FORCE_IPV4);
        }

        if ( this.ipAddress == null )
        {
            this.host = host;
        }

        await ConnectAsync(cancellationToken);
    }

    public override async Task ConnectAsync(EndPoint address, CancellationToken cancellationToken)
    {
        // Only IPv4 endpoints fit the four-byte address field.
        if ( address is not IPEndPoint endpoint || endpoint.AddressFamily != AddressFamily.InterNetwork )
        {
            throw new NotSupportedException("Unsupported EndPoint type");
        }

        this.ipAddress = endpoint.Address;
        this.port = endpoint.Port;
        this.host = null;

        await ConnectAsync(cancellationToken);
    }

    private async Task ConnextThroughProxyAsync(CancellationToken cancellationToken)
    {
        if ( upper.VerboseLevel > 1 )
        {
            upper.LogVerbose($"SOCKS4{(is4A ? "A" : string.Empty)} connection");
        }

        if ( (this.ipAddress == null) && (this.host == null) )
        {
            throw new ArgumentException("No host or IP address provided");
        }

        // Build request packet
        WorkBuffer buffer = new(100);
        buffer.AppendByte(SOCKS4_VERSION);
        buffer.AppendByte(SOCKS4_CONNECT);
        // The destination port is written in big-endian order; the cast keeps the low 16 bits, so
        // 8080 becomes 0x1F 0x90.
        buffer.AppendShortNetworkOrder((short)port);

        if ( this.ipAddress != null )
        {
            buffer.Append(this.ipAddress.GetAddressBytes());
        }
        else
        {
            // 0.0.0.x signals server that host name encoding.
            buffer.Append(BitConverter.GetBytes(0x01000000));
        }

        string? user = upper.String(0x06, 0);

        if ( user != null )
        {
            buffer.AppendUtf8(user);
        }

        // A NUL ends the user id, which is empty when no user is set; in the name form the host
        // follows with its own NUL.
        buffer.AppendByte(0x00);

        if ( this.host != null )
        {
            buffer.AppendUtf8(this.host);
            buffer.AppendByte(0x00);
        }

        // Send request
        await next.Stream.WriteAsync(buffer, cancellationToken);
        // The buffer is reused for the reply. Exactly 8 bytes are read so the tunnel starts right
        // after them, though only the version and status bytes are checked.
        buffer.Clear();

        // Read reply
        await next.Stream.ReadExactlyAsync(buffer.AllocMemory(0, 8), cancellationToken);

        // Check reply header
        if ( buffer[0] != SOCKS4_REPLY_VERSION )
        {
            throw new InvalidDataException("Not a SOCKS4 response");
        }

        // Check reply status
        if ( buffer[1] != SOCKS4_SUCCESS )
        {
            // Any status other than 0x5A throws.
            throw new AuthenticationException("SOCKS4 authentication failed");
        }
    }

    public override EndPoint? GetPeerEndpoint()
    {
        // Socks proxy does not return the peer IP address.
        // Return it only if host was not used to connect.

        if ( host != null )
        {
            return null;
        }

        if ( ipAddress == null )
        {
            return null;
        }

        return new IPEndPoint(ipAddress, port);
    }

    /// <summary>
    /// This is the socket of the inner connection to the proxy, not one to the destination.
    /// </summary>
    public override Socket? GetSocket()
    {
        return next.GetSocket();
    }

    /// <summary>
    /// EOF is forwarded to the inner connection that carries the tunnel.
    /// </summary>
    public override async Task SendEofAsync(CancellationToken cancellationToken)
    {
        await next.SendEofAsync(cancellationToken);
    }
}
