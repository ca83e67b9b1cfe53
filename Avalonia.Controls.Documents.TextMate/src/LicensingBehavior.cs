using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using CynoNor.Licensing;

/// <summary>
/// Holds the public key used to verify license key signatures
/// </summary>
class LicenseKeyHolder
{
    public const string PublicKey = "AwAAAAEAAQABAACgpOJ+c/MPuDRg/wDeZAKs/qnZ9T2e6I+UzAgEYdzYkvtaQePZCeS5FOQyizuybIWpXfkg0/IwrpSCfjF5ZvNP4a2LikNb2B9Vv2g8JzSu2U/LU3nSbsVtCCSGh96RdSpZX3cTtY5fZ5tnNQuRE9E+bwOXp160RoLj8S6nJLwgYPpDkAfrIU+4SaWOfx1mN45Szh4O5ZCADFYOxxPGUu7pAB+M/uRPHBpji9pS8TnQgc4CTH97cjt6P3kGwzlZX8IjiOkqgwGYVOu0PxF9X/8Yy0ltz5xrw9t+Q2sGrFYenIm769p9nrYLbIlQPGQ3ciy4eoWfPmS+aaSRh+zsHbZ3";
}

/// <summary>
/// Encapsulates an application information encoded in the license key
/// </summary>
class AppLicenseEntry
{
    /// <summary>
    /// Application entry assembly name
    /// </summary>
    public string? EntryAssemblyName { get; set; }

    /// <summary>
    /// Application mac OS app id
    /// </summary>
    public string? MacOSAppId { get; set; }

    /// <inheritdoc />
    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append("{ ");
        // The separator is written only when both fields are present, so a single field prints as
        // "{ Name = x }".
        if (EntryAssemblyName != null)
            sb.Append($"{nameof(EntryAssemblyName)} = {EntryAssemblyName}");
        if (MacOSAppId != null)
        {
            if (EntryAssemblyName != null)
                sb.Append(", ");
            sb.Append($"{nameof(MacOSAppId)} = {MacOSAppId}");
        }
        sb.Append(" }");
        return sb.ToString();
    }
}

/// <summary>
/// Represents a license information encoded inside the license key
/// </summary>
class AvaloniaLicense
{
    /// <summary>
    /// License serial number
    /// </summary>
    public long Serial { get; set; }

    /// <summary>
    /// Customer license name
    /// </summary>
    public string Licensee { get; set; } = "";

    /// <summary>
    /// Subscription expiry date
    /// </summary>
    public DateTimeOffset? ExpiresAt { get; set; }

    /// <summary>
    /// This timestamp determines the last allowed build date for this license.
    /// </summary>
    public DateTimeOffset? MaximumBuildTimestamp { get; set; }

    /// <summary>
    /// Products available in this license
    /// </summary>
    public List<ProductEntry> Products { get; set; } = new List<ProductEntry>();

    /// <summary>
    /// Platforms available in this license key
    /// </summary>
    public List<PlatformEntry> Platforms { get; set; } = new List<PlatformEntry>();

    /// <summary>
    /// Applications licensed in this license key
    /// </summary>
    public List<AppLicenseEntry> Apps { get; set; } = new List<AppLicenseEntry>();

    /// <summary>
    /// Gets the highest subscription among the "product:" entries of this license.
    /// </summary>
    public bool TryGetHighestSubscription(out AvaloniaLicenseSubscription subscription)
    {
        subscription = 0;

        foreach (var p in Products)
        {
            if (p.ProductName is null || !p.ProductName.StartsWith("product:"))
                continue;

            // The prefix is matched case-sensitively, but the suffix is parsed ignoring case, so
            // "product:X" and "product:x" yield the same subscription.
            if (!Enum.TryParse<AvaloniaLicenseSubscription>(p.ProductName.Substring("product:".Length), true,
                    out var parsedSubscription))
                continue;

            // Relies on the enum's numeric order to rank subscriptions.
            if (parsedSubscription > subscription)
                subscription = parsedSubscription;
        }

        // A result of 0 means no recognised subscription entry was found.
        return subscription != 0;
    }

