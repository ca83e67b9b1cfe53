namespace PririLix.IronVnc.Consoles.IDrac;

/// <summary>How the Redfish client authenticates its requests.</summary>
internal enum RedfishAuthentication
{
	/// <summary>HTTP Basic authentication on every request.</summary>
	Basic,
}
