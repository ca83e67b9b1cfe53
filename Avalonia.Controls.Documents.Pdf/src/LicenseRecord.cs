using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using CynoNor.Licensing;

/// <summary>
/// Information carried by a license key.
/// </summary>
internal partial class LicenseRecord
{
    /// <summary>
    /// Reads AppContext entries RuntimeKey_0, RuntimeKey_1, … and stops at the first missing,
    /// non-string or empty one, so later keys after a gap are ignored. Any key that fails to parse
    /// throws.
    /// </summary>
    internal static IReadOnlyCollection<LicenseRecord> LoadRuntimeLicenses(string? defaultKey = null)
    {
        var list = new List<LicenseRecord>();
        // This is the signature verification key, not a license.
        defaultKey ??= LicenseKeyData.PublicKeyBlob;

        for (var i = 0; i < int.MaxValue; i++)
        {
            if (AppContext.GetData("CynoNor.Licensing.RuntimeKey_" + i) is not string license || license.Length <= 0)
                break;

            var license2 = ParseLicense(license, defaultKey);
            list.Add(license2);
        }

        return list;
    }

    public long LicenseId { get; set; }

    /// <summary>
    /// License user information.
    /// </summary>
    public string Licensee { get; set; } = "";

    /// <summary>
    /// The timestamp when this license expires. If the license is expired, validation throws an exception.
    /// </summary>
    public System.DateTimeOffset? ExpiresAt { get; set; }

    /// <summary>
    /// The maximum build time (UTC) for the license. If not set (<see cref="Nullable{DateTimeOffset}.HasValue">HasValue == false</see>), the license is not restricted to a certain build time.
    /// </summary>
    public System.DateTimeOffset? MaximumBuildTimestamp { get; set; }

    /// <summary>
    /// A list of subscriptions enabled in the license. This can include subscriptions to the SDK or specific modules such as Parcel or the HotReloader.
    /// </summary>
    public List<LicenseEntitlement> Products { get; set; } = [];

    /// <summary>
    /// List of licensed platforms.
    /// This license is only valid for these platforms. If "any" is included, it is valid for all platforms.
    /// </summary>
    public List<Platform2> Platforms { get; set; } = [];

    /// <summary>
    /// Defines this license as a "project-limited" license. If this collection is not empty, the license is only valid for projects that contain an app with a matching entry assembly name, and if specified matching bundle identifier (for MacOS).
    /// </summary>
    public List<ApplicationEntry> Apps { get; set; } = [];

    /// <summary>
    /// Picks the highest subscription value among "product:" entries; names that don't parse are
    /// skipped. Returns false when the best found is None.
    /// </summary>
    public bool TryGetSubscription(out AvaloniaLicenseSubscription subscription)
    {
        subscription = default;

        foreach (var product in Products)
        {
            // Null ids and ids without the prefix are skipped.
            if (product.Id?.StartsWith("product:") != true)
                continue;

            var subscription2 =
                product.Id.Substring("product:".Length);

            if (Enum.TryParse<AvaloniaLicenseSubscription>(subscription2, ignoreCase: true, out var productIdentifier)
                && productIdentifier > subscription)
                subscription = productIdentifier;
        }

        return subscription != AvaloniaLicenseSubscription.None;
    }

    public static LicenseRecord ParseLicense(string encodedLicense, string? keyBinaryEncoded = null)
    {
        return LicenseReader.ReadLicense(encodedLicense, keyBinaryEncoded ?? LicenseKeyData.PublicKeyBlob);
    }

    /// <summary>
    /// Runs the checks in this order, so a date failure is reported before any product, platform or
    /// app failure.
    /// </summary>
    public void Validate(string product, string platform, string? bundleIdentifier, DateTimeOffset? buildTimestamp)
    {
        ValidateBuildTimestamp(buildTimestamp);
        ValidateProduct(product);
        ValidatePlatform(platform);
        ValidateApp(bundleIdentifier);
    }

    public void ValidateBuildTimestamp(DateTimeOffset? buildTimestamp)
    {
        ValidateDates(buildTimestamp, null, true);
    }

    /// <summary>
    /// getNow lets callers fix the current time; when it is null, UtcNow is used.
    /// </summary>
    internal void ValidateDates(DateTimeOffset? buildTimestamp, Func<DateTimeOffset>? getNow, bool checkBuildTimestamp)
    {
        var now = getNow != null ? getNow() : DateTimeOffset.UtcNow;

        if (ExpiresAt.HasValue && ExpiresAt.Value < now)
            throw new LicenseException(Strings.LicenseKeyExpired);

        if (checkBuildTimestamp)
        {
            // Without a build timestamp, only a license with an expiry passes.
            if (!buildTimestamp.HasValue && !ExpiresAt.HasValue)
                throw new LicenseException(Strings.ProductBuildTimeInvalid);

            // A missing MaximumBuildTimestamp leaves build time unrestricted.
            if (buildTimestamp.HasValue && MaximumBuildTimestamp.HasValue
                && MaximumBuildTimestamp.Value < buildTimestamp.Value)
                throw new LicenseException(Strings.ProductBuildExpired);
        }
    }

