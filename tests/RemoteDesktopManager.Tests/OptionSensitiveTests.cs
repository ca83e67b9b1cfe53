using Daldevel.RemoteDesktopManager.Business.Options;

namespace RemoteDesktopManager.Tests;

public class OptionSensitiveTests
{
    [Fact]
    public void AddingABrowserKeyUnderAStoredIdReplacesTheKeyThatGetReturns()
    {
        var options = new OptionSensitive();
        Assert.True(options.AddDwlKey("login-1", new byte[] { 1, 2, 3 }, "Browser"));
        Assert.True(options.AddDwlKey("login-1", new byte[] { 4, 5, 6 }, "Browser"));

        Assert.Equal(new byte[] { 4, 5, 6 }, options.GetDwlKey("login-1"));
        Assert.Single(options.DwlKeyArray);
    }
}
