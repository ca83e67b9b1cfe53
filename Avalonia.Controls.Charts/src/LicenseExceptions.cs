using CynoNor.Licensing;

internal partial class ProductNotLicensedException
{
    public ProductNotLicensedException(string product) : base(Strings.FormatProductNotLicensed(product))
    {
        ProductName = product;
    }
}

internal partial class PlatformNotLicensedException
{
    public PlatformNotLicensedException(string platform) : base(Strings.FormatPlatformNotLicensed(platform))
    {
        PlatformName = platform;
    }
}

internal partial class AppNotLicensedException
{
    public AppNotLicensedException(string entryAssemblyName, string? bundleIdentifier)
        : base(string.IsNullOrWhiteSpace(bundleIdentifier)
            ? Strings.FormatAppIdentifierNotLicensed(entryAssemblyName)
            : Strings.FormatAppBundleIdentifierNotLicensed(entryAssemblyName, bundleIdentifier))
    {
        EntryAssemblyName = entryAssemblyName;
        BundleIdentifier = bundleIdentifier;
    }
}
