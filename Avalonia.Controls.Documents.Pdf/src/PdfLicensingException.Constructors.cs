using CynoNor.Licensing;

internal partial class ProductNotFoundException
{
    public ProductNotFoundException(string product) : base(Strings.FormatProductNotLicensed(product))
    {
        _productName = product;
    }
}

internal partial class PlatformNotFoundException
{
    public PlatformNotFoundException(string platform) : base(Strings.FormatPlatformNotLicensed(platform))
    {
        _platformName = platform;
    }
}

internal partial class AppNotFoundException
{
    public AppNotFoundException(string entryAssemblyName, string? bundleIdentifier)
        : base(string.IsNullOrWhiteSpace(bundleIdentifier)
            ? Strings.FormatAppIdentifierNotLicensed(entryAssemblyName)
            : Strings.FormatAppBundleIdentifierNotLicensed(entryAssemblyName, bundleIdentifier))
    {
        _entryAssemblyName = entryAssemblyName;
        _bundleIdentifier = bundleIdentifier;
    }
}
