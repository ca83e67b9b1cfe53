using System.Security.Cryptography;
using System.Text.Json;
using CynoNor.Licensing;

/// <summary>
/// One licence key read from AppContext data (CynoNor.Licensing.RuntimeKey_0, _1, … up to the first
/// missing or empty one). A key is "payload.signature", both base64: the payload is JSON and the
/// signature is RSA-SHA256 over the payload bytes, checked against the verification key the caller
/// passes. Without a verification key no key can be checked, so every key found is refused.
/// </summary>
internal sealed class LicenseEntry
{
    public DateTimeOffset? PublishDate { get; init; }

    public DateTimeOffset? ExpiresAt { get; init; }

    public List<Record> Records { get; init; } = [];

    public string? Product { get; private set; }

    public bool DisplayWatermark { get; private set; }

    public bool WatermarkDismissible { get; private set; }

    public static IReadOnlyCollection<LicenseEntry> OpenLicenseBuilds(string? verificationKey)
    {
        var builds = new List<LicenseEntry>();
        for (var i = 0; AppContext.GetData("CynoNor.Licensing.RuntimeKey_" + i) is string key && key.Length > 0; i++)
            builds.Add(Read(key, verificationKey));

        return builds;
    }

    private static LicenseEntry Read(string key, string? verificationKey)
    {
        var parts = key.Split('.');
        if (verificationKey is null || parts.Length != 2)
            throw new LicenseException(Strings.LicenseKeySignatureInvalid);

        try
        {
            var payload = Convert.FromBase64String(parts[0]);
            using var rsa = RSA.Create();
            rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(verificationKey), out _);
            if (!rsa.VerifyData(payload, Convert.FromBase64String(parts[1]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                throw new LicenseException(Strings.LicenseKeySignatureInvalid);

            return JsonSerializer.Deserialize<LicenseEntry>(payload) ?? throw new LicenseException(Strings.LicenseKeySignatureInvalid);
        }
        catch (Exception e) when (e is FormatException or CryptographicException or JsonException)
        {
            throw new LicenseException(Strings.LicenseKeySignatureInvalid, e);
        }
    }

    /// <summary>
    /// The licence ends at the given moment, or at its own expiry if that comes first; past that
    /// moment it is refused.
    /// </summary>
    public void WithExpiration(DateTimeOffset expiration)
    {
        var end = ExpiresAt is { } expiresAt && expiresAt < expiration ? expiresAt : expiration;
        if (end < DateTimeOffset.UtcNow)
            throw new LicenseException(Strings.LicenseKeyExpired);
    }

    public void WithProduct(string product)
    {
        if (!Records.Any(r => r.ProductPackage == product))
            throw new LicenseException(Strings.ProductNotLicensed);

        Product = product;
    }

    public void WithDisplayWatermarkBehavior(bool display, bool dismissible)
    {
        DisplayWatermark = display;
        WatermarkDismissible = dismissible;
    }

    internal sealed class Record
    {
        public string? ProductPackage { get; init; }
    }
}
