using System;
using System.Linq;
using CynoNor.Licensing;

namespace CynoNor.SourceGenerated;

/// <summary>
/// The licence check that the DOCX serializer runs from its static constructor, the same check the
/// other serializers of Avalonia.Controls.Documents make.
/// </summary>
internal static class Validation
{
    public static void Initialize()
    {
        const string product = "Avalonia.Controls.Documents";
        var buildDate = DateTimeOffset.FromUnixTimeSeconds(BuildInfo.BuildTimestamp);

        var licenses = LicenseRecord.LoadRuntimeLicenses(null);
        if (licenses.Count == 0)
            throw new LicenseException(Strings.MissingCynoNorLicenseKey);

        var license = licenses
            .OrderByDescending(l => l.ExpiresAt ?? DateTimeOffset.MinValue)
            .FirstOrDefault(l => l.Products.Any(p => p.Id == product));
        if (license == null)
            throw new LicenseException(Strings.FormatMissingCynoNorLicenseKeyForProduct(product));

        license.ValidateBuildTimestamp(buildDate);
        license.ValidateProduct(product);
        license.ValidateUsage(true, false);
    }
}
