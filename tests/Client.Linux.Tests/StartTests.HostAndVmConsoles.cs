using System.Net;
using System.Text;
using Client.Tests;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>The host and VMware Remote Console entries, opened from the started program through their kinds' connectors.</summary>
public partial class StartTests
{
    /// <summary>
    /// A host entry set to open through its templates, whose one template isn't there: its connector (HostConnector)
    /// tells so and opens nothing.
    /// </summary>
    [Fact]
    public void AHostEntryWhoseTemplateIsMissingSaysSoAndOpensNothing()
    {
        Start();
        var host = new Connection { ConnectionType = ConnectionType.Host, Name = "Open host" };
        host.HostDetails.DoubleClickAction = DoubleClickActions.templates;
        host.HostDetails.TemplateIDList = [Guid.NewGuid()];

        object result = host;
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            result = Kernel.ConnectionTypeService.FindConnector(host.ConnectionType, host.ConnectionSubType).CreateConnector(host, OpenConnectionMode.Default) is var connector
                && connector.GetType().Name == "HostConnector" ? connector.Connect(host, OpenConnectionMode.Default, null) : connector;
            return false;
        }));

        var error = NextDialog<Gtk.Dialog>();
        Assert.Contains("UnableToFindTheTemplatePleaseCheckYourSettings", gtk.Run(() => string.Join(" ", Descendants(error).OfType<Gtk.Label>().Select(l => l.Text))));
        gtk.Run(() => error.Respond(Gtk.ResponseType.Ok));
        Assert.True(SpinWait.SpinUntil(() => result == null, TimeSpan.FromSeconds(10)), result?.ToString());
    }

    /// <summary>
    /// A VMware Remote Console entry that names its virtual machine: the connector finds the machine's id on the vSphere
    /// server (a small REST responder on 127.0.0.1 standing in for vCenter) and starts vmrc on it (a script on the PATH
    /// that keeps the address it is handed).
    /// </summary>
    [Fact]
    public void AVmrcEntryStartsTheRemoteConsoleOnTheMachineItNames()
    {
        Start();
        string bin = Directory.CreateTempSubdirectory("vmrc-").FullName, given = Path.Combine(bin, "given.txt"), path = Environment.GetEnvironmentVariable("PATH");
        File.WriteAllText(Path.Combine(bin, "vmrc"), $"#!/bin/sh\necho \"$1\" > {given}.tmp && mv {given}.tmp {given}\n");
        File.SetUnixFileMode(Path.Combine(bin, "vmrc"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        int port = Peers.FreePort();
        using var vcenter = new HttpListener { Prefixes = { $"http://127.0.0.1:{port}/" } };
        vcenter.Start();
        _ = Task.Run(async () =>
        {
            while (vcenter.IsListening)
            {
                var context = await vcenter.GetContextAsync();
                var request = context.Request;
                string body = request.HttpMethod == "POST" && request.Url!.AbsolutePath == "/api/session" && request.Headers["Authorization"] == "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:secret12")) ? "\"s1\""
                    : request.Headers["vmware-api-session-id"] == "s1" && request.Url!.PathAndQuery == "/api/vcenter/vm?names=web01" ? "[{\"vm\":\"vm-42\",\"name\":\"web01\"}]" : null;
                context.Response.StatusCode = body == null ? 401 : 200;
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(body ?? string.Empty));
                context.Response.Close();
            }
        });
        Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
        try
        {
            var connection = new Connection { ConnectionType = ConnectionType.VMWare, Name = "Open VMRC", OpenEmbedded = false };
            connection.VMRC.Hostname = $"http://127.0.0.1:{port}";
            connection.VMRC.UserName = "admin";
            connection.VMRC.Password = "secret12";
            connection.VMRC.VMWareConsole = VMWareConsoleType.WSDLGeneric;
            connection.VMRC.VMName = "web01";
            var connector = gtk.Run(() => Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType).CreateConnector(connection, OpenConnectionMode.Default));
            Assert.Equal("VMwareVmrcConnector", connector.GetType().Name);
            Assert.Null(gtk.Run(() => connector.Connect(connection, OpenConnectionMode.Default, null)));

            Assert.True(SpinWait.SpinUntil(() => File.Exists(given), TimeSpan.FromSeconds(30)));
            Assert.Equal($"vmrc://admin@127.0.0.1:{port}/?moid=vm-42", File.ReadAllText(given).Trim());
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
            vcenter.Stop();
            Directory.Delete(bin, true);
        }
    }

    /// <summary>
    /// A Hyper-V entry opened embedded opens the machine's console in a tab (EmbeddedHyperVConsoleView): an RDP session
    /// to the host's virtual machine connection with the machine's ID as its pre-connection blob.
    /// </summary>
    [Fact]
    public void AHyperVEntryOpensTheMachinesConsoleAsAnRdpSession()
    {
        Start();
        var connection = new Connection { ConnectionType = ConnectionType.HyperV, Name = "Open Hyper-V", OpenEmbedded = true };
        connection.HyperV.Host = "127.0.0.1";
        connection.HyperV.MachineID = "6f1c2a34-0000-4000-8000-000000000042";
        connection.HyperV.UserName = "admin";
        var view = Assert.IsType<Client.Views.Embedded.EmbeddedHyperVConsoleView>(Open(connection));

        Assert.Equal((RDPType.HyperV, connection.HyperV.MachineID, "127.0.0.1", "admin"),
            gtk.Run(() => (view.Connection.RDP.RDPType, view.Connection.RDP.HyperVInstanceID, view.Connection.Host, view.Connection.RDP.UserName)));
        gtk.Run(() => EmbeddedViewManager.Close(view));
    }
}