    /// <summary>
    /// Parses the license key.
    /// </summary>
    /// <param name="key">The license key.</param>
    /// <param name="publicKey">The public key used to verify the signature, or null for the default one.</param>
    /// <returns>The license information.</returns>
    /// <exception cref="LicenseException"></exception>
    public static AvaloniaLicense FromRuntimeKey(string key, string? publicKey = null)
    {
        // A null public key falls back to the key held in LicenseKeyHolder.
        return LicenseSerializer.Deserialize(key, publicKey ?? LicenseKeyHolder.PublicKey);
    }

    /// <summary>
    /// Gets the license with the latest expiry among the runtime keys that contains the given product
    /// and validates it for runtime usage.
    /// </summary>
    /// <exception cref="LicenseException">Thrown if no valid runtime key is found.</exception>
    public static AvaloniaLicense ActivateProduct(string product, DateTimeOffset buildDate, string? publicKey = null)
    {
        var keys = LoadRuntimeLicenses(publicKey);
        if (keys.Count == 0)
            throw new LicenseException(Strings.LicenseKeyNotFound);
        // Keys without an expiry sort as MinValue and so are tried last; this product match is
        // case-sensitive, whereas ValidateProduct ignores case.
        var license = keys.OrderByDescending(c => c.ExpiresAt ?? DateTimeOffset.MinValue)
            .FirstOrDefault(l => l.Products.Any(p => p.ProductName == product)) ?? throw new LicenseException(Strings.LicenseForProductNotFound(product));
        license.ValidateExpiry(buildDate);
        license.ValidateProduct(product);
        license.ValidateUsage(true, false);
        return license;
    }

    /// <summary>
    /// Validates the expiry, product, platform and application limitations of this license
    /// </summary>
    /// <param name="product">Product name</param>
    /// <param name="platform">Platform name</param>
    /// <param name="bundleIdentifier">Application bundle identifier</param>
    /// <param name="buildDate">Date to check the build date against</param>
    public void Validate(string product, string platform, string bundleIdentifier, DateTimeOffset? buildDate)
    {
        ValidateExpiry(buildDate);
        ValidateProduct(product);
        ValidatePlatform(platform);
        ValidateAppBundle(bundleIdentifier);
    }

    /// <summary>
    /// Validates the license expiration date and the build date
    /// </summary>
    /// <param name="buildDate">Date to check the build date against</param>
    public void ValidateExpiry(DateTimeOffset? buildDate)
    {
        ValidateTimestamps(buildDate, null, true);
    }

    internal void ValidateTimestamps(DateTimeOffset? buildDate, Func<DateTimeOffset>? now, bool validateBuildDate)
    {
        var current = now != null ? now() : DateTimeOffset.UtcNow;
        // Expiry is compared against the injected clock when one is given, otherwise against the
        // current UTC time.
        if (ExpiresAt.HasValue && ExpiresAt.Value < current)
            throw new LicenseException(Strings.LicenseExpired);

        if (validateBuildDate)
        {
            // A build date is only required when the license has no expiry date.
            if (!buildDate.HasValue && !ExpiresAt.HasValue)
                throw new LicenseException(Strings.LicenseBuildTimestampMissing);

            // A build later than MaximumBuildTimestamp is rejected; with no build date this check
            // is skipped.
            if (buildDate.HasValue && MaximumBuildTimestamp.HasValue && MaximumBuildTimestamp.Value < buildDate.Value)
                throw new LicenseException(Strings.LicenseBuildTimestampMissmatch);
        }
    }

    /// <summary>
    /// Checks the platform against the license key
    /// </summary>
    /// <param name="platform">Platform name</param>
    /// <exception cref="UnsupportedPlatformException">Thrown if platform name is not within the ones the license key allows</exception>
    public void ValidatePlatform(string platform)
    {
        // An empty platform list rejects every platform; an entry named "any", in any casing,
        // admits all of them.
        if (Platforms.All(p => p.PlatformName != platform && !string.Equals(p.PlatformName, PlatformEntry.AnyPlatform, StringComparison.OrdinalIgnoreCase)))
            throw new UnsupportedPlatformException(platform);
    }

    /// <summary>
    /// Checks the product against the license key
    /// </summary>
    /// <param name="product">The product name</param>
    /// <exception cref="MissingProductException">Thrown if product name is not within the ones the license key allows</exception>
    public void ValidateProduct(string product)
    {
        // An empty product list rejects every product.
        if (Products.All(p => !string.Equals(p.ProductName, product, StringComparison.OrdinalIgnoreCase)))
            throw new MissingProductException(product);
    }

