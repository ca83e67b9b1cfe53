using System.Net;
using PririLix.Core;

namespace PririLix.IronVnc.Consoles.IDrac;

/// <summary>Raised when an iDRAC console cannot be prepared.</summary>
public sealed class IDracConsoleException : Exception
{
	/// <summary>Creates an exception with the given classification.</summary>
	/// <param name="failure">The classification.</param>
	/// <param name="message">What went wrong, suitable for logging and display (never a credential).</param>
	/// <param name="innerException">The underlying cause, if any.</param>
	/// <param name="statusCode">The HTTP status, if there was one.</param>
	public IDracConsoleException(
		IDracConsoleFailure failure,
		string message,
		Exception? innerException = null,
		HttpStatusCode? statusCode = null)
		: base(message, innerException)
	{
		// Failure drives both the probe's fall-back decision and the SessionErrorKind mapping.
		Failure = failure;
		StatusCode = statusCode;
	}

	/// <summary>The classification.</summary>
	public IDracConsoleFailure Failure { get; }

	/// <summary>The HTTP status, if the failure is one.</summary>
	public HttpStatusCode? StatusCode { get; }

	/// <summary>Maps <see cref="Failure" /> onto the library-neutral failure taxonomy.</summary>
	/// <returns>The corresponding <see cref="SessionErrorKind" />.</returns>
	public SessionErrorKind ToSessionErrorKind() => Failure switch
	{
		IDracConsoleFailure.ConnectionFailure => SessionErrorKind.ConnectionFailure,
		IDracConsoleFailure.UntrustedCertificate => SessionErrorKind.TlsAuthenticationFailure,
		IDracConsoleFailure.AuthenticationFailed => SessionErrorKind.AuthenticationFailed,
		IDracConsoleFailure.AccessDenied => SessionErrorKind.Forbidden,
		IDracConsoleFailure.UnsupportedFirmware => SessionErrorKind.UnsupportedHypervisorVersion,
		IDracConsoleFailure.InvalidResponse => SessionErrorKind.Protocol,
		IDracConsoleFailure.ServerError => SessionErrorKind.Protocol,
		IDracConsoleFailure.Canceled => SessionErrorKind.Canceled,
		_ => SessionErrorKind.Unspecified,
	};

	/// <summary>
	/// A 404 is read as firmware lacking the endpoint, not as a server fault; this is also what
	/// makes the Redfish probe fall back to the legacy API.
	/// </summary>
	internal static IDracConsoleFailure FromStatus(HttpStatusCode status) => status switch
	{
		HttpStatusCode.Unauthorized => IDracConsoleFailure.AuthenticationFailed,
		HttpStatusCode.Forbidden => IDracConsoleFailure.AccessDenied,
		HttpStatusCode.NotFound => IDracConsoleFailure.UnsupportedFirmware,
		_ => IDracConsoleFailure.ServerError,
	};
}
