using System.Net;
using System.Net.Sockets;

namespace Daldevel.Protocols.Core;

/// <summary>
/// SSH connection that tunnels through a forward channel of an SSH session; with a jump index it is
/// one hop in a chain of jump hosts.
/// </summary>
internal class ProxySsh : Connection
{
    private string? host;
    private IPAddress? ipAddress;
    private readonly Connection next;
    private int port;
    private readonly Upper upper;

    private Ssh? ssh;
    private Ssh.ForwardChannel? channel;

    private readonly int hostId;
    private readonly int portId;
    private readonly bool isJumpHost;
    private readonly int index;

    public ProxySsh(Connection next, Upper upper, int jumpIndex = -1)
    {
        this.next = next;
        this.upper = upper;

        // The proxy host and port come from different settings for the main proxy and for a jump
        // host, looked up at the jump index.
        if ( jumpIndex < 0 )
        {
            hostId = 0x05;
            portId = 2;
        }
        else
        {
            isJumpHost = true;
            index = jumpIndex;
            hostId = 0x1C;
            portId = 0x18;
        }
    }

    /// <summary>
    /// Shares the session of a connected ProxySsh, so a new forward channel can be opened over the
    /// same transport without a new login.
    /// </summary>
    public ProxySsh(ProxySsh main)
    {
        next = main.next;
        upper = main.upper;

        if ( main.ssh == null )
        {
            throw new Exception("main must already be connected");
        }

        ssh = main.ssh;
    }

    public override bool Connected
    {
        get
        {
            if ( (ssh == null) || (channel == null) )
            {
                return false;
            }

            if ( channel.IsEof() )
            {
                // The channel is in EOF, that's the end of the SSH proxy connection.
                return false;
            }

            return true;
        }
    }

    public override Stream Stream => channel ?? throw new InvalidOperationException("Not connected");

    public override void Close()
    {
        if ( (ssh == null) || (channel == null) )
        {
            return;
        }

        // Blocks until the close request is done, since Close is synchronous.
        channel.RequestCloseAsync().GetAwaiter().GetResult();

        // The shared TCP connection under the session is closed only after the last channel on it
        // closes.
        if ( ssh.IsAllChannelClosed() )
        {
            // Close TCP connection of the main SSH connection
            // Or the TCP connection of the jump host
            next.Close();
        }
    }

    private async Task ConnectAsync(CancellationToken cancellationToken)
    {
        // Connect the main ssh connection the first time
        if ( ssh == null )
        {
            string? proxyHost = upper.String(this.hostId, this.index);
            
            if ( string.IsNullOrEmpty(proxyHost) )
            {
                throw new ArgumentException("No proxy host provided");
            }

            int proxyPort = (int)upper.Value(this.portId, this.index);
            await next.ConnectAsync(proxyHost, proxyPort, NetworkFamilyHint.IPV_ANY, cancellationToken);

            try
            {
                this.ssh = new Ssh(proxyHost, proxyPort, next.Stream, upper, false);
                await this.ssh.ConnectAsync();
                await this.ssh.AuthenticateUserAsync(this.isJumpHost ?  SshTransport.PROXY_JUMP : SshTransport.PROXY_SSH, index);
                // The message loop must run before a forward channel can be opened and its answer
                // received.
                this.ssh.StartProcessLoop();
            }
            catch
            {
                this.ssh = null;
                next.Close();
                throw;
            }
        }

        // If we are connecting a jump host, then a dedicated forward channel is used to 
        // connect the actual jump host. This channel will then be used to establish a new 
        // SSH session which will serve as a transport layer for the new destination, it will 
        // also serve as the new next connection for another potential jump host.
        this.channel = ssh.NewForwardChannel();
        // The last value is a time limit for opening the channel.
        await channel.RequestOpenAsync(this.host ?? string.Empty, port, "SshConnection", 5000);

        // 3 way time, wait on the result to be available.
        int getResult = await channel.GetResult(cancellationToken);

        // A result of zero means the server refused or failed to open the channel.
        if ( getResult == 0 )
        {
            throw new Exception("Error opening channel");
        }
    }

    public override async Task ConnectAsync(string host, int port, NetworkFamilyHint familyHint, CancellationToken cancellationToken)
    {
        if ( this.channel != null )
        {
            throw new InvalidOperationException();
        }

        this.ipAddress = null;
        this.host = null;

        this.port = port;

        // Jump hosts never resolve locally; otherwise setting 4 equal to 1 does, and the address
        // text goes to the SSH server in place of the name.
        if ( (this.isJumpHost ? 0 : upper.Value(4, 0)) == 1 )
        {
            this.ipAddress = await StringExtensions.GetIPAddressAsync(host, familyHint);
        }

        if ( ipAddress == null )
        {
            this.host = host;
        }
        else
        {
            this.host = ipAddress.ToString();
        }

        await ConnectAsync(cancellationToken);
    }

    public override async Task ConnectAsync(EndPoint address, CancellationToken cancellationToken)
    {
        if ( this.channel != null )
        {
            throw new InvalidOperationException();
        }

        if ( address is IPEndPoint socket )
        {
            this.ipAddress = socket.Address;
            this.port = socket.Port;
            this.host = ipAddress.ToString();
        }
        else
        {
            throw new Exception("Unsupported EndPoint type");
        }

        await ConnectAsync(cancellationToken);
    }

    public override EndPoint? GetPeerEndpoint()
    {
        if ( ipAddress == null )
        {
            return null;
        }

        return new IPEndPoint(ipAddress, port);
    }

    public override Socket? GetSocket()
    {
        return next.GetSocket();
    }

    public override async Task SendEofAsync(CancellationToken cancellationToken)
    {
        if ( (ssh == null) || (channel == null) )
        {
            return;
        }

        await channel.SendEofAsync();
    }
}
