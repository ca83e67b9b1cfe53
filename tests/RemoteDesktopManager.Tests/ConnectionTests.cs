using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Tests;

public class ConnectionTests
{
    [Fact]
    public void EntryVariablesExpandFromTheEntryAndEscapeInLinks()
    {
        var connection = new Connection { Name = "Web", Url = "srv.example.com", UserName = "bob smith", Domain = "CORP" };

        Assert.Equal(@"CORP\bob smith@srv (srv.example.com) $UNKNOWN$",
            VariableManager.ReplaceVariables(@"$DOMAIN$\$USERNAME$@$HOST_WITHOUT_DOMAIN$ ($HOST$) $UNKNOWN$", connection));
        Assert.Equal("https://x/?u=bob%20smith", VariableManager.FormatUri("https://x/?u=$USERNAME$", connection));
        Assert.Equal("10.0.0.1", VariableManager.GetHostWithoutDomain("10.0.0.1"));
    }

    [Fact]
    public void TheHostPortOfAnScpEntryIsTheOneSet()
    {
        var connection = new Connection { ConnectionType = ConnectionType.Ftp, SubMode = FtpConnectionTypeDescriptor.SubModeNativeSCPIndex };
        var descriptor = new FtpConnectionTypeDescriptor();

        descriptor.SetHostPort(connection, 2222);

        Assert.Equal(2222, descriptor.GetHostPort(connection));
    }
}
