// Stand-in for Daldevel.Az.Bastion (the maker's Azure Bastion client, not published): the target a
// bastion connects to, named by subscription, resource group and name (or an IP address).
using System.Net;

namespace Daldevel.Az.Bastion;

public sealed class VirtualMachine
{
    public VirtualMachine(string subscriptionID, string resourceGroup, string name)
    {
        SubscriptionID = subscriptionID;
        ResourceGroup = resourceGroup;
        Name = name;
    }

    /// <summary>True when the name is an IP address, which a bastion reaches only with IP-based connection on.</summary>
    public bool IsIPAddress => IPAddress.TryParse(Name, out _);

    public string Name { get; }

    public string ResourceGroup { get; }

    /// <summary>The Resource Manager ID of the machine, or its IP address.</summary>
    public string ResourceID => IsIPAddress ? Name : $"/subscriptions/{SubscriptionID}/resourceGroups/{ResourceGroup}/providers/Microsoft.Compute/virtualMachines/{Name}";

    public string SubscriptionID { get; }

    public override string ToString() => ResourceID;
}
