using Daldevel.RemoteDesktopManager;
using ScreenColor = Daldevel.Hub.Interoperability.Common.ScreenColor;
using ScreenSize = Daldevel.Hub.Interoperability.Common.ScreenSize;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Importers;

namespace Client.Tests;

/// <summary>
/// The import menus' files read in the started program (entries are made for its current, local data source).
/// </summary>
public class ImporterTests : IClassFixture<StartedProgram>, IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("rdm-import-").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    [Fact]
    public void RdcManFileGivesOneRdpEntryPerServerWithItsGroupPathAndInheritedSettings()
    {
        var file = Path.Combine(folder, "lab.rdg");
        File.WriteAllText(file, """
            <?xml version="1.0" encoding="utf-8"?>
            <RDCMan programVersion="2.7" schemaVersion="3">
              <file>
                <properties><expanded>True</expanded><name>Lab</name></properties>
                <group>
                  <properties><name>Web</name></properties>
                  <remoteDesktop inherit="None"><fullScreen>True</fullScreen><colorDepth>16</colorDepth></remoteDesktop>
                  <server>
                    <properties><displayName>Web 1</displayName><name>web1.lab.test</name><comment>front</comment></properties>
                    <logonCredentials inherit="None"><userName>admin</userName><domain>LAB</domain></logonCredentials>
                  </server>
                  <server>
                    <properties><name>db1.lab.test</name></properties>
                    <connectionSettings inherit="None"><connectToConsole>True</connectToConsole><port>3391</port></connectionSettings>
                  </server>
                </group>
              </file>
            </RDCMan>
            """);

        var connections = RDCMImporter.Import(file);

        Assert.Equal(new[] { "Web 1", "db1.lab.test" }, connections.Select(c => c.Name));
        Assert.All(connections, c => Assert.Equal((ConnectionType.RDPConfigured, @"Lab\Web", ScreenSize.FullScreen, ScreenColor.C16Bits),
            (c.ConnectionType, c.Group, c.ScreenSize, c.ScreenColor)));
        Assert.Equal(("web1.lab.test", "admin", "LAB", "front", false), (connections[0].Url, connections[0].HostUserName, connections[0].HostDomain, connections[0].Description, connections[0].Console));
        Assert.Equal(("db1.lab.test:3391", true), (connections[1].Url, connections[1].Console));
    }

    [Fact]
    public void AsbruFileGivesItsEntriesUnderTheirParentGroup()
    {
        var file = Path.Combine(folder, "asbru.yml");
        File.WriteAllText(file, """
            ---
            __PAC__EXPORTED__:
              children:
                g1: 1
            s1:
              _is_group: 0
              name: web - copy
              method: SSH
              ip: ' web.lab.test '
              port: 2222
              user: root
              pass: secret
              auth type: userpass
              options: ' -X -A'
              parent: g1
              description: web server
            g1:
              _is_group: 1
              name: Linux
              parent: __PAC__EXPORTED__
            s2:
              _is_group: 0
              name: files
              method: FTP
              ip: ftp.lab.test
              port: 21
              auth type: manual
              options: '-p'
              parent: __PAC__EXPORTED__
            """);

        var connections = AsbruImporter.Import(file);

        Assert.Equal(new[] { "Linux", "web", "files" }, connections.Select(c => c.Name));
        var ssh = connections[1];
        Assert.Equal((ConnectionType.SSHShell, "web.lab.test", 2222, "root", "Linux", "web server"), (ssh.ConnectionType, ssh.Host, ssh.HostPort, ssh.HostUserName, ssh.Group, ssh.Description));
        Assert.Equal((DefaultBoolean.True, true), (ssh.Terminal.EnableX11Forwarding, ssh.Terminal.AllowAgentForwarding));
        Assert.Equal((ConnectionType.Ftp, "", true), (connections[2].ConnectionType, connections[2].Group ?? "", connections[2].Ftp.PassiveMode));
    }
}
