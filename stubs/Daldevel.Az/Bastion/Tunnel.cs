// Stand-in for Daldevel.Az.Bastion (the maker's Azure Bastion client, not published): a local TCP port
// whose connections the bastion host carries to a port of the machine over its web tunnel (a token from the
// host's /api/tokens, then a web socket to /webtunnelv2/<token>); failures become BastionTunnelException.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Az.Bastion;

public sealed class Tunnel : IDisposable
{
    private readonly Client client;
    private readonly CancellationTokenSource stopping = new CancellationTokenSource();
    private BastionHost host;
    private HttpClient http;
    private string lastToken;
    private TcpListener listener;
    private string nodeID;
    private int remotePort;
    private VirtualMachine vm;
    private WebContext web;

    public Tunnel(Client client)
    {
        this.client = client;
    }

    public TunnelContext Context { get; private set; }

    /// <summary>
    /// Checks the host takes native clients, gets a first tunnel token (so a refusal shows here), then listens on
    /// 127.0.0.1:localPort (0: any free port).
    /// </summary>
    public void Initialize(BastionHost host, VirtualMachine vm, int remotePort, CancellationToken cancellationToken, int localPort = 0, WebContext context = null)
    {
        Client.CheckNativeClient(host, vm);

        this.host = host;
        this.vm = vm;
        this.remotePort = remotePort;
        web = context;

        var handler = new HttpClientHandler { Proxy = context?.Proxy, UseProxy = context?.Proxy != null };
        if (context?.RemoteCertificateValidationCallback is { } validate)
        {
            handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => validate(message, certificate, chain, errors);
        }

        http = new HttpClient(handler);

        GetWebSocketTokenAsync(cancellationToken).GetAwaiter().GetResult();

        listener = new TcpListener(IPAddress.Loopback, localPort);
        listener.Start();
        Context = new TunnelContext(Guid.NewGuid(), ((IPEndPoint)listener.LocalEndpoint).Port);

        _ = AcceptAsync(stopping.Token);
    }

    /// <summary>Stops listening and gives the last tunnel token back to the host.</summary>
    public void Uninitialize(CancellationToken cancellationToken)
    {
        stopping.Cancel();
        listener?.Stop();

        if (lastToken == null)
        {
            return;
        }

        using var request = new HttpRequestMessage(HttpMethod.Delete, $"https://{host.DnsName}/api/tokens/{Uri.EscapeDataString(lastToken)}");
        request.Headers.Add("X-Node-Id", nodeID);

        try
        {
            using var response = http.Send(request, cancellationToken);

            if (!response.IsSuccessStatusCode && response.StatusCode != HttpStatusCode.NotFound)
            {
                throw new BastionTunnelException($"Closing the tunnel failed: {(int)response.StatusCode} {response.ReasonPhrase}");
            }
        }
        catch (HttpRequestException e)
        {
            throw new BastionTunnelException(e.Message, e);
        }

        lastToken = null;
    }

    public void Dispose()
    {
        stopping.Cancel();
        listener?.Stop();
        http?.Dispose();
        stopping.Dispose();
    }

    private async Task AcceptAsync(CancellationToken cancellationToken)
    {
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                var socket = await listener.AcceptTcpClientAsync(cancellationToken).ConfigureAwait(false);
                _ = CarryAsync(socket, cancellationToken);
            }
        }
        catch (Exception) when (cancellationToken.IsCancellationRequested)
        {
        }
        catch (SocketException)
        {
        }
    }

    /// <summary>Carries one local connection over its own web socket to the host until either side ends.</summary>
    private async Task CarryAsync(TcpClient socket, CancellationToken cancellationToken)
    {
        using (socket)
        using (var ws = new ClientWebSocket())
        {
            try
            {
                var token = await GetWebSocketTokenAsync(cancellationToken).ConfigureAwait(false);

                ws.Options.Proxy = web?.Proxy;
                if (web?.RemoteCertificateValidationCallback != null)
                {
                    ws.Options.RemoteCertificateValidationCallback = web.RemoteCertificateValidationCallback;
                }

                await ws.ConnectAsync(new Uri($"wss://{host.DnsName}/webtunnelv2/{token}?X-Node-Id={Uri.EscapeDataString(nodeID ?? "")}"), cancellationToken).ConfigureAwait(false);

                var stream = socket.GetStream();
                var up = Task.Run(async () =>
                {
                    var buffer = new byte[16384];
                    int read;
                    while ((read = await stream.ReadAsync(buffer, cancellationToken).ConfigureAwait(false)) > 0)
                    {
                        await ws.SendAsync(buffer.AsMemory(0, read), WebSocketMessageType.Binary, true, cancellationToken).ConfigureAwait(false);
                    }

                    await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, cancellationToken).ConfigureAwait(false);
                }, cancellationToken);

                var down = new byte[16384];
                while (ws.State == WebSocketState.Open)
                {
                    var result = await ws.ReceiveAsync(down.AsMemory(), cancellationToken).ConfigureAwait(false);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }

                    await stream.WriteAsync(down.AsMemory(0, result.Count), cancellationToken).ConfigureAwait(false);
                }

                socket.Client.Shutdown(SocketShutdown.Send);
                await up.ConfigureAwait(false);
            }
            catch (Exception)
            {
                // A broken connection ends only itself; the tunnel keeps listening.
            }
        }
    }

    /// <summary>
    /// A web socket token from the host's /api/tokens for the machine's port, given with the Resource Manager
    /// token and the previous tunnel token; keeps the new tunnel token and node.
    /// </summary>
    private async Task<string> GetWebSocketTokenAsync(CancellationToken cancellationToken)
    {
        var form = new List<KeyValuePair<string, string>>
        {
            new("resourceId", vm.ResourceID),
            new("protocol", "tcptunnel"),
            new("workloadHostPort", remotePort.ToString()),
            new("aztoken", client.GetToken(vm.ResourceID)),
            new("token", lastToken ?? string.Empty),
        };

        using var request = new HttpRequestMessage(HttpMethod.Post, $"https://{host.DnsName}/api/tokens") { Content = new FormUrlEncodedContent(form) };
        if (nodeID != null)
        {
            request.Headers.Add("X-Node-Id", nodeID);
        }

        string body;
        try
        {
            using var response = await http.SendAsync(request, cancellationToken).ConfigureAwait(false);
            body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);

            if (!response.IsSuccessStatusCode)
            {
                throw new BastionTunnelException(Client.ErrorMessage(body) ?? $"{(int)response.StatusCode} {response.ReasonPhrase}");
            }
        }
        catch (HttpRequestException e)
        {
            throw new BastionTunnelException(e.Message, e);
        }

        try
        {
            using var json = JsonDocument.Parse(body);
            lastToken = Client.Text(json.RootElement, "authToken");
            nodeID = Client.Text(json.RootElement, "nodeId");
            return Client.Text(json.RootElement, "websocketToken") ?? throw new BastionTunnelException("The bastion host gave no web socket token");
        }
        catch (JsonException e)
        {
            throw new BastionTunnelException(e.Message, e);
        }
    }
}

/// <summary>A running tunnel: its ID and the local port it listens on.</summary>
public sealed class TunnelContext
{
    public TunnelContext(Guid id, int localPort)
    {
        Id = id;
        LocalPort = localPort;
    }

    public Guid Id { get; }

    public int LocalPort { get; }
}
