using Daldevel.Utils;
using Foundation;

namespace Daldevel.Utils.Tests;

public class ApplicationUtilsTests
{
    [Fact]
    public void InstallIdComesFromTheDefaultsAndStaysTheSameAfterwards()
    {
        var stored = Guid.NewGuid();
        NSUserDefaults.StandardUserDefaults.SetString(stored.ToString(), "DaldevelInstallID");

        Assert.Equal(stored, ApplicationUtils.ApplicationInstallUniqueID);

        NSUserDefaults.StandardUserDefaults.SetString(Guid.NewGuid().ToString(), "DaldevelInstallID");
        Assert.Equal(stored, ApplicationUtils.ApplicationInstallUniqueID);
    }
}
