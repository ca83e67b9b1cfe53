namespace Daldevel.AuthBroker.Sdk.Tests;

public sealed class BrokerChecksTests
{
    [Fact]
    public void SignatureChecks_PinTheBrokerBundle_AndRunOnlyOnMacOS()
    {
        var requirement = BrokerSignatureVerifier.BuildRequirement("ABCDE12345");
        Assert.Equal(
            "identifier \"com.daldevel.remotedesktopmanager.authbroker\" and anchor apple generic and " +
            "certificate leaf[subject.OU] = \"ABCDE12345\"",
            requirement);
        Assert.Equal(
            ["--verify", "--strict", "-R=" + requirement, "/Apps/Host.app/Contents/Resources/Daldevel.AuthBroker.app"],
            BrokerSignatureVerifier.BuildVerifyArguments("/Apps/Host.app/Contents/Resources/Daldevel.AuthBroker.app", requirement));
        // The nearest enclosing bundle is the one verified.
        Assert.Equal(
            "/Apps/Host.app/Contents/Resources/Daldevel.AuthBroker.app",
            BrokerSignatureVerifier.TryGetAppBundlePath("/Apps/Host.app/Contents/Resources/Daldevel.AuthBroker.app/Contents/MacOS/Daldevel.AuthBroker"));
        Assert.Null(BrokerSignatureVerifier.TryGetAppBundlePath("/opt/broker/Daldevel.AuthBroker"));

        Assert.Equal(BrokerProcessCheck.Skipped, BrokerProcessValidator.Check(0, requirement));
        if (!OperatingSystem.IsMacOS())
        {
            Assert.True(BrokerSignatureVerifier.IsTrusted("/opt/broker/Daldevel.AuthBroker"));
            Assert.Equal(BrokerProcessCheck.Skipped, BrokerProcessValidator.Check(Environment.ProcessId, requirement));
        }
    }

    [Fact]
    public void TryUnwrap_AcceptsOnlyTheLaunchNonceAsPrefix()
    {
        Assert.True(AuthBrokerWebMessage.TryUnwrap("ab12", "ab12|{\"a\":\"x|y\"}", out var payload));
        Assert.Equal("{\"a\":\"x|y\"}", payload);
        Assert.True(AuthBrokerWebMessage.TryUnwrap("ab12", "ab12|", out payload));
        Assert.Equal(string.Empty, payload);

        Assert.False(AuthBrokerWebMessage.TryUnwrap("ab12", "ab13|{}", out payload));
        Assert.Equal(string.Empty, payload);
        Assert.False(AuthBrokerWebMessage.TryUnwrap("ab12", "ab123|{}", out _));
        Assert.False(AuthBrokerWebMessage.TryUnwrap("ab12", "{}|ab12|", out _));
        Assert.False(AuthBrokerWebMessage.TryUnwrap(null, "|{}", out _));
    }
}
