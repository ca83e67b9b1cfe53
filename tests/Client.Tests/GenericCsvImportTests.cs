using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// Import > CSV > Generic CSV in the started program, run in its main loop: the user, in each window as it becomes key,
/// chooses the file in the open panel, goes through the wizard's tabs with Next and takes the mappings it offers (OK),
/// then confirms the list of entries to import.
/// </summary>
public class GenericCsvImportTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheGenericCsvImportFromTheMenuAddsTheFilesRows()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory("generic-csv").FullName, "servers.csv");
        File.WriteAllText(file, "Name,Host,UserName\nCsv build box,build.csv.test,builder\nCsv web server,web.csv.test,webadmin\n");
        var ok = typeof(DialogWindowController).GetMethod("butDefaultOK_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if (notification.Object is NSSavePanel panel)
            {
                panel.Url = NSUrl.FromFilename(file);
            }
            else if ((notification.Object as NSWindow)?.WindowController is DialogWindowController dialog)
            {
                if (dialog.ContentController is ImportGenericCsvViewController wizard)
                {
                    wizard.PerformSelector(new ObjCRuntime.Selector("BrowseCsvFile:"), null, 0);
                    var next = (NSButton)wizard.AdditionalDialogControls.Last();
                    next.PerformClick();
                    next.PerformClick();
                    Assert.True(dialog.ContentController.DialogHost.OKButton.Enabled);
                }

                ok.Invoke(dialog, new object[] { null });
            }
        });
        try
        {
            StartedProgram.OnMain(() => GlobalManager.MainMenuManager.ImportExportMenuManager.MnuImportGenericCsv.Command.Handler(null, EventArgs.Empty));
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }

        var entries = StartedProgram.OnMain(() =>
        {
            var engine = EngineCurrencyManager.DataSourceEngine;
            engine.ConnectionCacheID = null;
            engine.InternalConnectionList.Clear();
            Kernel.ConnectionService.RefreshConnections();
            return Kernel.ConnectionService.Connections;
        });
        Assert.Contains(entries, c => c.Name == "Csv build box" && c.Host == "build.csv.test" && c.HostUserName == "builder");
        Assert.Contains(entries, c => c.Name == "Csv web server" && c.Host == "web.csv.test" && c.HostUserName == "webadmin");
    }
}
