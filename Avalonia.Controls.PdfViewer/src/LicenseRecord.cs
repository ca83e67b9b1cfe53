#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using CynoNor.Licensing;

/// <summary>
/// A licence installed for this process, and the checks a product runs against it.
/// </summary>
internal class LicenseRecord
{
    private const string RuntimeKeyPrefix = "CynoNor.Licensing.RuntimeKey_";

    public DateTimeOffset? IssuedAt { get; init; }

    public DateTimeOffset? ExpiresAt { get; init; }

    public DateTimeOffset? MaximumBuildTimestamp { get; init; }

    public IReadOnlyList<LicenseEntitlement> Entitlements { get; init; } = [];

    public bool IsVerified { get; private set; }

    public bool IsEmbedded { get; private set; }

    /// <summary>
    /// Reads the keys the host put in AppContext (RuntimeKey_0, RuntimeKey_1, ... up to the first
    /// missing one). Each key must carry a signature made with the vendor's key; publicKey null
    /// means the vendor key built into the product, which this copy of the licensing code does not
    /// hold, so a key that is present is refused rather than trusted.
    /// </summary>
    internal static IReadOnlyCollection<LicenseRecord> FindInstalled(string? publicKey)
    {
        if (AppContext.GetData(RuntimeKeyPrefix + 0) is string key && key.Length > 0)
        {
            // No key can be verified without the vendor's public key.
            throw new LicenseException(Strings.LicenseKeyInvalid);
        }

        return [];
    }

    /// <summary>
    /// Fails when the licence has expired at now, or when this build is newer than the licence
    /// allows.
    /// </summary>
    public void CheckBuildDate(DateTimeOffset now)
    {
        if (ExpiresAt < now)
        {
            throw new LicenseException(Strings.LicenseKeyExpired);
        }

        if (MaximumBuildTimestamp < now)
        {
            throw new LicenseException(Strings.ProductBuildExpired);
        }
    }

    public void CheckProduct(string productId)
    {
        if (!Entitlements.Any(e => string.Equals(e.ProductId, productId, StringComparison.OrdinalIgnoreCase)))
        {
            throw new LicenseException(Strings.ProductLimits(productId));
        }
    }

    public void MarkVerifiedEmbedded(bool verified, bool embedded)
    {
        IsVerified = verified;
        IsEmbedded = embedded;
    }
}

/// <summary>
/// One product a licence grants.
/// </summary>
internal sealed record LicenseEntitlement(string ProductId);
