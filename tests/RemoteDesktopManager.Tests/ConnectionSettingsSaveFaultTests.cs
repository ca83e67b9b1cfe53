using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Tests;

public class ConnectionSettingsSaveFaultTests
{
    [Fact]
    public void SettingsLeftAtTheirDeclaredDefaultAreTheSameAfterSaveAndLoad()
    {
        var connection = new Connection { Name = "Entry" };
        connection.Aws.QuickConnectPrivateKeyPromptForPassPhrase = true;
        connection.Citrix.DisableCtrlAltDel = true;

        var loaded = SerializationManager.LoadObjectFromString<Connection>(SerializationManager.SaveObjectToString(connection), false);

        Assert.True(loaded.Aws.QuickConnectPrivateKeyPromptForPassPhrase);
        Assert.True(loaded.Citrix.DisableCtrlAltDel);
    }

    [Fact]
    public void AChromeRemoteDesktopPinIsSavedOnlyEncrypted()
    {
        var connection = new Connection { Name = "Entry", ConnectionType = ConnectionType.ChromeRemoteDesktop };
        connection.ChromeRemoteDesktop.PIN = "482913";

        var xml = SerializationManager.SaveObjectToString(connection);

        Assert.DoesNotContain("482913", xml);
        Assert.Equal("482913", SerializationManager.LoadObjectFromString<Connection>(xml, false).ChromeRemoteDesktop.PIN);
    }

    [Fact]
    public void AnIPv6HostWithTwoColonsKeepsItsAddress()
    {
        Assert.Equal("[fe80::1]", BusinessHelper.TrimPort("[fe80::1]"));
        Assert.Equal("[fe80::1]:3389", BusinessHelper.BuildHost("[fe80::1]", 3389));
        Assert.Equal(-1, BusinessHelper.ExtractPort("fe80::1"));
    }

    [Fact]
    public void AnEmbeddedEntrySetToExternalOpensExternally()
    {
        var connection = new Connection { Name = "Entry", DisplayMode = ConnectionDisplayMode.Undocked };

        connection.DisplayMode = ConnectionDisplayMode.External;

        Assert.Equal(ConnectionDisplayMode.External, connection.DisplayMode);
    }

    [Fact]
    public void DataSourceSettingsKeepTheirPlatformAccessAfterSaveAndLoad()
    {
        var settings = new RDMODataSourceSettings { AllowAccessWindowsRDM = true, AllowDatabaseCleanUp = true };

        var loaded = SerializationManager.LoadObjectFromString<RDMODataSourceSettings>(SerializationManager.SaveObjectToString(settings), false);

        Assert.True(loaded.AllowAccessWindowsRDM);
        Assert.True(loaded.AllowDatabaseCleanUp);
    }

    public class Credentials
    {
        public string UserName { get; set; }
    }

    [Fact]
    public void CredentialsTextWithNamespaceDeclarationsLoads()
    {
        var xml = "<Credentials xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><UserName>bob</UserName></Credentials>";

        Assert.Equal("bob", SerializationManager.LoadObjectFromString<Credentials>(xml, false).UserName);
    }

    [Fact]
    public void SophosVpnOtpSettingsAtTheirDeclaredDefaultAreTheSameAfterSaveAndLoad()
    {
        var configuration = new global::RemoteDesktopManager.AddOn.SophosVPNConfiguration
        {
            OTPSource = OpenVPNOTPSource.Fixed,
            TwoFactorAuthenticatorType = OpenVPNTwoFactorAuthenticatorType.Soft,
        };

        var loaded = global::RemoteDesktopManager.AddOn.SophosVPNConfiguration.FromXml(configuration.ToXml());

        Assert.Equal(OpenVPNOTPSource.Fixed, loaded.OTPSource);
        Assert.Equal(OpenVPNTwoFactorAuthenticatorType.Soft, loaded.TwoFactorAuthenticatorType);
    }
}
