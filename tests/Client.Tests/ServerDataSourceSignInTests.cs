using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// A server data source added through the data source manager and made current, against stubs/RDMSServer on 127.0.0.1:
/// its sign-in opens the server's sign-in address in the browser (a stand-in xdg-open first on PATH that keeps the
/// address), where the user signs in. A wrong password is refused and the waiting view shows the server's refusal; the
/// load then asks again, and signed in with the right password the data source opens the server's vault, where the
/// load's licence check stops it (no licence is registered): on macOS security management opens on the licences and,
/// closed, opens again at the load that follows (024 ActionManager.InternalOpenSecurityManagement refreshes after it).
/// </summary>
public class ServerDataSourceSignInTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void AServerDataSourceRefusesAWrongPasswordThenSignsInUpToTheLicenceCheck()
    {
        var local = StartedProgram.OnMain(() => ConnectionManager.DataSource);
        var server = RDMSServer.Create(["--urls", "http://127.0.0.1:0", "--user", "rdmsuser", "--password", "server password", "--Logging:LogLevel:Default=Warning"]);
        server.StartAsync().GetAwaiter().GetResult();
        var browser = Directory.CreateTempSubdirectory("browser").FullName;
        var opened = Path.Combine(browser, "opened");
        File.WriteAllText(Path.Combine(browser, "xdg-open"), $"#!/bin/sh\necho \"$1\" > '{opened}'\n");
        File.SetUnixFileMode(Path.Combine(browser, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserExecute);
        var path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", browser + ":" + path);
        // The user, at each address the program opens in the browser: first with a wrong password, then with the right one.
        var signIn = Task.Run(() =>
        {
            foreach (var password in new[] { "wrong password", "server password" })
            {
                Assert.True(SpinWait.SpinUntil(() => File.Exists(opened) && File.ReadAllText(opened).Contains('\n'), TimeSpan.FromSeconds(30)));
                var address = File.ReadAllText(opened).Trim();
                File.Delete(opened);
                using var http = new HttpClient();
                Assert.True(http.PostAsync(address, new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = "rdmsuser", ["password"] = password })).Result.IsSuccessStatusCode);
            }
        });
        var waiting = new List<BRAROVANAuthenticationWaitingViewController>();
        var licence = new List<bool>();
        string repository = null;
        Guid? target = null;
        var inManager = false;
        // The user, in each dialog as it becomes key: in the data sources dialog, "New data source" (the first time) or
        // the target's row; in the New data source dialog, the server type; in its editor, the name, host and user name;
        // each is confirmed (and any prompt that follows).
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(AppKit.NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as AppKit.NSWindow)?.WindowController is not DialogWindowController dialog || (dialog.ContentController is DataSourceOptionsViewController && inManager))
            {
                return;
            }

            // The waiting view stays while the user signs in, in the browser.
            if (dialog.ContentController is BRAROVANAuthenticationWaitingViewController view)
            {
                waiting.Add(view);
                return;
            }

            // Signed in, the load checks the licence (none is registered): security management opens on the licences,
            // and once closed the next load opens it again. The second time the server has gone away, so the load ends.
            if (dialog.ContentController is SecurityManagementViewController)
            {
                licence.Add(ConnectionManager.DataSource is RDMSConnectionDataSource { IsLogged: true });
                repository = ConnectionManager.DataSource.Engine.Context.Repositories.SingleOrDefault(r => r.IDString == ConnectionManager.DataSource.RepositoryID)?.Name;
                if (licence.Count == 2)
                {
                    server.StopAsync().Wait();
                }
            }

            switch (dialog.ContentController)
            {
                case DataSourceOptionsViewController options:
                    inManager = true;
                    if (target == null)
                    {
                        var bar = (AppKit.NSView)typeof(Client.Controls.ActionBar).GetField("_container", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(Outlet<Client.Controls.ActionBar>(options, "abActions"));
                        bar.Subviews.OfType<AppKit.NSButton>().First(b => b.ToolTip == Daldevel.RemoteDesktopManager.Properties.UIResources.lblNewDataSource).PerformClick();
                    }
                    else
                    {
                        Outlet<AppKit.NSOutlineView>(options, "ovDataSources").SelectRow(Array.FindIndex(options.DataSources, d => d.DataSource.ID == target), false);
                    }
                    break;
                case AddDataSourceViewController add:
                    var types = Outlet<AppKit.NSArrayController>(add, "acDataSources");
                    types.SetSelectedObjects(types.ArrangedObjects().Cast<Client.Scaffolds.BaseConnectionDataSourceModel>().Where(m => m.DataSource is RDMSConnectionDataSource).ToArray());
                    break;
                case DataSourceViewController editor:
                    var dataSource = (RDMSConnectionDataSource)editor.DataSource;
                    dataSource.Name = "Team server";
                    dataSource.Server = server.Urls.First();
                    dataSource.UserName = "rdmsuser";
                    break;
            }

            typeof(DialogWindowController).GetMethod("butDefaultOK_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
            inManager &= dialog.ContentController is not DataSourceOptionsViewController;
        });
        try
        {
            // The load that follows the second licence window finds the server gone.
            Assert.Throws<Daldevel.RemoteDesktopManager.Business.TryGoOfflineException>(() => StartedProgram.OnMain(ActionManager.EditDataSource));
            signIn.Wait();
            // Signed in when the licence check opened, and again, in the server's vault, when it opened at the next load.
            Assert.Equal(new[] { true, true }, licence);
            Assert.Equal("Default", repository);
            // The wrong password was refused: the first waiting view shows the server's refusal.
            Assert.Equal("The user name or password is incorrect.", StartedProgram.OnMain(() => (string)typeof(BRAROVANAuthenticationWaitingViewController).GetProperty("Message", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(waiting[0])));
            target = local.ID;
            StartedProgram.OnMain(ActionManager.EditDataSource);
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
            Environment.SetEnvironmentVariable("PATH", path);
            server.DisposeAsync().AsTask().Wait();
        }

        Assert.Equal(local.ID, StartedProgram.OnMain(() => ConnectionManager.DataSource).ID);
    }

    static T Outlet<T>(NSObject owner, string name) =>
        (T)owner.GetType().GetProperty(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(owner);
}
