using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.Tests;

public class CredentialResolverFaultTests
{
    [Fact]
    public void APrivateKeyOverridePasswordSurvivesTheDataObjectRoundTrip()
    {
        var source = new Connection();
        source.Credentials.PrivateKeyOverrideUsername = "root";
        source.Credentials.PrivateKeyOverridePassword = "s3cret";

        var copy = new Connection();
        copy.Credentials.CopyDataPrivateKey(source.Credentials.ToDataPrivateKey());

        Assert.Equal(("root", "s3cret"), (copy.Credentials.PrivateKeyOverrideUsername, copy.Credentials.PrivateKeyOverridePassword));
    }
}