    /// <summary>
    /// Verifies the "usage:runtime" and "usage:sdk" limitations declared in the key.
    /// </summary>
    public void ValidateUsage(bool isRuntime, bool isDesigner)
    {
        var hasRuntime = Products.Any(x => x.ProductName == "usage:runtime");
        var hasDesigner = Products.Any(x => x.ProductName == "usage:sdk");

        // Designer use needs "usage:sdk" and is refused whenever "usage:runtime" is also present.
        if (isDesigner && (!hasDesigner || hasRuntime))
            throw new LicenseException(Strings.UsageLimitationRuntimeRequired);

        // Runtime use needs an explicit "usage:runtime" entry.
        if (isRuntime && !hasRuntime)
            throw new LicenseException(Strings.UsageLimitationDeveloperToolsRequired);
    }

    /// <summary>
    /// Checks the entry assembly name and the bundle identifier against the licensed applications
    /// </summary>
    /// <param name="bundleIdentifier">Application bundle identifier</param>
    /// <exception cref="MissingAppException">Thrown if license key limits application launch to the specific set of applications</exception>
    public void ValidateAppBundle(string bundleIdentifier)
    {
        if (Apps.Count == 0)
            return; // no app limitations, nothing to check
        var entryAssemblyName = GetEntryAssemblyName();
        // Known test hosts skip the app check, since their entry assembly is the runner and not
        // the licensed application.
        if (TestHostDetector.IsTestHost(entryAssemblyName))
            return;

        // An app entry matches when its assembly name equals the entry assembly ignoring case and,
        // if a bundle id is given, its MacOSAppId equals it exactly; the check fails only if no
        // entry matches.
        if (Apps.All(app =>
                !string.Equals(app.EntryAssemblyName, entryAssemblyName, StringComparison.OrdinalIgnoreCase)
                || (!string.IsNullOrWhiteSpace(bundleIdentifier) && app.MacOSAppId != bundleIdentifier)))
            throw new MissingAppException(entryAssemblyName, bundleIdentifier);
    }

    string GetEntryAssemblyName()
    {
        var target = Assembly.GetEntryAssembly();
        if (target != null)
            return target.GetName().Name!;

        var targetName = Process.GetCurrentProcess().ProcessName;
        // The ".exe" suffix is matched without regard to case, so "App.EXE" becomes "App".
        if (targetName.ToLowerInvariant().EndsWith(".exe"))
            targetName = targetName.Substring(0, targetName.Length - 4);
        return targetName;
    }

    /// <summary>
    /// Gets all runtime keys shipped with the application
    /// </summary>
    /// <param name="publicKey">The public key used to verify the signatures, or null for the default one.</param>
    /// <returns>The parsed licenses.</returns>
    internal static IReadOnlyCollection<AvaloniaLicense> LoadRuntimeLicenses(string? publicKey = null)
    {
        var infos = new List<AvaloniaLicense>();
        if (publicKey == null)
            publicKey = LicenseKeyHolder.PublicKey;
        // Keys are read from consecutive indices starting at 0, and the first missing or empty
        // entry ends the scan, so any key after a gap is never seen.
        for (int c = 0; c < int.MaxValue; c++)
        {
            if (AppContext.GetData("CynoNor.Licensing.RuntimeKey_" + c)
                    is not string info
                || info.Length == 0)
                break;
            // A single malformed key throws and aborts loading all the others.
            var license = FromRuntimeKey(info, publicKey);
            infos.Add(license);
        }
        return infos;
    }

    /// <inheritdoc />
    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.AppendLine("AvaloniaLicenseInformation");
        sb.AppendLine("{");

