using PririLix.IronVnc.Consoles.Http;

namespace PririLix.IronVnc.Consoles.IDrac;

/// <summary>The endpoint, credentials and protocol options of an iDRAC console acquisition.</summary>
public sealed class IDracConsoleRequest
{
	/// <summary>The iDRAC's host name or address.</summary>
	public string Host { get; init; }

	/// <summary>The iDRAC's HTTPS port.</summary>
	public int Port { get; init; } = 443;

	/// <summary>The iDRAC user name.</summary>
	public string Username { get; init; }

	/// <summary>The iDRAC password.</summary>
	public string Password { get; init; }

	/// <summary>Which API issues the ticket.</summary>
	public IDracConsoleApi Api { get; init; } = IDracConsoleApi.Auto;

	/// <summary>Dials the console over the HTTPS port even when the iDRAC names another one.</summary>
	public bool ForceWebSocketPort { get; init; }

	/// <summary>HTTP options (certificate validation, logging); <c>null</c> keeps the defaults.</summary>
	public ConsoleHttpOptions Http { get; init; }
}
