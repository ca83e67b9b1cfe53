/*
 * Represents a decoded license key and checks it against the running product, platform and
 * application. LicenseDecoder.Decode turns a base64 key into an AvaloniaLicense after verifying
 * its signature with the built-in or a supplied public key. LoadRuntimeLicenses does this for each
 * key stored in AppContext data. Validate then throws a LicenseException or a subclass when the
 * license is expired, too old for the build, or lacks the product, platform or app.
 * LicensedProduct and LicensedPlatform wrap plain names and convert to and from strings, which
 * lets them be compared and printed as text.
 */
using CynoNor.Licensing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;

/// <summary>
/// A CynoNor license key.
/// </summary>
internal class AvaloniaLicense
{
    /// <summary>
    /// Base64 public key used when callers pass none. GetPublicKeyParameters reads it as a
    /// length-prefixed exponent followed by a length-prefixed modulus.
    /// </summary>
    private const string DefaultPublicKey = "AwAAAAEAAQABAACgpOJ+c/MPuDRg/wDeZAKs/qnZ9T2e6I+UzAgEYdzYkvtaQePZCeS5FOQyizuybIWpXfkg0/IwrpSCfjF5ZvNP4a2LikNb2B9Vv2g8JzSu2U/LU3nSbsVtCCSGh96RdSpZX3cTtY5fZ5tnNQuRE9E+bwOXp160RoLj8S6nJLwgYPpDkAfrIU+4SaWOfx1mN45Szh4O5ZCADFYOxxPGUu7pAB+M/uRPHBpji9pS8TnQgc4CTH97cjt6P3kGwzlZX8IjiOkqgwGYVOu0PxF9X/8Yy0ltz5xrw9t+Q2sGrFYenIm769p9nrYLbIlQPGQ3ciy4eoWfPmS+aaSRh+zsHbZ3";

    /// <summary>
    /// The identifier of the license.
    /// </summary>
    public long LicenseId { get; set; }

    /// <summary>
    /// The licensee.
    /// </summary>
    public string Licensee { get; set; } = "";

    /// <summary>
    /// If the license is a subscription – the expiration date of the license.
    /// </summary>
    public DateTimeOffset? ExpiresAt { get; set; }

    /// <summary>
    /// If the license is non-expiring –
    /// the maximum build date of a CynoNor version stamped with the license.
    /// </summary>
    public DateTimeOffset? MaximumBuildTime { get; set; }

    /// <summary>
    /// The products allowed by the license key.
    /// </summary>
    public List<LicensedProduct> Products { get; set; } = new();

    /// <summary>
    /// The platform allowed by the license key.
    /// </summary>
    public List<LicensedPlatform> Platforms { get; set; } = new();

    /// <summary>
    /// The application ids allowed by the license key.
    /// </summary>
    public List<AvaloniaLicenseApp> Apps { get; set; } = new();

    /// <summary>
    /// Whether a subscription product has been licensed.
    /// </summary>
    /// <param name="subscription">The license key's subscription type.</param>
    public bool TryGetSubscription(out AvaloniaLicenseSubscription subscription)
    {
        // Starts at the enum's default value, which also serves as the "none found" result.
        subscription = default;

        foreach (LicensedProduct product in Products)
        {
            // Only names with the exact, case-sensitive prefix product: count as subscriptions;
            // ordinary product names are skipped.
            if (product.Name is null || !product.Name.StartsWith("product:"))
            {
                continue;
            }

            // Parses the text after the prefix case-insensitively, so product:X and product:x give
            // the same value. Enum.TryParse also accepts numeric text.
            var s = Enum.TryParse<AvaloniaLicenseSubscription>(product.Name["product:".Length..], ignoreCase: true, out var value);

            // Keeps the largest value seen: with entries parsing to 1 and 3, in either order, the
            // result is 3. Values at or below the default are never taken.
            if (!s || value <= subscription)
            {
                continue;
            }

            subscription = value;
        }

        // True only when some entry parsed to a value above the default.
        return subscription != default;
    }

    /// <summary>
    /// Parse a license string into a CynoNor license information.
    /// </summary>
    /// <param name="key">The license key.</param>
    /// <param name="publicKey">Corresponding public key.</param>
    /// <exception cref="LicenseException">Thrown if the key is not valid or supported.</exception>
    public static AvaloniaLicense Decode(string key, string? publicKey = null)
    {
        // A null publicKey selects DefaultPublicKey; any decoding failure surfaces as a
        // LicenseException.
        return LicenseDecoder.Decode(key, publicKey ?? DefaultPublicKey);
    }

