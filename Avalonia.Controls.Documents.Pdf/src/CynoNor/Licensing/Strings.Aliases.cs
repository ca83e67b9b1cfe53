namespace CynoNor.Licensing
{
    /// <summary>
    /// The other spellings of the licence messages used by the products' licence checks, pointed at
    /// the messages above.
    /// </summary>
    internal static partial class Strings
    {
        public static string NoLicenseFound => MissingCynoNorLicenseKey;

        public static string s => MissingCynoNorLicenseKey;

        public static string NoLicenseFor(object product) => FormatMissingCynoNorLicenseKeyForProduct(product);

        public static string NoMatchingLicense(object product) => FormatMissingCynoNorLicenseKeyForProduct(product);

        public static string MissingProductLicense(object product) => FormatMissingCynoNorLicenseKeyForProduct(product);

        public static string h(object product) => FormatMissingCynoNorLicenseKeyForProduct(product);
    }
}