        if(ExpiresAt.HasValue)
            sb.Append('\t').AppendLine($"{nameof(ExpiresAt)} = {ExpiresAt},");
        if (MaximumBuildTimestamp.HasValue)
            sb.Append('\t').AppendLine($"{nameof(MaximumBuildTimestamp)} = {MaximumBuildTimestamp},");
        if (Products.Count > 0)
        {
            sb.Append('\t').Append("Products = [ ");
            for (int c = 0; c < Products.Count; c++)
            {
                if (c != 0)
                    sb.Append(", ");
                // The explicit cast uses the implicit string conversion, so the product name is
                // printed.
                sb.Append((string)Products[c]);
            }
            sb.AppendLine(" ],");
        }
        if (Platforms.Count > 0)
        {
            sb.Append('\t').Append("Platforms = [ ");
            for (int c = 0; c < Platforms.Count; c++)
            {
                if (c != 0)
                    sb.Append(", ");
                sb.Append((string)Platforms[c]);
            }
            sb.AppendLine(" ],");
        }
        if (Apps.Count > 0)
        {
            sb.Append('\t').Append("Apps = [ ");
            for (int c = 0; c < Apps.Count; c++)
            {
                if (c != 0)
                    sb.Append(", ");
                sb.Append(Apps[c]);
            }
            sb.AppendLine(" ],");
        }
        sb.Append('\t').AppendLine($"{nameof(Licensee)} = {Licensee}");
        sb.Append('}');
        return sb.ToString();
    }
}

class PlatformEntry
{
    public const string AnyPlatform = "any";

    /// <summary>
    ///  License key platform name
    /// </summary>
    public string PlatformName { get; set; }

    /// <inheritdoc />
    public override string ToString() => PlatformName;

    public static implicit operator string(PlatformEntry product) => product.PlatformName;
    public static implicit operator PlatformEntry(string product)
        => new PlatformEntry { PlatformName = product };
}

class ProductEntry
{
    public const string DeveloperToolsProduct = "avalonia-developer-tools";
    public const string ParcelProduct = "avalonia-parcel";
    public const string VisualStudioExtProduct = "avalonia-vs-ext";
    public const string VsCodeExtensionProduct = "vscode-extension";
    public const string PreviewerProduct = "avalonia-previewer";
    public const string ParcelConsoleProduct = "avalonia-parcel-console";
    public const string DeveloperToolsConsoleProduct = "avalonia-developer-tools-console";
    public const string MediaControlsFeature = "Avalonia.Controls.Media";
    public const string WebViewControlsFeature = "Avalonia.Controls.WebView";
    public const string KeyboardControlsFeature = "Avalonia.Controls.Keyboard";
    public const string MarkdownControlsFeature = "Avalonia.Controls.Markdown";
    public const string TreeDataGridFeature = "Avalonia.Controls.TreeDataGrid";
    public const string ChartsFeature = "Avalonia.Controls.Charts";
    public const string PdfViewerFeature = "Avalonia.Controls.PdfViewer";
    public const string RichTextEditorFeature = "Avalonia.Controls.RichTextEditor";
    public const string HotReloadFeature = "CynoNor.DiagnosticsSupport.HotReload";

    /// <summary>
    /// Account-level telemetry opt-out feature.
    /// </summary>
    public const string TelemetryOptOutFeature = "feature:telemetry-optout";

    /// <summary>
    /// Account-level paid development tooling feature.
    /// </summary>
    public const string PaidToolingFeature = "feature:paid-tooling";

    /// <summary>
    /// License key product name
    /// </summary>
    public string ProductName { get; set; }

    /// <inheritdoc />
    public override string ToString() => ProductName;

    public static implicit operator string(ProductEntry product) => product.ProductName;
    public static implicit operator ProductEntry(string product)
        => new ProductEntry { ProductName = product };

    public static implicit operator ProductEntry(AvaloniaLicenseSubscription subscription)
        => new ProductEntry { ProductName = "product:" + subscription.ToString().ToLowerInvariant() };
}

class LicenseException : Exception
{
    public LicenseException([Localizable(true)]string message):base(message)
    {
        
    }
    
    public LicenseException([Localizable(true)]string message, Exception inner):base(message, inner)
    {
        
    }
}

partial class MissingProductException : LicenseException
{
    readonly string _product;
    public string Product => _product;
}

partial class UnsupportedPlatformException : LicenseException
{
    readonly string _platform;
    public string Platform => _platform;
}

partial class MissingAppException : LicenseException
{
    readonly string _assemblyName;
    readonly string _bundleIdentifier;
    public string AssemblyName => _assemblyName;
    public string BundleIdentifier => _bundleIdentifier;
}

static class LicenseSerializer
{
    static readonly DateTimeOffset Epoch = new(2013, 12, 5, 20, 16, 06, TimeSpan.Zero);