    public void ValidatePlatform(string platform)
    {
        // Platform names match case-sensitively, but "any" matches in any case. An empty Platforms
        // list rejects every platform.
        if (Platforms.All(p => p.Name != platform && !string.Equals(p.Name, Platform2.Any, StringComparison.OrdinalIgnoreCase)))
            throw new PlatformNotFoundException(platform);
    }

    public void ValidateProduct(string product)
    {
        // Matching ignores case. An empty Products list rejects every product.
        if (Products.All(p => !string.Equals(p.Id, product, StringComparison.OrdinalIgnoreCase)))
            throw new ProductNotFoundException(product);
    }

    /// <summary>
    /// An SDK check also fails for keys that carry runtime usage. Both checks may run in one call.
    /// </summary>
    public void ValidateUsage(bool runtime, bool sdk)
    {
        var hasRuntimeUsage = Products.Any(x => x.Id == "usage:runtime");
        var hasSdkUsage = Products.Any(x => x.Id == "usage:sdk");

        if (sdk && (!hasSdkUsage || hasRuntimeUsage))
            throw new LicenseException(Strings.LicenseKeyTypeExpectedSdk);

        if (runtime && !hasRuntimeUsage)
            throw new LicenseException(Strings.LicenseKeyTypeExpectedRuntime);
    }

    public void ValidateApp(string? bundleIdentifier)
    {
        // An empty Apps list means the license is not project-limited.
        if (Apps.Count == 0)
            return;

        var entryAssemblyName = GetEntryAssemblyName();

        // When the entry name is a test host, the app check is skipped.
        if (TestHostDetector.IsTestHost(entryAssemblyName))
            return;

        // An entry matches when its assembly name matches ignoring case. When a non-blank bundle
        // identifier is given, its MacOSAppId must also be exactly equal to it.
        if (Apps.All(app =>
                !string.Equals(app.EntryAssemblyName, entryAssemblyName, StringComparison.OrdinalIgnoreCase)
                || (!string.IsNullOrWhiteSpace(bundleIdentifier) && app.MacOSAppId != bundleIdentifier)))
            throw new AppNotFoundException(entryAssemblyName, bundleIdentifier);
    }

    /// <summary>
    /// When there is no entry assembly, falls back to the process name with a trailing ".exe"
    /// removed, in any letter case.
    /// </summary>
    private string GetEntryAssemblyName()
    {
        var assembly = Assembly.GetEntryAssembly();
        if (assembly != null)
            return assembly.GetName().Name!;

        var processName = Process.GetCurrentProcess().ProcessName;
        if (processName.ToLowerInvariant().EndsWith(".exe"))
            processName = processName.Substring(0, processName.Length - 4);

        return processName;
    }

    /// <inheritdoc />
    public override string ToString()
    {
        var builder = new StringBuilder();

        builder.AppendLine("AvaloniaLicenseInformation");
        builder.AppendLine("{");

        if (ExpiresAt.HasValue)
            builder.Append('\t').AppendLine($"{nameof(ExpiresAt)} = {ExpiresAt},");

        if (MaximumBuildTimestamp.HasValue)
            builder.Append('\t').AppendLine($"{nameof(MaximumBuildTimestamp)} = {MaximumBuildTimestamp},");

        if (Products.Count > 0)
        {
            builder.Append('\t').Append("Products = [ ");
            for (var i = 0; i < Products.Count; i++)
            {
                if (i != 0) builder.Append(", ");
                // The cast selects the implicit string conversion, so a null Id appends nothing.
                builder.Append((string?)Products[i]);
            }
            builder.AppendLine(" ],");
        }

        if (Platforms.Count > 0)
        {
            builder.Append('\t').Append("Platforms = [ ");
            for (var i = 0; i < Platforms.Count; i++)
            {
                if (i != 0) builder.Append(", ");
                builder.Append((string?)Platforms[i]);
            }
            builder.AppendLine(" ],");
        }

        if (Apps.Count > 0)
        {
            builder.Append('\t').Append("Apps = [ ");
            for (var i = 0; i < Apps.Count; i++)
            {
                if (i != 0) builder.Append(", ");
                builder.Append((object)Apps[i]);
            }
            builder.AppendLine(" ],");
        }

        builder.Append('\t').AppendLine($"{nameof(Licensee)} = {Licensee}");
        builder.Append('}');

        return builder.ToString();
    }
}
