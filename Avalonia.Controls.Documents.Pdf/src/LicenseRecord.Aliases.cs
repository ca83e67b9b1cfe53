using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The other spellings of the licence API that the products' licence checks use, pointed at the
/// members of this class.
/// </summary>
internal partial class LicenseRecord
{
    internal static IReadOnlyCollection<LicenseRecord> LoadAll(string? defaultKey) => LoadRuntimeLicenses(defaultKey);

    internal static IReadOnlyCollection<LicenseRecord> Load(string? defaultKey) => LoadRuntimeLicenses(defaultKey);

    internal static IReadOnlyCollection<LicenseRecord> LoadLicenses(string? defaultKey) => LoadRuntimeLicenses(defaultKey);

    internal static IReadOnlyCollection<LicenseRecord> FindLicenses(string? defaultKey) => LoadRuntimeLicenses(defaultKey);

    /// <summary>
    /// A key carries no issue date: the checks that order keys by it use the expiry, as the
    /// activation of a product does.
    /// </summary>
    public DateTimeOffset? IssuedAt => ExpiresAt;

    public DateTimeOffset? ExpirationDate => ExpiresAt;

    public List<LicenseEntitlement> Entitlements => Products;

    public void ValidateBuildDate(DateTimeOffset? buildTimestamp) => ValidateBuildTimestamp(buildTimestamp);

    public void ValidateBuildTime(DateTimeOffset? buildTimestamp) => ValidateBuildTimestamp(buildTimestamp);

    public void ValidateDate(DateTimeOffset? buildTimestamp) => ValidateBuildTimestamp(buildTimestamp);

    public void ValidateExpiry(DateTimeOffset? buildTimestamp) => ValidateBuildTimestamp(buildTimestamp);

    public void CheckBuildDate(DateTimeOffset? buildTimestamp) => ValidateBuildTimestamp(buildTimestamp);

    public void CheckDate(DateTimeOffset? buildTimestamp) => ValidateBuildTimestamp(buildTimestamp);

    public void CheckProduct(string product) => ValidateProduct(product);

    public void Validate(bool runtime, bool sdk) => ValidateUsage(runtime, sdk);

    public void Check(bool runtime, bool sdk) => ValidateUsage(runtime, sdk);

    public void Activate(bool runtime, bool sdk) => ValidateUsage(runtime, sdk);

    /// <summary>
    /// Selects the keys that list a product, compared exactly.
    /// </summary>
    internal class LicenseRequest
    {
        public string product;

        public bool Matches(LicenseRecord license) => license.Products.Any(p => p.Id == product);
    }

    internal sealed class LicenseFilter : LicenseRequest
    {
    }

    /// <summary>
    /// Orders keys by expiry; a key without one sorts last.
    /// </summary>
    internal static class LicenseKeyOrder
    {
        public static DateTimeOffset ByIssueDate(LicenseRecord license) => license.ExpiresAt ?? DateTimeOffset.MinValue;
    }

    internal static class LicenseCache
    {
        internal static class ExpiryKeySource
        {
            public static DateTimeOffset GetExpiry(LicenseRecord license) => LicenseKeyOrder.ByIssueDate(license);
        }
    }
}

/// <summary>
/// The name the HTML and XAML serializers' licence checks use for <see cref="LicenseRecord"/>.
/// </summary>
internal static class License
{
    internal static IReadOnlyCollection<LicenseRecord> LoadAll(string? defaultKey) => LicenseRecord.LoadRuntimeLicenses(defaultKey);

    internal static IReadOnlyCollection<LicenseRecord> FindLicenses(string? defaultKey) => LicenseRecord.LoadRuntimeLicenses(defaultKey);
}
