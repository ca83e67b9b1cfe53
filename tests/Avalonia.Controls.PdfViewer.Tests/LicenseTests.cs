namespace Avalonia.Controls.Pdf.Tests;

/// <summary>
/// The licence check that guards the viewer: no key is installed here, and a key that is present
/// cannot be verified.
/// </summary>
public class LicenseTests
{
    [Fact]
    public void No_licence_is_installed_and_a_present_key_is_refused()
    {
        Assert.Empty(LicenseRecord.FindInstalled(null));

        AppContext.SetData("CynoNor.Licensing.RuntimeKey_0", "AQAAAA==");
        try
        {
            Assert.Throws<LicenseException>(() => LicenseRecord.FindInstalled(null));
        }
        finally
        {
            AppContext.SetData("CynoNor.Licensing.RuntimeKey_0", null);
        }
    }
}
