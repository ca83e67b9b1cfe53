using PririLix.Core;

namespace PririLix.IronVnc.Consoles.IDrac;

/// <summary>What is needed to open a VNC transport to an iDRAC console.</summary>
public sealed class IDracConsoleTicket
{
	internal IDracConsoleTicket(Uri webSocketEndpoint, string sessionId, byte[] virtualConsoleKey, string consoleHost, int consolePort)
	{
		WebSocketEndpoint = webSocketEndpoint;
		SessionId = sessionId;
		VirtualConsoleKey = virtualConsoleKey;
		ConsoleHost = consoleHost;
		ConsolePort = consolePort;
	}

	/// <summary>The fixed WebSocket sub-protocol the iDRAC expects.</summary>
	public const string SubProtocol = "binary";

	/// <summary>The length of the virtual-console key, in bytes.</summary>
	public const int VirtualConsoleKeyLength = 24;

	/// <summary>The WebSocket the RFB transport must dial.</summary>
	public Uri WebSocketEndpoint { get; }

	/// <summary>The session id, sent as the <c>vck</c> query parameter.</summary>
	public string SessionId { get; }

	/// <summary>The 24-byte virtual-console key, taken as ASCII from the <c>VCSID2</c> parameter.</summary>
	public byte[] VirtualConsoleKey { get; }

	/// <summary>The host the console runs on, as reported by the iDRAC.</summary>
	public string ConsoleHost { get; }

	/// <summary>The VNC port — equal to the transport's port unless the iDRAC chose another one.</summary>
	public int ConsolePort { get; }

	/// <summary>Builds a factory producing a WebSocket transport for this ticket.</summary>
	/// <param name="baseOptions">
	/// Options to build from, <b>never mutated</b>; their sub-protocols are replaced by
	/// <see cref="IDracConsoleTicket.SubProtocol"/>.
	/// </param>
	/// <remarks>The factory mints a fresh transport each call, so a reconnect opens a new socket
	/// rather than replaying a consumed handshake.</remarks>
	public Func<ISessionTransport> CreateTransportFactory(WebSocketTransportOptions? baseOptions = null)
	{
		// The single sub-protocol replaces whatever baseOptions carried, without changing
		// baseOptions itself.
		var options = TransportOptions.WithSubProtocols(baseOptions, [ SubProtocol ]);
		// Captured once, so every transport from the factory dials the same endpoint.
		var endpoint = WebSocketEndpoint;
		return () => new WebSocketSessionTransport(endpoint, options);
	}
}
