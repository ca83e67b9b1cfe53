namespace PririLix.IronVnc.Consoles.IDrac;

/// <summary>Which iDRAC API issues the console ticket.</summary>
public enum IDracConsoleApi
{
	/// <summary>Probes Redfish first and picks Redfish or Legacy from the firmware.</summary>
	Auto,

	/// <summary>A temporary KVM session from Redfish, then the <c>console</c> page.</summary>
	Redfish,

	/// <summary>The iDRAC ≤ 8 <c>sysmgmt</c> JSON API.</summary>
	Legacy,
}