    /// <summary>
    /// Verify if the current license matches specific requirements.
    /// </summary>
    /// <param name="product">The product id that must be licensed.</param>
    /// <param name="platform">The target platform id that must be licensed.</param>
    /// <param name="bundleIdentifier">The app bundle identifier that must be licensed, leave blank to avoid check.</param>
    /// <param name="maximumBuildDate">The maximum CynoNor build date.</param>
    /// <exception cref="LicenseException">Thrown if the license key is not valid or doesn't satisfy the license requirements.</exception>
    public void Validate(string product, string platform, string bundleIdentifier, DateTimeOffset? maximumBuildDate)
    {
        // Checks run in a fixed order and the first failure throws. An expired key therefore
        // reports expiry even if it also lacks the product.
        if (ExpiresAt.HasValue)
        {
            if (ExpiresAt.Value < DateTimeOffset.UtcNow)
            {
                throw new LicenseException(Strings.LicenseKeyExpired);
            }
        }

        // A license without expiry needs a build date from the caller; a license with ExpiresAt
        // passes without one.
        if (!maximumBuildDate.HasValue && !ExpiresAt.HasValue)
        {
            throw new LicenseException(Strings.ProductBuildTimeInvalid);
        }

        // Runs only when both dates exist, so a license without MaximumBuildTime accepts any
        // build. A limit one second before maximumBuildDate fails; an equal one passes.
        if (maximumBuildDate.HasValue && MaximumBuildTime.HasValue)
        {
            if (MaximumBuildTime.Value < maximumBuildDate.Value)
            {
                throw new LicenseException(Strings.ProductBuildExpired);
            }
        }

        // Exact, case-sensitive name match. An empty Products list makes All true and so always
        // throws.
        if (this.Products.All(p => p.Name != product))
        {
            throw new ProductNotLicensedException(product);
        }

        // A platform entry named any licenses every platform, while an empty Platforms list
        // rejects every platform.
        if (Platforms.All(p => p.Name != platform && p.Name != "any"))
        {
            throw new PlatformNotLicensedException(platform);
        }

        // Runs last, after the product and platform checks have passed.
        VerifyApp(bundleIdentifier);
    }

    /// <summary>
    /// Name used to match Apps entries: the entry assembly's simple name, or the process name when
    /// there is no entry assembly.
    /// </summary>
    private string GetEntryAssemblyName()
    {
        var entryAssembly = Assembly.GetEntryAssembly();

        if (entryAssembly != null)
        {
            return entryAssembly.GetName().Name!;
        }

        var processName = Process.GetCurrentProcess().ProcessName;

        // Strips a trailing .exe in any letter case, so MyApp.EXE becomes MyApp; the last four
        // characters are cut from the original string.
        if (processName.ToLowerInvariant().EndsWith(".exe"))
        {
            processName = processName[0..^4];
        }

        return processName;
    }

    /// <summary>
    /// Collects keys stored as AppContext data under CynoNor.Licensing.RuntimeKey_0, _1 and so on,
    /// in index order.
    /// </summary>
    internal static IReadOnlyCollection<AvaloniaLicense> LoadRuntimeLicenses(string? publicKey = null)
    {
        List<AvaloniaLicense> items = new();

        // Take the default public key if no public key provided
        publicKey ??= DefaultPublicKey;

        for (int i = 0; i < int.MaxValue; i++)
        {
            // Stops at the first index whose data is missing, not a string, or empty. With indexes
            // 0, 1 and 3 set, only 0 and 1 are loaded.
            if (AppContext.GetData("CynoNor.Licensing.RuntimeKey_" + i) is not string keyCandidate ||
                keyCandidate.Length <= 0)
            {
                break;
            }

            // A key that fails to decode throws out of the whole method, so no list is returned at
            // all rather than the bad key being skipped.
            var info = Decode(keyCandidate, publicKey);

            items.Add(info);
        }

        return items;
    }

