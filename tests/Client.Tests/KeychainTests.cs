using Daldevel.RemoteDesktopManager;

namespace Client.Tests;

/// <summary>
/// The macOS keychain as the started program reaches it (its credential service over the Security framework), which the
/// stand-in keeps in the desktop keyring of this machine.
/// </summary>
public class KeychainTests : IClassFixture<StartedProgram>
{
    /// <summary>
    /// An embedded RDP entry with no password looks its host's password up in the keychain ("TERMSRV/host", as
    /// EmbeddedFreeRDPAPIView's connect reads it): a password never saved is simply not found.
    /// </summary>
    [Fact]
    public void APasswordNeverSavedIsNotFoundInTheKeychain()
    {
        var target = Kernel.RDPService.BuildCredentialTarget(Guid.NewGuid() + ".example");

        Assert.False(Kernel.CredentialService.Read(target, out _, out var password));
        Assert.Null(password);
    }

    /// <summary>
    /// A credential written to the keychain is read back with its user, until it is deleted. The keyring runs only in a
    /// desktop session (a session bus with a secret service).
    /// </summary>
    [Fact]
    public void ACredentialSavedInTheKeychainIsFoundAgain()
    {
        Assert.SkipWhen(Environment.GetEnvironmentVariable("DBUS_SESSION_BUS_ADDRESS") == null, "No desktop session here: no keyring runs.");
        var target = "TERMSRV/" + Guid.NewGuid();

        Assert.True(Kernel.CredentialService.Write(target, "alice", "s3cret", "RDP Gateway"));

        Assert.True(Kernel.CredentialService.Read(target, out var user, out var password));
        Assert.Equal(("alice", "s3cret"), (user, password));
        Kernel.CredentialService.Delete(target);
        Assert.False(Kernel.CredentialService.TargetNameExists(target));
    }
}
