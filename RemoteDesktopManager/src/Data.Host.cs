/*
 * Defines numeric codes for host lookups and host actions, Hyper-V host and version choices, audio
 * levels, browser emulation modes, iLO versions, installer search filters and inventory
 * authentication kinds.
 */
using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
    public enum HostValue
    {
        Name,
        Address,
        IP,
    }

    public enum HostAction
    {
        SubConnectionToLaunch,
        Template,
        OpenHostConnection,
        OpenHostConnectionUsingTemplates,
        LaunchConnection,
        LaunchTemplate,
    }

	public enum HyperVHostType
	{
		Default = 0,
		HyperVHost = 1,
		VirtualMachineIP = 2,
		Local,
		VMBus,
		IpAddress,
	}

	public enum HyperVVersion
	{
		Default,
		V1,
		V2,
		None,
		Auto,
	}

	public enum HpRGSAudio
	{
		Low,
		Medium,
		High,
	}

	public enum IEBrowserEmulationMode
	{
		IE7,
		IE8,
		IE9,
		IE10,
		IE11,
		IE11Edge,
		Custom,
		/// <summary>
		/// Default is the last member, 7, so a zero value of this type means IE7, not Default.
		/// </summary>
		Default
	}

	public enum ILOVersion
	{
		Default,
		/// <summary>
		/// Version2 is 1 and Version5 is 3, so a member's number is not its version. ILO5 shares 4
		/// with iLO5.
		/// </summary>
		Version2,
		Version4,
		Version5,
		iLO5,
		ILO5 = iLO5,
	}

	public enum CustomInstallerSearchType
	{
		All,
		RDM,
		PVM
	}

	[ProductFeatureTarget]
	public enum InventoryAuthenticationType
	{
		Unknown = 0,
		SSH = 1,
		CIM = 2,
		SNMP = 3,
		LocalAccount = 4,
		Domain = 5
	}
}
