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
}
