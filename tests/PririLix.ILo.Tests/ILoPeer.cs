using System.Buffers.Binary;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace PririLix.ILo.Tests;

/// <summary>
/// An iLO on 127.0.0.1 for the tests: HTTPS with a throw-away self-signed certificate, the Redfish
/// session login and logout, and the video and command channels as secure WebSockets that take
/// the session key cookie, answer the login like a v2 console (a v1 login goes unanswered) and
/// hand the test every message the client sends.
/// </summary>
internal sealed class ILoPeer : IAsyncDisposable
{
    public const string Password = "secret";
    public const string Video = "/wss/ircport";
    public const string Command = "/wss/cmdport";
    private const string SessionUri = "/redfish/v1/SessionService/Sessions/1";
    private readonly WebApplication app;
    private readonly string sessionKey = Guid.NewGuid().ToString("N");
    private readonly Dictionary<string, ConsoleChannel> channels = new() { [Video] = new(), [Command] = new() };
    private readonly TaskCompletionSource loggedOut = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public ILoPeer(byte loginStatus = 80)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, 0, l => l.UseHttps(CreateCertificate())));
        app = builder.Build();
        app.UseWebSockets();
        app.MapPost("/redfish/v1/SessionService/Sessions/", async (HttpContext context) =>
        {
            using var login = await JsonDocument.ParseAsync(context.Request.Body);
            if (login.RootElement.GetProperty("UserName").GetString() != "admin" || login.RootElement.GetProperty("Password").GetString() != Password)
            {
                return Results.Unauthorized();
            }

            context.Response.Headers["X-Auth-Token"] = sessionKey;
            return Results.Created(SessionUri, new { Id = "1" });
        });
        app.MapDelete(SessionUri, (HttpContext context) =>
        {
            if (context.Request.Headers["X-Auth-Token"] != sessionKey)
            {
                return Results.Unauthorized();
            }

            loggedOut.TrySetResult();
            return Results.NoContent();
        });
        foreach (var (path, channel) in channels)
        {
            app.Map(path, context => ServeAsync(context, channel, loginStatus));
        }

        app.StartAsync().GetAwaiter().GetResult();
        Port = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First()).Port;
    }

    public int Port { get; }

    /// <summary>Completes when the client deleted its Redfish session.</summary>
    public Task LoggedOut => loggedOut.Task;

    public ILoSessionSettings Settings(string password = Password) => new()
    {
        ServerAddress = "127.0.0.1",
        Port = Port,
        Username = "admin",
        Password = password,
        CertificateValidationCallback = (_, _, _, _) => true,
    };

    /// <summary>The next message the client sent on a channel, the logins included.</summary>
    public Task<byte[]> ReceiveAsync(string path) => channels[path].Received.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10));

    /// <summary>The payload of the next client message, which must carry the given command.</summary>
    public async Task<byte[]> ReceiveAsync(string path, uint command)
    {
        var message = await ReceiveAsync(path);
        Assert.Equal(command, BinaryPrimitives.ReadUInt32LittleEndian(message));
        Assert.Equal(message.Length - 12, (int)BinaryPrimitives.ReadUInt32LittleEndian(message.AsSpan(4)));
        return message[12..];
    }

    public async Task SendAsync(string path, byte[] message)
    {
        var socket = await channels[path].Socket.Task.WaitAsync(TimeSpan.FromSeconds(10));
        await socket.SendAsync(message, WebSocketMessageType.Binary, true, default);
    }

    /// <summary>A server command message: 12-byte header, then the payload.</summary>
    public static byte[] ServerCommand(uint command, params byte[] payload)
    {
        var message = new byte[12 + payload.Length];
        BinaryPrimitives.WriteUInt32LittleEndian(message, command);
        BinaryPrimitives.WriteUInt32LittleEndian(message.AsSpan(4), (uint)payload.Length);
        payload.CopyTo(message, 12);
        return message;
    }

    private async Task ServeAsync(HttpContext context, ConsoleChannel channel, byte loginStatus)
    {
        if (!context.WebSockets.IsWebSocketRequest || context.Request.Cookies["sessionKey"] != sessionKey)
        {
            context.Response.StatusCode = 401;
            return;
        }

        using var socket = await context.WebSockets.AcceptWebSocketAsync();
        var answered = false;
        var buffer = new byte[4096];
        try
        {
            while (true)
            {
                var received = await socket.ReceiveAsync(buffer, context.RequestAborted);
                if (received.MessageType == WebSocketMessageType.Close)
                {
                    break;
                }

                var message = buffer[..received.Count];
                await channel.Received.Writer.WriteAsync(message);
                // A v2 console answers only the v2 login: payload byte 0 is the generation.
                if (!answered && message.Length > 12 && message[12] == 2)
                {
                    answered = true;
                    await socket.SendAsync(new[] { loginStatus }, WebSocketMessageType.Binary, true, default);
                    channel.Socket.TrySetResult(socket);
                }
            }
        }
        catch (Exception ex) when (ex is WebSocketException or OperationCanceledException)
        {
        }
    }

    private static X509Certificate2 CreateCertificate()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
    }

    public async ValueTask DisposeAsync() => await app.DisposeAsync();

    private sealed class ConsoleChannel
    {
        public Channel<byte[]> Received { get; } = Channel.CreateUnbounded<byte[]>();

        public TaskCompletionSource<WebSocket> Socket { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
    }
}
