/*
 * Plain data classes shaped like the properties of an Azure network interface and the objects it
 * refers to: IP configuration, public IP, subnet, DNS settings, security group and virtual
 * machine. They hold no logic. Each class has a public parameterless constructor and settable
 * properties. Strings start empty and nested objects and lists are nullable, so readers must
 * null-check the nested parts but can use the strings directly.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.AzureVMs
{
    public class AzureNicProperties
    {
        /// <summary>
        /// Nullable; stays null unless a value is assigned.
        /// </summary>
        public AzureNicDnsSettings? DnsSettings { get; set; }
        /// <summary>
        /// Both flags default to false when never set.
        /// </summary>
        public bool EnableAcceleratedNetworking { get; set; }
        public bool EnableIPForwarding { get; set; }
        public List<AzureNicIpConfiguration>? IpConfigurations { get; set; }
        public string MacAddress { get; set; } = string.Empty;
        public AzureNicSecurityGroup? NetworkSecurityGroup { get; set; }
        public string NicType { get; set; } = string.Empty;
        public string ProvisioningState { get; set; } = string.Empty;
        public AzureNicVmReference? VirtualMachine { get; set; }

        public AzureNicProperties()
        {

        }
    }

    /// <summary>
    /// Properties of one IP configuration on the interface. Primary marks the configuration that is
    /// the main one.
    /// </summary>
    public class AzureNicIpProperties
    {
        public bool Primary { get; set; }
        public string PrivateIPAddress { get; set; } = string.Empty;
        public string PrivateIPAddressVersion { get; set; } = string.Empty;
        public string PrivateIPAllocationMethod { get; set; } = string.Empty;
        /// <summary>
        /// Holds only a reference to the public IP, not its address. The address itself sits in a
        /// separate public IP properties object.
        /// </summary>
        public AzurePublicIpReference? PublicIPAddress { get; set; }
        public AzureSubnetReference? Subnet { get; set; }

        public AzureNicIpProperties()
        {
        }
    }

    /// <summary>
    /// Carries only the Id of the referenced public IP resource.
    /// </summary>
    public class AzurePublicIpReference
    {
        public string Id { get; set; } = string.Empty;

        public AzurePublicIpReference()
        {
        }
    }

    /// <summary>
    /// Carries only the Id of the subnet.
    /// </summary>
    public class AzureSubnetReference
    {
        public string Id { get; set; } = string.Empty;

        public AzureSubnetReference()
        {
        }
    }

    /// <summary>
    /// DNS details of the interface. Both server lists are nullable and stay null until assigned.
    /// </summary>
    public class AzureNicDnsSettings
    {
        public List<string>? AppliedDnsServers { get; set; }
        public List<string>? DnsServers { get; set; }
        public string InternalDomainNameSuffix { get; set; } = string.Empty;

        public AzureNicDnsSettings()
        {
        }
    }

    /// <summary>
    /// Carries only the Id of the network security group.
    /// </summary>
    public class AzureNicSecurityGroup
    {
        public string Id { get; set; } = string.Empty;

        public AzureNicSecurityGroup()
        {
        }
    }

    /// <summary>
    /// Carries only the Id of the virtual machine the interface belongs to.
    /// </summary>
    public class AzureNicVmReference
    {
        public string Id { get; set; } = string.Empty;

        public AzureNicVmReference()
        {
        }
    }
}