    /// <summary>
    /// Verify if the current license matches a specific app requirements.
    /// </summary>
    /// <param name="bundleIdentifier">The bundle id that must be licensed.</param>
    /// <exception cref="LicenseException">Thrown if the license key is not valid or doesn't satisfy the license requirements.</exception>
    private void VerifyApp(string? bundleIdentifier)
    {
        // No Apps entries means any application is accepted.
        if (Apps.Count == 0)
        {
            // No license apps declared, default permissive
            return;
        }

        var entryAssemblyName = GetEntryAssemblyName();

        // Known test runner names skip the app match entirely.
        if (TestHostDetector.IsTestHost(entryAssemblyName))
        {
            // No app match required for common test and tooling environments
            return;
        }

        // App names match case-insensitively and bundle ids exactly. A blank bundleIdentifier
        // matches on name alone, while a non-blank one never matches an entry whose BundleId is
        // null.
        var hasMatch = Apps.Any(app => string.Equals(app.AppName, entryAssemblyName, StringComparison.OrdinalIgnoreCase) &&
            (string.IsNullOrWhiteSpace(bundleIdentifier) || app.BundleId == bundleIdentifier));

        if (!hasMatch)
        {
            throw new AppNotLicensedException(entryAssemblyName, bundleIdentifier);
        }
    }

    /// <summary>
    /// Builds a multi-line summary: each present field sits on its own tab-indented line ending in
    /// a comma, and lists appear in brackets joined by commas. Licensee comes last without a comma,
    /// and the closing brace has no trailing newline. Empty lists and missing dates are left out.
    /// </summary>
    public override string ToString()
    {
        System.Text.StringBuilder sb = new StringBuilder();

        sb.AppendLine("AvaloniaLicenseInformation");
        sb.AppendLine("{");

        if (ExpiresAt.HasValue)
        {
            sb.Append('\t').AppendLine($"{nameof(ExpiresAt)} = {ExpiresAt},");
        }

        if (MaximumBuildTime.HasValue)
        {
            sb.Append('\t').AppendLine($"MaximumBuildTimestamp = {MaximumBuildTime},");
        }

        if (Products.Count > 0)
        {
            sb.Append('\t').Append("Products = [ ");

            for (int i = 0; i < Products.Count; i++)
            {
                if (i != 0)
                {
                    sb.Append(", ");
                }

                // The cast uses the implicit string conversion, printing the bare name.
                sb.Append((string)Products[i]);
            }

            sb.AppendLine(" ],");
        }

        if (Platforms.Count > 0)
        {
            sb.Append('\t').Append("Platforms = [ ");

            for (int i = 0; i < Platforms.Count; i++)
            {
                if (i != 0)
                {
                    sb.Append(", ");
                }

                sb.Append((string)Platforms[i]);
            }

            sb.AppendLine(" ],");
        }

        if (Apps.Count > 0)
        {
            sb.Append('\t').Append("Apps = [ ");

            for (int i = 0; i < Apps.Count; i++)
            {
                if (i != 0)
                {
                    sb.Append(", ");
                }

                // Apps print through AvaloniaLicenseApp.ToString as name:bundle.
                sb.Append(Apps[i]);
            }

            sb.AppendLine(" ],");
        }

        sb.Append('\t').AppendLine($"{nameof(Licensee)} = {Licensee}");
        sb.Append('}');

        return sb.ToString();
    }
}

internal class LicensedProduct
{
    /// <summary>
    /// Defined products.
    /// </summary>
    public string Name { get; set; } = "";

    /// <summary>
    /// Each get-only property is created once from its string through the implicit conversion below
    /// and returns the same instance on every read.
    /// </summary>
    public static LicensedProduct DeveloperTools { get; } = "avalonia-developer-tools";

    public static LicensedProduct Parcel { get; } = "avalonia-parcel";

    public static LicensedProduct VisualStudioExtension { get; } = "avalonia-vs-ext";

    public static LicensedProduct Previewer { get; } = "avalonia-previewer";

    public static LicensedProduct ParcelConsole { get; } = "avalonia-parcel-console";

    public static LicensedProduct DeveloperToolsConsole { get; } = "avalonia-developer-tools-console";

    public static LicensedProduct ControlsMedia { get; } = "Avalonia.Controls.Media";

    public static LicensedProduct ControlsWebView { get; } = "Avalonia.Controls.WebView";

    public static LicensedProduct ControlsKeyboard { get; } = "Avalonia.Controls.Keyboard";

    public static LicensedProduct ControlsMarkdown { get; } = "Avalonia.Controls.Markdown";

