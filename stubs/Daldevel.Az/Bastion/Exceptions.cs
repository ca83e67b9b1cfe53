// Stand-in for Daldevel.Az.Bastion (the maker's Azure Bastion client, not published): the errors a
// bastion host or its tunnel gives back.
using System;

namespace Daldevel.Az.Bastion;

/// <summary>The tunnel could not get its token or carry the traffic.</summary>
public class BastionTunnelException : Exception
{
    public BastionTunnelException(string message, Exception innerException = null)
        : base(message, innerException)
    {
    }
}

/// <summary>The bastion host exists but is not in the Succeeded provisioning state.</summary>
public class BastionNotProvisionedException : Exception
{
    public BastionNotProvisionedException(string provisioningState)
        : base($"Bastion host is not provisioned (state: {provisioningState})")
    {
        ProvisioningState = provisioningState;
    }

    public string ProvisioningState { get; }
}

/// <summary>The bastion host's SKU or settings don't allow native client connections.</summary>
public class BastionNotSupportedException : Exception
{
    public BastionNotSupportedException(string sku, bool nativeClientSupport)
        : base($"Bastion host SKU must be Standard or Premium with native client support (SKU: {sku}, native client: {nativeClientSupport})")
    {
        Sku = sku;
        NativeClientSupport = nativeClientSupport;
    }

    public bool NativeClientSupport { get; }

    public string Sku { get; }
}

/// <summary>The target is an IP address and the bastion host has IP-based connection turned off.</summary>
public class BastionIPConnectNotSupportedException : Exception
{
    public BastionIPConnectNotSupportedException()
        : base("Bastion host does not allow IP-based connections")
    {
    }
}
