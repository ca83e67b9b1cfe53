/*
 * Tunnels a connection through a SOCKS5 proxy over an inner Connection. A public ConnectAsync
 * stores the destination as a host name or an IPv4 or IPv6 address. The private ConnectAsync then
 * opens the inner connection to the proxy named in upper and drives the handshake as a small state
 * machine: method negotiation, optional username and password authentication, then the CONNECT
 * request. Each step returns a SocksResult that picks the next step, and anything other than
 * CONNECTED at the end throws. Afterwards the inner stream carries the tunnelled data, and the
 * remaining members pass through to it.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Daldevel.Protocols.Core;

internal class ProxySocks5 : Connection
{
    /// <summary>
    /// AUTHENTICATE and CONNECT name the next step to run, CONNECTED ends the handshake with
    /// success, and FAIL and DENIED both end the attempt.
    /// </summary>
    private enum SocksResult
    {
        FAIL,
        AUTHENTICATE,
        CONNECT,
        DENIED,
        CONNECTED
    }

    private const byte SOCKS5_VERSION = 0x05;

    private const int SOCKS5_METHOD_NO_AUTHENTICATION = 0x00;
    private const int SOCKS5_METHOD_USERNAME_PASSWORD = 0x02;
    private const int SOCKS5_METHOD_NO_MATCH = 0xFF;

    private const int SOCKS5_COMMAND_CONNECT_METHOD = 0x01;

    private const int SOCKS5_ADDRESS_TYPE_IPV4 = 0x01;
    private const int SOCKS5_ADDRESS_TYPE_STRING = 0x03;
    private const int SOCKS5_ADDRESS_TYPE_IPV6 = 0x04;

    private const int SOCKS5_REPLY_SUCCESS = 0x00;

    private const int SOCKS5_USERNAME_PASSWORD_VERSION = 0x01;

    private string? host;
    private IPAddress? ipAddress;
    private readonly Connection next;
    private int port;
    private readonly Upper upper;

    public override bool Connected => next.Connected;

    public override Stream Stream => next.Stream;

    public ProxySocks5(Connection next, Upper upper)
    {
        this.next = next;
        this.upper = upper;
    }

    private async Task<SocksResult> AuthenticateAsync(CancellationToken cancellationToken)
    {
        if ( upper.VerboseLevel > 1 )
        {
            upper.LogVerbose("SOCKS5 authentication");
        }

        // A missing user counts as empty; the password comes from setting 0x07 through an
        // interactive prompt with echo off.
        string proxyUser = upper.String(0x06, 0) ?? string.Empty;

        string proxyPassword = await upper.InteractiveStringAsync(0x07, "Password:", Interactive.Type.ECHO_OFF, upper.String(0x05, 0) ?? string.Empty)
                               ?? string.Empty;

        // When both are empty nothing is sent and DENIED is returned, which makes ConnectAsync
        // throw.
        if ( string.IsNullOrEmpty(proxyUser) && string.IsNullOrEmpty(proxyPassword) )
        {
            upper.LogMessage("No user nor password for SOCKS5 proxy authentication");
            return SocksResult.DENIED;
        }

        byte[] userBytes = Encoding.UTF8.GetBytes(proxyUser);
        byte[] passwordBytes = Encoding.UTF8.GetBytes(proxyPassword);

        WorkBuffer buffer = new(100);
        // The username/password request is version 1, user length, user bytes, password length,
        // password bytes; for example, user "bob" and password "pw" give 01 03 'b' 'o' 'b' 02 'p'
        // 'w'.
        buffer.AppendByte(SOCKS5_USERNAME_PASSWORD_VERSION);
        buffer.AppendByte((byte)userBytes.Length);
        buffer.Append(userBytes);
        buffer.AppendByte((byte)passwordBytes.Length);
        buffer.Append(passwordBytes);

        await next.Stream.WriteAsync(buffer, cancellationToken);
        buffer.Clear();

        // Read reply
        await next.Stream.ReadExactlyAsync(buffer.AllocMemory(0, 2), cancellationToken);

        // Check reply header
        if ( buffer[0] != SOCKS5_USERNAME_PASSWORD_VERSION )
        {
            upper.LogMessage($"Unexpected SOCKS5 response: version {buffer[0]}");
            return SocksResult.FAIL;
        }

        // The reply is two bytes, version and status; status 0 lets the CONNECT step run.
        return (buffer[1] == SOCKS5_REPLY_SUCCESS) ? SocksResult.CONNECT : SocksResult.DENIED;
    }

    public override void Close()
    {
        next.Close();
    }

    private async Task ConnectAsync(CancellationToken cancellationToken)
    {
        string? proxyHost = upper.String(0x05, 0);

        if ( string.IsNullOrEmpty(proxyHost) )
        {
            throw new ArgumentException("No proxy host provided");
        }

        int proxyPort = (int)upper.Value(2, 0);

        if ( upper.VerboseLevel > 1 )
        {
            upper.LogVerbose($"Connecting to SOCKS5 proxy {proxyHost}:{proxyPort}");
        }

        await next.ConnectAsync(proxyHost, proxyPort, NetworkFamilyHint.IPV_ANY, cancellationToken);

        // The steps share one stream and must run in order: authentication only follows a
        // negotiation that chose method 0x02, and CONNECT only follows a granted or unneeded
        // authentication.
        SocksResult status = await NegotiateAuthenticationAsync(cancellationToken);

        if ( status == SocksResult.AUTHENTICATE )
        {
            status = await AuthenticateAsync(cancellationToken);
        }

        if ( status == SocksResult.CONNECT )
        {
            status = await ConnectThroughProxyAsync(cancellationToken);
        }

        if ( status != SocksResult.CONNECTED )
        {
            throw new Exception("SOCKS5 connection failed");
        }
    }

    public override async Task ConnectAsync(EndPoint address, CancellationToken cancellationToken)
    {
        // Both IPv4 and IPv6 endpoints are accepted; the address family picks the address type in
        // the request.
        if ( address is IPEndPoint socket )
        {
            this.ipAddress = socket.Address;
            this.port = socket.Port;
            this.host = null;

            await ConnectAsync(cancellationToken);
        }
        else
        {
            throw new Exception("Unsupported EndPoint type");
        }
    }

    public override async Task ConnectAsync(string host, int port, NetworkFamilyHint familyHint, CancellationToken cancellationToken)
    {
        this.ipAddress = null;
        this.host = null;

        this.port = port;

        // The name is resolved locally only when setting 0x04 is 1, using the caller's family
        // hint. Otherwise, or when the lookup returns null, it is sent as a domain address for the
        // proxy to resolve.
        if ( upper.Value(0x04, 0) == 1 )
        {
            this.ipAddress = await StringExtensions.GetIPAddressAsync(host, familyHint);
        }

        if ( this.ipAddress == null )
        {
            this.host = host;
        }

        await ConnectAsync(cancellationToken);
    }

    private async Task<SocksResult> ConnectThroughProxyAsync(CancellationToken cancellationToken)
    {
        if ( upper.VerboseLevel > 1 )
        {
            upper.LogVerbose("SOCKS5 connection");
        }

        // Build request packet
        WorkBuffer buffer = new(100);
        buffer.AppendByte(SOCKS5_VERSION);
        buffer.AppendByte(SOCKS5_COMMAND_CONNECT_METHOD);
        buffer.AppendByte(SOCKS5_REPLY_SUCCESS); // RSV field

        // Domain form: type 0x03, a length byte, then the UTF-8 name, so "example.org" gives 03 0B
        // followed by 11 bytes. Host is checked first, but the public overloads never leave both
        // host and ipAddress set.
        if ( this.host != null )
        {
            buffer.AppendByte(SOCKS5_ADDRESS_TYPE_STRING);
            buffer.AppendByte((byte)this.host.Utf8Size());
            buffer.AppendUtf8(this.host);
        }
        else if ( this.ipAddress != null )
        {
            if ( this.ipAddress.AddressFamily == AddressFamily.InterNetwork )
            {
                buffer.AppendByte(SOCKS5_ADDRESS_TYPE_IPV4);
            }
            else
            {
                buffer.AppendByte(SOCKS5_ADDRESS_TYPE_IPV6);
            }

            buffer.Append(this.ipAddress.GetAddressBytes());
        }
        else
        {
            throw new ArgumentException("No host or IP address provided");
        }

        // The port follows the address in big-endian order, for example 443 as 01 BB.
        buffer.AppendShortNetworkOrder((short)port);

        // Send request
        await next.Stream.WriteAsync(buffer, cancellationToken);
        // Only 5 reply bytes are read at first: version, status, reserved, address type and the
        // first address byte. For the domain form that byte is the name length, which sets the
        // size of the rest.
        buffer.Clear();

        // Read reply
        await next.Stream.ReadExactlyAsync(buffer.AllocMemory(0, 5), cancellationToken);

        // Check reply header
        if ( buffer[0] != SOCKS5_VERSION )
        {
            upper.LogMessage("Not a SOCKS5 response");
            return SocksResult.FAIL;
        }

        // Check reply status
        if ( buffer[1] != 0 )
        {
            // https://www.ietf.org/rfc/rfc1928.txt
            // x'03' Network unreachable
            // x'04' Host unreachable
            // x'05' Connection refused
            // x'06' TTL expired
            // x'07' Command not supported
            // x'08' Address type not supported

            return SocksResult.FAIL;
        }

        // trimBytes is the whole reply length: 4 header bytes, the address and 2 port bytes. IPv4
        // gives 10, so 5 more bytes are read; IPv6 gives 22, so 17 more; a 9-byte name gives
        // 4+1+9+2 = 16, so 11 more.
        int trimBytes;

        switch ( buffer[3] )
        {
            case SOCKS5_ADDRESS_TYPE_STRING:

                //  X'03' 1-byte length | domain_name | port
                trimBytes = buffer[4] + 4 + 1 + 2;

                break;

            case SOCKS5_ADDRESS_TYPE_IPV4:

                //  IP V4 address: X'01' 4-bytes Ip | 2-bytess port
                trimBytes = 4 + 4 + 2;

                break;

            case SOCKS5_ADDRESS_TYPE_IPV6:

                //  IP V6 address: X'04' 16 bytes IP | 2-bytess port
                trimBytes = 4 + 16 + 2;

                break;

            default:

                trimBytes = 0;

                break;
        }

        // Read trailing address bytes
        await next.Stream.ReadExactlyAsync(buffer.AllocMemory(5, trimBytes - 5), cancellationToken);

        // The bound address in the reply is read only to consume it, so tunnel data starts after
        // it; its value is not kept.
        return SocksResult.CONNECTED;
    }

    public override EndPoint? GetPeerEndpoint()
    {
        // Socks proxy does not return the peer IP address.
        // Return it only if host was not used to connect.

        if ( this.host != null )
        {
            return null;
        }

        if ( this.ipAddress == null )
        {
            return null;
        }

        return new IPEndPoint(this.ipAddress, port);
    }

    public override Socket? GetSocket()
    {
        return next.GetSocket();
    }

    /// <summary>
    /// The greeting is version 5, the method count, then the methods. With no user set only 0x00 is
    /// offered (05 01 00); with a user, 0x00 and 0x02 are offered (05 02 00 02). The proxy's one
    /// chosen method in the 2-byte reply selects the next step.
    /// </summary>
    private async Task<SocksResult> NegotiateAuthenticationAsync(CancellationToken cancellationToken)
    {
        if ( upper.VerboseLevel > 1 )
        {
            upper.LogVerbose("SOCKS5 authentication negotiation");
        }

        bool noUser = string.IsNullOrEmpty(upper.String(0x06, 0));

        WorkBuffer buffer = new(100);

        buffer.AppendByte(SOCKS5_VERSION);

        if ( noUser )
        {
            buffer.AppendByte(1);
            buffer.AppendByte(SOCKS5_METHOD_NO_AUTHENTICATION);
        }
        else
        {
            buffer.AppendByte(2);
            buffer.AppendByte(SOCKS5_METHOD_NO_AUTHENTICATION);
            buffer.AppendByte(SOCKS5_METHOD_USERNAME_PASSWORD);
        }

        await next.Stream.WriteAsync(buffer, cancellationToken);
        buffer.Clear();

        // Read reply
        await next.Stream.ReadExactlyAsync(buffer.AllocMemory(0, 2), cancellationToken);

        // Check reply header
        if ( buffer[0] != SOCKS5_VERSION )
        {
            upper.LogMessage($"Unexpected SOCKS5 response: version {buffer[0]}");
            return SocksResult.FAIL;
        }

        // 0xFF means the proxy accepts none of the offered methods; any other value was not
        // offered and also fails.
        switch ( buffer[1] )
        {
            case SOCKS5_METHOD_USERNAME_PASSWORD:
                return SocksResult.AUTHENTICATE;

            case SOCKS5_METHOD_NO_AUTHENTICATION:

                if ( upper.VerboseLevel > 1 )
                {
                    upper.LogVerbose("SOCKS5 no authentication required");
                }

                return SocksResult.CONNECT;

            case SOCKS5_METHOD_NO_MATCH:
                upper.LogMessage("No matching authentication method");
                return SocksResult.FAIL;

            default:
                upper.LogMessage($"Unexpected SOCKS5 response: method {buffer[1]}");
                return SocksResult.FAIL;
        }
    }

    /// <summary>
    /// EOF is forwarded to the inner connection that carries the tunnel.
    /// </summary>
    public override async Task SendEofAsync(CancellationToken cancellationToken)
    {
        await next.SendEofAsync(cancellationToken);
    }
}
