namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The virtualization platform of an asset that is a virtual machine: the platforms the entry types
    /// connect to. Its names are what the asset's VirtualMachineType stores; None and Unknown are never offered.
    /// </summary>
    public enum VirtualMachineType
    {
        None,
        Unknown,
        HyperV,
        VirtualBox,
        VirtualPC,
        VMware,
        XenServer,
    }
}
