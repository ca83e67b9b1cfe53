using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers.Migrate;

namespace RemoteDesktopManager.Tests;

public class MigrateConnectionActionTests
{
    [Fact]
    public void AnApplicationEntryTypedAsEmbeddedUIBecomesSendKeyWithItsCredential()
    {
        var connection = new Connection { ConnectionType = ConnectionType.UIEmbedded };
        connection.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(DataEntryConnectionType.ApplicationEmbedded, string.Empty));
        connection.DataEntry.SendKeyCredentialConnectionID = "6f1c2a4e-0b7d-4e4b-9a51-3c2d8e7f1a20";

        Assert.True(new MigrateApplicationSendKeyAction().Migrate(connection));
        Assert.Equal(ConnectionType.ApplicationSendKey, connection.ConnectionType);
        Assert.Equal("6f1c2a4e-0b7d-4e4b-9a51-3c2d8e7f1a20", connection.CredentialConnectionID);
    }

    [Fact]
    public void AnObsoleteSecretServerCredentialFoundByNameKeepsTheName()
    {
        var connection = new Connection { ConnectionType = ConnectionType.Credential };
        connection.Credentials.CredentialType = CredentialResolverConnectionType.SecretServerObsolete;
        connection.Credentials.SecretServerWebUrl = "https://secrets.example.com/SecretServer";
        connection.Credentials.SecretServerName = "Web admin";

        Assert.True(new MigrateSecretServerSOAPAction().Migrate(connection));
        Assert.Equal(SecretServerCredentialMethod.Name, connection.Credentials.SecretServerCredentialMethod);
        Assert.Equal("Web admin", connection.Credentials.SecretServerName);
    }
}
