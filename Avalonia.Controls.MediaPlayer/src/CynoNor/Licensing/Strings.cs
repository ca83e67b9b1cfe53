using System.Globalization;
using System.Resources;

namespace CynoNor.Licensing;

/// <summary>
/// The licence messages, read from Strings.resx.
/// </summary>
internal static class Strings
{
    private static ResourceManager? s_resourceManager;

    private static ResourceManager ResourceManager => s_resourceManager ??= new ResourceManager(typeof(Strings));

    private static string Get(string name) => ResourceManager.GetString(name, CultureInfo.CurrentUICulture) ?? name;

    public static string NoLicensingMechanism => Get("Exception_MissingCynoNorLicenseKey");

    public static string NoLicenseForProduct(string product)
        => string.Format(CultureInfo.CurrentCulture, Get("Exception_MissingCynoNorLicenseKeyForProduct"), product);

    public static string LicenseKeySignatureInvalid => Get("Exception_LicenseKeySignatureInvalid");

    public static string LicenseKeyExpired => Get("Exception_LicenseKeyExpired");

    public static string ProductNotLicensed => Get("Exception_ProductNotLicensed");
}