    public static LicensedProduct ControlsTreeDataGrid { get; } = "Avalonia.Controls.TreeDataGrid";

    public static LicensedProduct ControlsCharts { get; } = "Avalonia.Controls.Charts";

    public static LicensedProduct ControlsPdfViewer { get; } = "Avalonia.Controls.PdfViewer";

    public static LicensedProduct ControlsRichTextEditor { get; } = "Avalonia.Controls.RichTextEditor";

    public override string ToString() => Name;

    public static implicit operator string(LicensedProduct product) => product.Name;

    public static implicit operator LicensedProduct(string product) => new LicensedProduct { Name = product };

    /// <summary>
    /// Builds the entry name TryGetSubscription looks for: product: followed by the lowercased enum
    /// name.
    /// </summary>
    public static implicit operator LicensedProduct(AvaloniaLicenseSubscription subscription) => new LicensedProduct { Name = "product:" + subscription.ToString().ToLowerInvariant() };
}

internal class LicensedPlatform
{
    /// <summary>
    /// Defined platforms.
    /// </summary>
    public string Name { get; set; } = "";

    public override string ToString() => Name;

    public static implicit operator string(LicensedPlatform product) => product.Name;

    /// <summary>
    /// Wraps any string, including an empty one, without checks.
    /// </summary>
    public static implicit operator LicensedPlatform(string product) => new LicensedPlatform { Name = product };
}

internal class LicenseException : Exception
{
    /// <summary>
    /// Localizable(true) marks the message as user-facing text, which the Strings getters supply.
    /// </summary>
    public LicenseException([Localizable(true)] string message) : base(message) { }

    public LicenseException([Localizable(true)] string message, Exception innerException) : base(message, innerException) { }
}

internal partial class ProductNotLicensedException : LicenseException
{
    public string ProductName { get; }
}

internal partial class PlatformNotLicensedException : LicenseException
{
    public string PlatformName { get; }
}

internal partial class AppNotLicensedException : LicenseException
{
    public string EntryAssemblyName { get; }
    public string? BundleIdentifier { get; }
}

/// <summary>
/// Provides decoding mechanism for license keys.
/// </summary>
internal static class LicenseDecoder
{
    /// <summary>
    /// Reference instant from which the stored uint32 timestamps count seconds.
    /// </summary>
    private static readonly DateTimeOffset s_unixEpoch = new DateTimeOffset(2013, 12, 05, 20, 16, 06, TimeSpan.Zero);

