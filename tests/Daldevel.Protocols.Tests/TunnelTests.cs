using System.Net;
using System.Net.Sockets;

namespace Daldevel.Protocols.Tests;

/// <summary>
/// Job 7: a local port forward through SSH carries a connection to a service behind the server.
/// </summary>
public class TunnelTests(Servers servers)
{
    [Fact]
    public async Task LocalForwardThroughSshCarriesConnection()
    {
        using TcpListener echo = new(IPAddress.Loopback, 0);
        echo.Start();
        _ = Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client = await echo.AcceptTcpClientAsync();
                _ = Task.Run(async () =>
                {
                    using (client)
                    {
                        await client.GetStream().CopyToAsync(client.GetStream());
                    }
                });
            }
        });

        ProxyTunnel tunnel = new()
        {
            Host = "127.0.0.1",
            Port = ((IPEndPoint)echo.LocalEndpoint).Port,
            LocalHost = "127.0.0.1",
            LocalPort = 0,
            ProxyType = ProxyType.PROXY_TYPE_SSH,
            ProxyHost = "127.0.0.1",
            ProxyPort = servers.SshPort,
            ProxyUser = Servers.User,
            ProxyPassword = new SecretString(servers.Password),
        };
        tunnel.SshServerAuthentication += (_, _, _) => SshServerAuthenticationResponse.AuthorizeOneTime;
        TaskCompletionSource<CompletionCode> completed = new(TaskCreationOptions.RunContinuationsAsynchronously);
        tunnel.Completed += (_, code) => completed.TrySetResult(code);
        Assert.Equal(CompletionCode.SUCCESS, tunnel.Connect());
        Assert.Equal(CompletionCode.SUCCESS, await completed.Task.WaitAsync(TimeSpan.FromSeconds(30)));

        using TcpClient local = new();
        await local.ConnectAsync(IPAddress.Loopback, tunnel.LocalPort);
        NetworkStream stream = local.GetStream();
        await stream.WriteAsync("through the tunnel"u8.ToArray());
        byte[] reply = new byte[18];
        await stream.ReadExactlyAsync(reply).AsTask().WaitAsync(TimeSpan.FromSeconds(30));
        Assert.Equal("through the tunnel", System.Text.Encoding.ASCII.GetString(reply));
        tunnel.Disconnect();
    }

    [Fact]
    public async Task HttpProxyKeepsDataSentWithItsReply()
    {
        // A proxy that answers CONNECT and sends the server's first bytes in the same write.
        using TcpListener proxy = new(IPAddress.Loopback, 0);
        proxy.Start();
        _ = Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client = await proxy.AcceptTcpClientAsync();
                _ = Task.Run(async () =>
                {
                    using (client)
                    {
                        NetworkStream stream = client.GetStream();
                        string request = string.Empty;
                        byte[] buffer = new byte[1024];
                        while (!request.Contains("\r\n\r\n"))
                        {
                            int count = await stream.ReadAsync(buffer);
                            if (count == 0)
                            {
                                return;
                            }
                            request += System.Text.Encoding.ASCII.GetString(buffer, 0, count);
                        }
                        await stream.WriteAsync("HTTP/1.1 200 Connection established\r\n\r\nhello from server\n"u8.ToArray());
                        while (await stream.ReadAsync(buffer) > 0)
                        {
                        }
                    }
                });
            }
        });

        ProxyTunnel tunnel = new()
        {
            Host = "127.0.0.1",
            Port = 22,
            LocalHost = "127.0.0.1",
            LocalPort = 0,
            ProxyType = ProxyType.PROXY_TYPE_HTTP,
            ProxyHost = "127.0.0.1",
            ProxyPort = ((IPEndPoint)proxy.LocalEndpoint).Port,
        };
        TaskCompletionSource<CompletionCode> completed = new(TaskCreationOptions.RunContinuationsAsynchronously);
        tunnel.Completed += (_, code) => completed.TrySetResult(code);
        Assert.Equal(CompletionCode.SUCCESS, tunnel.Connect());
        Assert.Equal(CompletionCode.SUCCESS, await completed.Task.WaitAsync(TimeSpan.FromSeconds(30)));

        using TcpClient local = new();
        await local.ConnectAsync(IPAddress.Loopback, tunnel.LocalPort);
        byte[] reply = new byte[18];
        await local.GetStream().ReadExactlyAsync(reply).AsTask().WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal("hello from server\n", System.Text.Encoding.ASCII.GetString(reply));
        tunnel.Disconnect();
    }
}
