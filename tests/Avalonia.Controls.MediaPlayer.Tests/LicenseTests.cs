namespace Avalonia.Controls.MediaPlayer.Tests;

/// <summary>
/// What the refusal rests on: a key found in the application's data is refused when it cannot be
/// verified, instead of being taken on trust.
/// </summary>
public class LicenseTests
{
    [Fact]
    public void AKeyThatCannotBeVerifiedIsRefused()
    {
        Assert.Empty(LicenseEntry.OpenLicenseBuilds(null));
        AppContext.SetData("CynoNor.Licensing.RuntimeKey_0", "eyJSZWNvcmRzIjpbXX0=.AAAA");
        try
        {
            Assert.Throws<LicenseException>(() => LicenseEntry.OpenLicenseBuilds(null));
        }
        finally
        {
            AppContext.SetData("CynoNor.Licensing.RuntimeKey_0", "");
        }
    }
}
