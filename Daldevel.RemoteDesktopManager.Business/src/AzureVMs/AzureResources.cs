using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.AzureVMs
{
    /// <summary>
    /// The resources the Azure management API returns (id, name, location and their properties), as
    /// AzureVMsApiClient deserializes them.
    /// </summary>
    public class AzureVirtualMachine
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Location { get; set; } = string.Empty;
        public AzureVMProperties? Properties { get; set; }
    }

    public class AzureNetworkInterface
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public AzureNicProperties? Properties { get; set; }
    }

    public class AzureNicIpConfiguration
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public AzureNicIpProperties? Properties { get; set; }
    }

    public class AzurePublicIpAddress
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public AzurePublicIpProperties? Properties { get; set; }
    }

    public class AzureResourceGroup
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Location { get; set; } = string.Empty;
        public AzureResourceGroupProperties? Properties { get; set; }
    }

    public class AzureVMOSDisk
    {
        public string Name { get; set; } = string.Empty;
        public string OsType { get; set; } = string.Empty;
        public AzureVMManagedDisk? ManagedDisk { get; set; }
    }
}
