using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.Tests;

/// <summary>The entry XML loader: an entry file through its entry point, each kind's settings through the kind's reader.</summary>
public class ConnectionLoaderTests
{
    [Fact]
    public void AnEntryFileOfAnFtpAndAGoogleCloudEntryReadsBackIntoTheirKinds()
    {
        var entries = ConnectionLoaderManager.LoadConnections("""
            <?xml version="1.0" encoding="utf-8"?>
            <ArrayOfConnection>
              <Connection>
                <ConnectionType>Ftp</ConnectionType>
                <Name>files</Name>
                <Ftp>
                  <Host>ftp.lab.test</Host>
                  <Port>2121</Port>
                  <PassiveMode>true</PassiveMode>
                  <SecurityType>ExplicitTLS</SecurityType>
                </Ftp>
              </Connection>
              <Connection>
                <ConnectionType>GoogleCloud</ConnectionType>
                <Name>bucket</Name>
                <GoogleCloud>
                  <Directory>/backups</Directory>
                  <UseProxy>true</UseProxy>
                  <ProxyPort>3128</ProxyPort>
                </GoogleCloud>
              </Connection>
            </ArrayOfConnection>
            """);

        var (ftp, cloud) = (entries[0].Ftp, entries[1].GoogleCloud);
        Assert.Equal(("files", "ftp.lab.test", 2121, true, FtpSecurityType.ExplicitTLS), (entries[0].Name, ftp.Host, ftp.Port, ftp.PassiveMode, ftp.SecurityType));
        Assert.Equal(("bucket", "/backups", true, 3128), (entries[1].Name, cloud.Directory, cloud.UseProxy, cloud.ProxyPort));
    }
}
