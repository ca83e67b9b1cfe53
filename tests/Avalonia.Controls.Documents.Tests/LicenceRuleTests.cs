using System;
using System.Collections.Generic;
using System.IO;

namespace Avalonia.Controls.Documents.Tests;

/// <summary>
/// The rules of the licence check on a record held in memory, and the key reader's refusal of keys
/// that are not well formed. No key is made.
/// </summary>
public class LicenceRuleTests
{
    private static LicenseRecord Record(params string[] products) => new()
    {
        Products = products.Select(p => (LicenseEntitlement)p).ToList(),
        Platforms = new List<Platform2> { "linux" },
    };

    [Fact]
    public void AKeyThatIsNotBase64IsRefused()
    {
        var error = Assert.Throws<LicenseException>(() => LicenseRecord.ParseLicense("not a key"));
        Assert.Equal(CynoNor.Licensing.Strings.LicenseFormatInvalid, error.Message);
    }

    [Fact]
    public void AKeyOfAnotherContainerVersionIsRefused()
    {
        var data = new MemoryStream();
        new BinaryWriter(data).Write(2);
        var error = Assert.Throws<LicenseException>(() => LicenseRecord.ParseLicense(Convert.ToBase64String(data.ToArray())));
        Assert.Equal(CynoNor.Licensing.Strings.LicenseContainerVersionInvalid, error.Message);
    }

    [Fact]
    public void ProductsAndPlatformsMustBeListed()
    {
        var record = Record("avalonia.controls.documents", "usage:runtime");
        record.ValidateProduct("Avalonia.Controls.Documents");
        record.ValidatePlatform("linux");

        Assert.Throws<ProductNotFoundException>(() => record.ValidateProduct("Avalonia.Controls.Markdown"));
        Assert.Throws<PlatformNotFoundException>(() => record.ValidatePlatform("windows"));
        record.Platforms.Add("ANY");
        record.ValidatePlatform("windows");
    }

    [Fact]
    public void RuntimeUseNeedsARuntimeKey()
    {
        Record("usage:runtime").ValidateUsage(true, false);
        Assert.Throws<LicenseException>(() => Record("usage:sdk").ValidateUsage(true, false));
        Assert.Throws<LicenseException>(() => Record("usage:sdk", "usage:runtime").ValidateUsage(false, true));
    }

    [Fact]
    public void ExpiredKeysAndBuildsPastTheLimitAreRefused()
    {
        var now = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero);
        var record = Record();
        record.ExpiresAt = now.AddDays(-1);
        Assert.Throws<LicenseException>(() => record.ValidateDates(now, () => now, true));

        record.ExpiresAt = null;
        Assert.Throws<LicenseException>(() => record.ValidateDates(null, () => now, true));

        record.MaximumBuildTimestamp = now;
        record.ValidateDates(now, () => now, true);
        Assert.Throws<LicenseException>(() => record.ValidateDates(now.AddDays(1), () => now, true));
    }
}
