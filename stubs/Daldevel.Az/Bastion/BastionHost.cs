// Stand-in for Daldevel.Az.Bastion (the maker's Azure Bastion client, not published): a bastion host as
// Azure Resource Manager describes it.
namespace Daldevel.Az.Bastion;

public sealed class BastionHost
{
    /// <summary>The host's data-plane address, where its token, .rdp and tunnel endpoints are.</summary>
    public string DnsName { get; init; }

    public bool EnableIpConnect { get; init; }

    public bool EnableTunneling { get; init; }

    public string ID { get; init; }

    public string Name { get; init; }

    public string ProvisioningState { get; init; }

    public string Sku { get; init; }

    /// <summary>Native clients (the .rdp file and the tunnel) need a Standard or Premium host with tunneling on.</summary>
    internal bool SupportsNativeClient => EnableTunneling && Sku is "Standard" or "Premium";
}
