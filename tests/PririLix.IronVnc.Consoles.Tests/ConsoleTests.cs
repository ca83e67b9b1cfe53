using System.Net.WebSockets;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using PririLix.Core;
using PririLix.IronVnc.Consoles.Http;
using PririLix.IronVnc.Consoles.IDrac;
using PririLix.IronVnc.Consoles.Vmware;

namespace PririLix.IronVnc.Consoles.Tests;

public class ConsoleTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
    private const string Key = "ABCDEFGHIJKLMNOPQRSTUVWXyz";
    // Property names as written: Redfish and sysmgmt use PascalCase.
    private static IResult Json(object value) => Results.Json(value, new System.Text.Json.JsonSerializerOptions());
    private static readonly ConsoleHttpOptions TrustAll = new() { CertificateValidationCallback = (_, _, _, _) => true };

    private static async Task<byte[]> EchoThroughAsync(ISessionTransport transport)
    {
        var stream = await transport.ConnectAsync().WaitAsync(Wait);
        await stream.WriteAsync("RFB"u8.ToArray());
        await stream.FlushAsync();
        var echo = new byte[3];
        await stream.ReadExactlyAsync(echo).AsTask().WaitAsync(Wait);
        return echo;
    }

    /// <summary>An iDRAC that answers the Redfish manager, the KVM session action and the console
    /// page (a redirect to the ticket URL), and serves the console WebSocket the ticket names.</summary>
    private static LocalPeer IDrac(string firmware) => new(https: true, app =>
    {
        bool Authorized(HttpContext c) => c.Request.Headers.Authorization == "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("root:calvin"));
        app.MapGet("/redfish/v1/Managers/iDRAC.Embedded.1", (HttpContext c) =>
            Authorized(c) ? Json(new { FirmwareVersion = firmware }) : Results.Unauthorized());
        app.MapPost("/redfish/v1/Managers/iDRAC.Embedded.1/Oem/Dell/DelliDRACCardService/Actions/DelliDRACCardService.GetKVMSession", (HttpContext c) =>
            Authorized(c) ? Json(new { TempUsername = "kvm-user", TempPassword = "kvm+pass" }) : Results.Unauthorized());
        app.MapGet("/console", (string username, string tempUsername, string tempPassword, HttpContext c) =>
            (username, tempUsername, tempPassword) == ("root", "kvm-user", "kvm+pass")
                ? Results.Redirect($"/console/ticket?VCSID=sid%2F1&VCSID2={Key}&ip=127.0.0.1&vmport={c.Connection.LocalPort}")
                : Results.Unauthorized());
        app.MapGet("/console/ticket", () => "console");
        // The legacy sysmgmt API of older firmware.
        app.MapPost("/sysmgmt/2015/bmc/session", (HttpContext c) =>
        {
            if (c.Request.Headers["user"] != "root" || c.Request.Headers["password"] != "calvin") return Results.Unauthorized();
            c.Response.Headers["XSRF-Token"] = "legacy-token";
            return Json(new { authResult = 0 });
        });
        app.MapGet("/sysmgmt/2015/server/vconsole", (HttpContext c) => c.Request.Headers["XSRF-TOKEN"] == "legacy-token"
            ? Json(new { Location = $"https://127.0.0.1/viewer.html?VCSID=legacy&VCSID2={Key}&ip=127.0.0.1" })
            : Results.Unauthorized());
        app.MapDelete("/sysmgmt/2015/bmc/session", () => Results.Ok());
        app.Map("/vnc/vconsole", (HttpContext c) => c.Request.Query["vck"] == "sid/1" ? LocalPeer.EchoAsync(c) : Task.CompletedTask);
    });

    private static IDracConsoleRequest Request(LocalPeer peer, string password = "calvin", ConsoleHttpOptions http = null) => new()
    {
        Host = "127.0.0.1", Port = peer.Port, Username = "root", Password = password, Http = http ?? TrustAll,
    };

    [Fact]
    public async Task AcquiresARedfishTicketAndOpensItsConsoleSocket()
    {
        await using var peer = IDrac("7.00.00.00");

        var ticket = await new IDracConsoleClient(Request(peer)).AcquireAsync().WaitAsync(Wait);

        Assert.Equal("sid/1", ticket.SessionId);
        Assert.Equal(Encoding.ASCII.GetBytes(Key[..24]), ticket.VirtualConsoleKey);
        Assert.Equal(($"wss://127.0.0.1:{peer.Port}/vnc/vconsole?vck=sid%2F1"), ticket.WebSocketEndpoint.AbsoluteUri);
        var factory = ticket.CreateTransportFactory(new WebSocketTransportOptions { CertificateValidationCallback = (_, _, _, _) => true });
        using var transport = factory();
        Assert.Equal("RFB"u8.ToArray(), await EchoThroughAsync(transport));
    }

    [Fact]
    public async Task OlderFirmwareGetsItsTicketFromTheLegacyApi()
    {
        await using var peer = IDrac("4.40.00.00");

        var ticket = await new IDracConsoleClient(Request(peer)).AcquireAsync().WaitAsync(Wait);

        Assert.Equal("legacy", ticket.SessionId);
        Assert.Equal(peer.Port, ticket.ConsolePort);
    }

    [Fact]
    public async Task RefusedLoginIsAnAuthenticationFailure()
    {
        await using var peer = IDrac("7.00.00.00");

        var error = await Assert.ThrowsAsync<IDracConsoleException>(() => new IDracConsoleClient(Request(peer, password: "wrong")).AcquireAsync());

        Assert.Equal(IDracConsoleFailure.AuthenticationFailed, error.Failure);
        Assert.Equal(SessionErrorKind.AuthenticationFailed, error.ToSessionErrorKind());
    }

    [Fact]
    public async Task AnUntrustedCertificateIsReportedAsSuch()
    {
        await using var peer = IDrac("7.00.00.00");

        var error = await Assert.ThrowsAsync<IDracConsoleException>(() =>
            new IDracConsoleClient(Request(peer, http: new ConsoleHttpOptions())).AcquireAsync());

        Assert.Equal(IDracConsoleFailure.UntrustedCertificate, error.Failure);
    }

    [Fact]
    public async Task WebMksTransportOpensTheTicketSocketAndARefusedTicketFails()
    {
        string[] offered = null;
        await using var peer = new LocalPeer(https: false, app => app.Map("/ticket/{id}", (string id, HttpContext c) =>
        {
            offered = c.WebSockets.WebSocketRequestedProtocols.ToArray();
            if (id == "good") return LocalPeer.EchoAsync(c);
            c.Response.StatusCode = 403;
            return Task.CompletedTask;
        }));

        using (var transport = WebMksTransport.CreateTransportFactory(new Uri($"ws://127.0.0.1:{peer.Port}/ticket/good"))())
        {
            Assert.Equal("RFB"u8.ToArray(), await EchoThroughAsync(transport));
        }
        Assert.Equal(["binary", "vmware-vvc"], offered);

        using var refused = WebMksTransport.CreateTransportFactory(new Uri($"ws://127.0.0.1:{peer.Port}/ticket/expired"))();
        await Assert.ThrowsAsync<WebSocketException>(() => refused.ConnectAsync());
    }
}
