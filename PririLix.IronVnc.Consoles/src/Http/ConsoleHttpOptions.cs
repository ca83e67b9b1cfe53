using System.Net.Security;

namespace PririLix.IronVnc.Consoles.Http;

/// <summary>HTTP settings shared by the console clients.</summary>
public sealed class ConsoleHttpOptions
{
	/// <summary>TLS validation callback; <c>null</c> keeps the default chain validation.</summary>
	public RemoteCertificateValidationCallback CertificateValidationCallback { get; init; }

	/// <summary>Receives diagnostic lines (never a credential).</summary>
	public Action<string> Log { get; init; }
}
