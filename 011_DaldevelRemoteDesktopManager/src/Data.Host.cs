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
    }

	public enum HyperVHostType
	{
		Default = 0,
		HyperVHost = 1,
		VirtualMachineIP = 2
	}

	public enum HyperVVersion
	{
		Default,
		V1,
		V2,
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
		Default
	}

	public enum ILOVersion
	{
		Default,
		Version2,
		Version4,
		Version5,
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
