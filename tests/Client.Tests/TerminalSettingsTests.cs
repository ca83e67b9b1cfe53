using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Tests;

public class TerminalSettingsTests
{
    [Fact]
    public void SavedSshAlgorithmChoicesReachTheTerminalsAlgorithmSet()
    {
        var defaults = new SshAlgorithms();
        var cipher = defaults.GetCipherList().First(item => item.IsEnabled).SshName;
        var mac = defaults.GetMacList().First(item => item.IsEnabled).SshName;
        var edited = new SshAlgorithms();
        edited.SetCipherEnable(cipher, false);

        var stored = DaldevelTerminalManager.SshAlgorithmString(edited.GetCipherList(), defaults.GetCipherList());
        Assert.Equal($"{cipher}=False", stored);

        var applied = DaldevelTerminalManager.SshAlgorithmList(stored, null, "not a pair;" + mac + "=maybe", $"{mac}=False");
        Assert.False(applied.GetCipherList().Single(item => item.SshName == cipher).IsEnabled);
        Assert.False(applied.GetMacList().Single(item => item.SshName == mac).IsEnabled);
        Assert.Equal(defaults.GetCipherList().Count(item => item.IsEnabled) - 1, applied.GetCipherList().Count(item => item.IsEnabled));
    }
}
