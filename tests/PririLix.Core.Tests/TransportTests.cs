using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using PririLix.Core;

namespace PririLix.Core.Tests;

public class TransportTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>Writes bytes, reads the peer's echo, then Close ends a read that is still pending.</summary>
    private static async Task CarryBytesThenCloseAsync(ISessionTransport transport)
    {
        var stream = await transport.ConnectAsync();
        await stream.WriteAsync(new byte[] { 1, 2, 3 });
        await stream.FlushAsync();
        var echo = new byte[3];
        await stream.ReadExactlyAsync(echo).AsTask().WaitAsync(Wait);
        Assert.Equal(new byte[] { 1, 2, 3 }, echo);

        var pending = stream.ReadAsync(new byte[1]).AsTask();
        Assert.False(pending.IsCompleted);
        transport.Close();
        await Assert.ThrowsAnyAsync<Exception>(async () =>
        {
            if (await pending.WaitAsync(Wait) == 0) throw new EndOfStreamException();
        });
    }

    [Fact]
    public async Task TcpTransportCarriesBytesAndCloseEndsAPendingRead()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var peer = Task.Run(async () =>
        {
            using var client = await listener.AcceptTcpClientAsync();
            var stream = client.GetStream();
            var buffer = new byte[3];
            await stream.ReadExactlyAsync(buffer);
            await stream.WriteAsync(buffer);
            // Stays open until the client goes away.
            await stream.ReadAsync(new byte[1]);
        });

        using var transport = new TcpSessionTransport("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        await CarryBytesThenCloseAsync(transport);
        await peer.WaitAsync(Wait);
    }

    [Fact]
    public async Task WebSocketTransportCarriesBytesAndCloseEndsAPendingRead()
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, 0));
        await using var app = builder.Build();
        app.UseWebSockets();
        string subProtocol = null;
        app.Map("/ws", async (HttpContext context) =>
        {
            subProtocol = context.WebSockets.WebSocketRequestedProtocols.FirstOrDefault();
            using var socket = await context.WebSockets.AcceptWebSocketAsync(subProtocol);
            var buffer = new byte[16];
            var received = await socket.ReceiveAsync(buffer, default);
            await socket.SendAsync(buffer.AsMemory(0, received.Count), System.Net.WebSockets.WebSocketMessageType.Binary, true, default);
            try { await socket.ReceiveAsync(buffer, default); } catch { }
        });
        await app.StartAsync();
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        var endpoint = new Uri(address.Replace("http://", "ws://") + "/ws");

        using var transport = new WebSocketSessionTransport(endpoint, new WebSocketTransportOptions { SubProtocols = ["binary"] });
        await CarryBytesThenCloseAsync(transport);
        Assert.Equal("binary", subProtocol);
    }
}