    /// <summary>
    /// Validate and return license information from a CynoNor key.
    /// </summary>
    /// <param name="key">The license key.</param>
    /// <param name="publicKey">Corresponding public key.</param>
    /// <exception cref="LicenseException">Throw if the key is not valid or supported.</exception>
    public static AvaloniaLicense Decode(string key, string publicKey)
    {
        try
        {
            MemoryStream stream;

            try
            {
                // Invalid base64 becomes LicenseFormatInvalid, with the original error kept as the
                // inner exception.
                stream = new MemoryStream(Convert.FromBase64String(key));
            }
            catch (Exception ex)
            {
                throw new LicenseException(Strings.LicenseFormatInvalid, ex);
            }

            using var binaryReader = new BinaryReader(stream);

            // Container layout: an int32 version that must be 1, then an int32 payload length with
            // the payload bytes, then an int32 signature length with the signature bytes, all
            // little-endian as BinaryReader reads them.
            int containerVersion = binaryReader.ReadInt32();

            if (containerVersion != 1)
            {
                throw new LicenseException(Strings.LicenseContainerVersionInvalid);
            }

            var payloadLength = binaryReader.ReadInt32();
            // ReadBytes returns fewer bytes when the key is shorter than the stated length, and a
            // negative length throws. Either way, a later read or the signature check fails.
            var payloadBytes = binaryReader.ReadBytes(payloadLength);

            var signatureLength = binaryReader.ReadInt32();
            var signatureBytes = binaryReader.ReadBytes(signatureLength);

            // The payload is gzip data; only its first int32 is read before the signature check,
            // to choose the verification scheme.
            using var payloadStream = new GZipStream(new MemoryStream(payloadBytes), CompressionMode.Decompress);
            using var payloadReader = new BinaryReader(payloadStream);

            var structVersion = payloadReader.ReadInt32();

            if (structVersion == 1)
            {
                // Verification covers the compressed payload bytes, not the decompressed fields,
                // and finishes before any license field is read.
                VerifyV1(payloadBytes, signatureBytes, publicKey);
            }
            else
            {
                throw new LicenseException(Strings.LicenseVersionInvalid);
            }

            // Field order after the version: an int64 id, a length-prefixed string licensee, then
            // expiry and maximum build time as uint32 offsets.
            var rawLicense = new AvaloniaLicense()
            {
                LicenseId = payloadReader.ReadInt64(),
                Licensee = payloadReader.ReadString(),
                ExpiresAt = ReadOptionalTimestamp(payloadReader),
                MaximumBuildTime = ReadOptionalTimestamp(payloadReader),
            };

            // Each list is an int32 count followed by that many strings; a count of zero or less
            // gives an empty list.
            var apps = payloadReader.ReadInt32();
            rawLicense.Apps = new List<AvaloniaLicenseApp>();

            for (var i = 0; i < apps; i++)
            {
                rawLicense.Apps.Add(new AvaloniaLicenseApp()
                {
                    AppName = payloadReader.ReadString(),
                    BundleId = payloadReader.ReadString()
                });
            }

            var platforms = payloadReader.ReadInt32();
            rawLicense.Platforms = new List<LicensedPlatform>();

            for (var i = 0; i < platforms; i++)
            {
                rawLicense.Platforms.Add(new()
                {
                    Name = payloadReader.ReadString()
                });
            }

            var features = payloadReader.ReadInt32();
            rawLicense.Products = new List<LicensedProduct>();

            for (var i = 0; i < features; i++)
            {
                rawLicense.Products.Add(new()
                {
                    Name = payloadReader.ReadString()
                });
            }

            return rawLicense;
        }
        catch (LicenseException)
        {
            // Keeps the specific LicenseException messages instead of wrapping them below.
            throw;
        }
        catch (Exception e)
        {
            // Other failures, such as truncated or corrupt gzip data, become
            // LicenseDecoderUnknownError with the cause kept as the inner exception.
            throw new LicenseException(Strings.LicenseDecoderUnknownError, e);
        }
    }

    /// <summary>
    /// Throws LicenseKeySignatureInvalid when the signature does not match and returns without
    /// effect otherwise.
    /// </summary>
    private static void VerifyV1(byte[] payload, byte[] signature, string publicKey)
    {
#pragma warning disable CA1416
        // Browser builds call ed25519.verify with the same parameters; other platforms use the
        // framework's RSA.
        if (OperatingSystem.IsBrowser())
        {
            if (!ed25519.verify(GetPublicKeyParameters(publicKey), payload, signature))
            {
                throw new LicenseException(Strings.LicenseKeySignatureInvalid);
            }
        }
        else
        {
            using System.Security.Cryptography.RSA rsa = System.Security.Cryptography.RSA.Create();
            rsa.ImportParameters(GetPublicKeyParameters(publicKey));
            // Checks an RSA signature over SHA-512 with PSS padding.
            if (!rsa.VerifyData(payload, signature, System.Security.Cryptography.HashAlgorithmName.SHA512, System.Security.Cryptography.RSASignaturePadding.Pss))
            {
                throw new LicenseException(Strings.LicenseKeySignatureInvalid);
            }
        }
#pragma warning restore CA1416
    }

    private static DateTimeOffset? ReadOptionalTimestamp(BinaryReader reader)
    {
        // Zero means no date; otherwise, for example, 86400 gives one day after s_unixEpoch.
        var offset = reader.ReadUInt32();

        return offset == 0 ? null : s_unixEpoch.AddSeconds(offset);
    }

    private static System.Security.Cryptography.RSAParameters GetPublicKeyParameters(string key)
    {
        // Parses the key again on each call: an int32 length then the exponent bytes, then an
        // int32 length then the modulus bytes.
        using var reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(key)));
        return new()
        {
            Exponent = reader.ReadBytes(reader.ReadInt32()),
            Modulus = reader.ReadBytes(reader.ReadInt32())
        };
    }
}

internal class AvaloniaLicenseApp
{
    public string? AppName { get; set; }

    public string? BundleId { get; set; }

    /// <summary>
    /// A null BundleId prints as *, as in MyApp:*.
    /// </summary>
    public override string ToString() => $"{AppName}:{BundleId ?? "*"}";
}
