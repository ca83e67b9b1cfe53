using System.Security;
using Daldevel.AMT;

namespace Daldevel.AMT.Tests;

public class AmtConfigurationTests
{
    [Theory]
    [InlineData(false, 16994, 16992, "http://amt.local:16992/index.htm")]
    [InlineData(true, 16995, 16993, "https://amt.local:16993/index.htm")]
    public void PortsAndUriFollowTheTransport(bool useTls, int kvm, int web, string uri)
    {
        var config = new AmtConfiguration("amt.local", "admin", new SecureString(), useTls);

        Assert.Equal(kvm, config.GetPort(PortType.KVM));
        Assert.Equal(web, config.GetPort(PortType.WEB));
        Assert.Equal(uri, config.GetUri("index.htm").ToString());
    }
}
