using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// The import and export menu items' actions in the started program, run in its main loop: the user, in each window as
/// it becomes key, confirms the dialog (the import list gets the file) and gives the panel the file.
/// </summary>
public class ImportExportTests : IClassFixture<StartedProgram>
{
    static Connection Saved(string name)
    {
        var connection = new Connection { Name = name, ConnectionType = ConnectionType.SSHShell };
        StartedProgram.OnMain(() =>
        {
            connection.Host = "shell.example.test";
            ConnectionManager.AddConnection(ConnectionManager.DataSource, connection);
        });
        return connection;
    }

    static Connection[] Reloaded() => StartedProgram.OnMain(() =>
    {
        var engine = EngineCurrencyManager.DataSourceEngine;
        engine.ConnectionCacheID = null;
        engine.InternalConnectionList.Clear();
        Kernel.ConnectionService.RefreshConnections();
        return Kernel.ConnectionService.Connections;
    });

    static void AsTheUser(string file, Action action)
    {
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(AppKit.NSWindow.DidBecomeKeyNotification, notification =>
        {
            if (notification.Object is AppKit.NSSavePanel panel)
            {
                panel.Url = NSUrl.FromFilename(file);
            }
            else if ((notification.Object as AppKit.NSWindow)?.WindowController is DialogWindowController dialog)
            {
                (dialog.ContentController as SelectImportFileController)?.FileUrls.Add(NSUrl.FromFilename(file));
                if (dialog.ContentController is ExportSingleConnectionViewController export)
                {
                    export.Password = export.ConfirmationPassword = "export key";
                }

                typeof(DialogWindowController).GetMethod("butDefaultOK_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
            }
        });
        try
        {
            StartedProgram.OnMain(action);
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }
    }

    static void MenuItem(string selector) =>
        GlobalManager.MainMenuManager.ImportExportMenuManager.PerformSelector(new ObjCRuntime.Selector(selector), null, 0);

    [Fact]
    public void TheCsvExportOfAllEntriesFromTheMenuWritesTheFileChosen()
    {
        Saved("Csv menu server");
        var file = Path.Combine(Directory.CreateTempSubdirectory("export-csv").FullName, "entries.csv");

        // The Export all (CSV) menu item: its confirmation, the export dialog (its password), then the save panel.
        AsTheUser(file, () => MenuItem("MnuExportAllConnectionCsvClick:"));

        var csv = StartedProgram.OnMain(() => Kernel.ImportExportService.Unprotect(File.ReadAllText(file), "export key"));
        Assert.Contains(csv.Split('\n'), l => l.StartsWith("Csv menu server,,shell.example.test,"));
    }

    [Fact]
    public void TheXmlExportOfTheSelectionImportsBackThroughTheImportItem()
    {
        var saved = Saved("Xml exported server");
        var file = Path.Combine(Directory.CreateTempSubdirectory("export-xml").FullName, "servers.xml");

        // The Export (XML) of the selection; the entry is then deleted, and the Import menu item brings it back.
        AsTheUser(file, () => ActionManager.ExportCurrentConnections(new VirtualConnectionSource(saved), true));
        StartedProgram.OnMain(() => ActionManager.DeleteConnections(new VirtualConnectionSource(saved)));
        Assert.DoesNotContain(Reloaded(), c => c.ID == saved.ID);
        AsTheUser(file, () => MenuItem("MnuImportConnection_Click:"));

        Assert.Equal("Xml exported server", Assert.Single(Reloaded(), c => c.ID == saved.ID).Name);
    }

    [Fact]
    public void TheRdcManImportItemAddsTheFilesServers()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory("rdcman").FullName, "lab.rdcm");
        File.WriteAllText(file, """
            <?xml version="1.0" encoding="utf-8"?>
            <RDCMan programVersion="2.7" schemaVersion="3">
              <file>
                <properties><name>Lab</name></properties>
                <server><properties><name>rdcman-host.lab.test</name><displayName>RDCMan server</displayName></properties></server>
              </file>
            </RDCMan>
            """);

        // The RDCMan import menu item: its open panel gets the file.
        AsTheUser(file, () => MenuItem("mnuImportFromRDCM_Click:"));

        Assert.Contains(Reloaded(), c => c.Name == "RDCMan server" && c.ConnectionType == ConnectionType.RDPConfigured);
    }
}
