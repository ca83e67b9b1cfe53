using Daldevel.Hub.Interoperability.Common;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.Tests;

public class CredentialTests
{
    [Fact]
    public void ToolCredentialSourcesMapToEntrySourcesAndBack()
    {
        Assert.Equal(CredentialSourceMode.Embedded, ToolCredentialSource.Custom.ToCredentialSource());
        Assert.Equal(CredentialSourceMode.CredentialEntry, ToolCredentialSource.CredentialRepository.ToCredentialSource());
        Assert.Equal(CredentialSourceMode.MyDefault, ToolCredentialSource.MyDefault.ToCredentialSource());
        Assert.Equal(ToolCredentialSource.Custom, CredentialSourceMode.SessionSpecific.ToToolCredentialSource());
        Assert.Equal(ToolCredentialSource.Inherited, CredentialSourceMode.Parent.ToToolCredentialSource());
        Assert.Equal(ToolCredentialSource.None, CredentialSourceMode.PrivateVaultSearch.ToToolCredentialSource());
        // the sources the converter maps (MyPrivilegedAccount and SelectedEntry have no entry source)
        foreach (var source in Enum.GetValues<ToolCredentialSource>().Where(s => s <= ToolCredentialSource.SpecifyAtExecution))
        {
            Assert.Equal(source, source.ToCredentialSource().ToToolCredentialSource());
        }
    }

    [Fact]
    public void ConnectionStringCredentialsAreSetRemovedOrRefused()
    {
        var updater = ServiceLocator.ConnectionStringCredentialUpdater;
        var sql = updater.UpdateCredential("Server=db;User ID=old", updater.UserNameKey, "sa", ConnectionStringDataProviderType.SqlDataProvider);
        Assert.Contains("User ID=sa", sql, StringComparison.OrdinalIgnoreCase);
        Assert.Contains("Server=db", sql, StringComparison.OrdinalIgnoreCase);
        Assert.DoesNotContain("password", updater.UpdateCredential("Server=db;Password=x", updater.PasswordKey, "", ConnectionStringDataProviderType.SqlDataProvider));
        Assert.Equal(string.Empty, updater.UpdateCredential("Server", updater.PasswordKey, "x", ConnectionStringDataProviderType.SqlDataProvider));
    }

    [Fact]
    public void AQrImageIsMadeForAnOtpWithoutAnAccountName()
    {
        Assert.NotNull(OtpHelper.GetQRCodeImage("App", null, "JBSWY3DPEHPK3PXP"));
    }

    [Fact]
    public void AnEmptyToolCredentialOverrideDropsTheRepositorySourceItCleared()
    {
        var tool = new ToolConnection { CredentialSource = ToolCredentialSource.CredentialRepository, CredentialConnectionID = "cred-1" };

        tool.ApplyOverride(null, new BaseConnectionOverride { OverrideToolCredential = true }, true);

        Assert.True(string.IsNullOrEmpty(tool.CredentialConnectionID));
        Assert.Equal(ToolCredentialSource.None, tool.CredentialSource);
    }
}
