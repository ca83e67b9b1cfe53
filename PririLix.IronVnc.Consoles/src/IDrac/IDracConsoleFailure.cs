namespace PririLix.IronVnc.Consoles.IDrac;

/// <summary>Why an iDRAC console could not be prepared.</summary>
public enum IDracConsoleFailure
{
	/// <summary>The iDRAC could not be reached, or the request timed out.</summary>
	ConnectionFailure,

	/// <summary>The iDRAC's TLS certificate was not trusted.</summary>
	UntrustedCertificate,

	/// <summary>The iDRAC rejected the credentials (HTTP 401).</summary>
	AuthenticationFailed,

	/// <summary>The credentials were accepted but the user may not open a console (HTTP 403).</summary>
	AccessDenied,

	/// <summary>The firmware lacks the requested endpoint (HTTP 404).</summary>
	UnsupportedFirmware,

	/// <summary>A response could not be understood.</summary>
	InvalidResponse,

	/// <summary>The iDRAC answered with another error status.</summary>
	ServerError,

	/// <summary>The caller canceled the acquisition.</summary>
	Canceled,
}
