/*
 * Tunnels a connection through a proxy that accepts a plain text command. It first connects the
 * inner connection to the proxy host and port taken from settings 5 and 2, then writes one line
 * naming the target. Either public ConnectAsync overload first records the target as a host name
 * or an IP address plus a port, then calls the shared ConnectAsync. After the line is sent,
 * Connected, Stream, Close, SendEofAsync and GetSocket all pass straight through to the inner
 * connection, so the stream then carries the target's data.
 */
using System.Net;
using System.Net.Sockets;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Telnet-style proxy: after connecting to the proxy, it sends one text command line asking it to
/// connect on. No reply is read.
/// </summary>
internal class ProxyTelnet : Connection
{
    private string? host;
    private IPAddress? ipAddress;
    private readonly Connection next;
    private int port;
    private readonly Upper upper;
    private string? user;

    public override bool Connected => next.Connected;

    public override Stream Stream => next.Stream;

    public ProxyTelnet(Connection next, Upper upper)
    {
        this.next = next;
        this.upper = upper;
    }

    public override void Close()
    {
        next.Close();
    }

    /// <summary>
    /// Relies on host or ipAddress, and port, having been set first by one of the overloads below.
    /// </summary>
    public async Task ConnectAsync(CancellationToken cancellationToken)
    {
        string? proxyHost = upper.String(5, 0);

        if ( string.IsNullOrEmpty(proxyHost) )
        {
            throw new ArgumentException("No proxy host provided");
        }

        int proxyPort = (int)upper.Value(2, 0);
        await next.ConnectAsync(proxyHost, proxyPort, NetworkFamilyHint.IPV_ANY, cancellationToken);
        await ConnextThroughProxyAsync(cancellationToken);
    }

    public override async Task ConnectAsync(string host, int port, NetworkFamilyHint hint, CancellationToken cancellationToken)
    {
        this.ipAddress = null;
        this.host = null;

        this.port = port;

        // When setting 4 equals 1 the name is resolved locally. On success host stays null, so the
        // address text is sent and GetPeerEndpoint can report it; if resolution gives null, the
        // name is sent as given.
        if ( upper.Value(4, 0) == 1 )
        {
            this.ipAddress = await StringExtensions.GetIPAddressAsync(host, hint);
        }

        if ( this.ipAddress == null )
        {
            this.host = host;
        }

        await ConnectAsync(cancellationToken);
    }

    public override async Task ConnectAsync(EndPoint address, CancellationToken cancellationToken)
    {
        if ( address is IPEndPoint socket )
        {
            this.ipAddress = socket.Address;
            this.port = socket.Port;
            // Clearing host makes the command carry the address text and lets GetPeerEndpoint
            // return this endpoint.
            this.host = null;

            await ConnectAsync(cancellationToken);
        }
        else
        {
            throw new Exception("Unsupported EndPoint type");
        }
    }

    private async Task ConnextThroughProxyAsync(CancellationToken cancellationToken)
    {
        if ( upper.VerboseLevel > 1 )
        {
            upper.LogVerbose("Attempting Telnet proxy connection");
        }

        this.user = upper.String(6, 0);
        string address;

        if ( this.host == null )
        {
            address = ipAddress.ToString();
        }
        else
        {
            address = host;
        }

        WorkBuffer buffer = new(100);

        // A custom command from setting 0x1A replaces the default line and is sent unchanged.
        string? command = upper.String(0x1A, 0);

        if ( string.IsNullOrEmpty(command) )
        {
            // Default form, for example "connect example.org 22" followed by a newline.
            buffer.AppendUtf8($"connect {address} {port}\n");
        }
        else
        {
            buffer.AppendUtf8(command);
        }

        // Nothing is read back here, so any reply the proxy sends stays in the stream for the
        // caller to read.
        await next.Stream.WriteAsync(buffer.Memory, cancellationToken);
    }

    public override EndPoint? GetPeerEndpoint()
    {
        // Telnet proxy does not return the peer IP address.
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

    public override async Task SendEofAsync(CancellationToken cancellationToken)
    {
        await next.SendEofAsync(cancellationToken);
    }
}