    public static AvaloniaLicense Deserialize(string key, string publicKey)
    {
        try
        {
            MemoryStream keyData;
            try
            {
                keyData = new MemoryStream(Convert.FromBase64String(key));
            }
            catch(Exception e)
            {
                // Only a bad base64 string is reported as corrupted; all later read failures count
                // as malformed.
                throw new LicenseException(Strings.LicenseCorrupted, e);
            }


            using var reader = new BinaryReader(keyData);

            if (reader.ReadInt32() != 1)
                throw new LicenseException(Strings.LicenseKeyUnknownVersion);

            // Layout is an Int32 version (must be 1), then an Int32-length-prefixed payload, then
            // an Int32-length-prefixed signature.
            var payload = reader.ReadBytes(reader.ReadInt32());
            var signature = reader.ReadBytes(reader.ReadInt32());

            var pReader = new BinaryReader(
                new GZipStream(new MemoryStream(payload), CompressionMode.Decompress));

            // The first Int32 of the decompressed payload must be 1; only then is the signature
            // checked, and it covers the compressed payload bytes as stored in the key.
            if (pReader.ReadInt32() == 1)
                VerifyPayloadSignature(payload, signature, publicKey);
            else
                throw new LicenseException(Strings.LicenseKeyUnknownCompressionMethod);

            // Fields are read in a fixed order that must match the writer: serial, licensee,
            // expiry, maximum build timestamp, then the apps, platforms and products lists.
            var license = new AvaloniaLicense()
            {
                Serial = pReader.ReadInt64(),
                Licensee = pReader.ReadString(),
                ExpiresAt = ReadTimestamp(pReader),
                MaximumBuildTimestamp = ReadTimestamp(pReader)
            };

            var count = pReader.ReadInt32();
            license.Apps = new();
            for (int c = 0; c < count; c++)
                license.Apps.Add(new()
                    { EntryAssemblyName = pReader.ReadString(), MacOSAppId = pReader.ReadString() });

            count = pReader.ReadInt32();
            license.Platforms = new();
            for (int c = 0; c < count; c++)
                license.Platforms.Add(new()
                    {
                        PlatformName = pReader.ReadString()
                    });

            count = pReader.ReadInt32();
            license.Products = new();
            for (int c = 0; c < count; c++)
                license.Products.Add(new()
                    {
                        ProductName = pReader.ReadString()
                    });

            return license;
        }
        catch (LicenseException)
        {
            throw;
        }
        catch (Exception e)
        {
            throw new LicenseException(Strings.LicenseTokenMalformed, e);
        }
    }

    static void VerifyPayloadSignature(byte[] payload, byte[] signature, string publicKey)
    {
        // Browser builds verify through their own verifier; elsewhere the check is RSA-PSS with
        // SHA-512.
        if (OperatingSystem.IsBrowser())
        {
            if (!BrowserRsaSignatureVerifier.Verify(RsaParams(publicKey), payload, signature))
                throw new LicenseException(Strings.LicenseSignatureMismatch);
            return;
        }

        using var rsa = RSA.Create();
        rsa.ImportParameters(RsaParams(publicKey));
        if (!rsa.VerifyData(payload, signature, HashAlgorithmName.SHA512, RSASignaturePadding.Pss))
            throw new LicenseException(Strings.LicenseSignatureMismatch);
    }

    static DateTimeOffset? ReadTimestamp(BinaryReader reader)
    {
        var seconds = reader.ReadUInt32();
        // Zero means the timestamp is absent; any other value is seconds after Epoch, so 3600 is
        // one hour after it.
        return seconds == 0 ? null : Epoch.AddSeconds(seconds);
    }

    static RSAParameters RsaParams(string key)
    {
        // The key holds an Int32-length-prefixed exponent followed by an Int32-length-prefixed
        // modulus.
        var stream = new BinaryReader(new MemoryStream(Convert.FromBase64String(key)));
        return new RSAParameters
        {
            Exponent = stream.ReadBytes(stream.ReadInt32()),
            Modulus = stream.ReadBytes(stream.ReadInt32()),
        };
    }
}

class TestHostDetector
{
    public static bool IsTestHost(string? name)
    {
        // A null name never counts as a test host.
        return name != null && TestHostNames.Contains(name.ToLowerInvariant());
    }

    static readonly HashSet<string> TestHostNames = new HashSet<string>(
        new[]
        {
            "testhost", "testhost.x86", "testhost.x64", "testhost.arm64", "vstest.console", "nunit-console",
            "nunit3-console", "ReSharperTestRunner"
        }.Select(x => x.ToLowerInvariant()));
}
