using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// The macOS program's screens reached through the actions its menu items call, in the started program; the test acts
/// as the user while each dialog is key.
/// </summary>
public class ScreensTestsMU : IClassFixture<StartedProgram>
{
    [Fact]
    public void AddFromTheMenuAddsTheTypeChosen()
    {
        var name = "Added " + Guid.NewGuid();
        var log = new List<string>();
        WhileShown<NSViewController>((dialog, screen) =>
        {
            log.Add(screen.GetType().Name);
            if (screen is AddConnectionViewController add)
            {
                // The user clicks the SSH shell type among those listed for the category selected first, then OK.
                var types = (NSArrayController)typeof(AddConnectionViewController).GetProperty("acTypes", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(add);
                log.Add("arranged " + types.ArrangedObjects().Length);
                types.SetSelectedObjects(types.ArrangedObjects().Where(o => ((BindingNode)o).GetContentObject<ConnectionItemView>().Connection?.ConnectionType == ConnectionType.SSHShell).Take(1).ToArray());
                log.Add("selected " + types.SelectedObjects.Length);
                Press(dialog, "butDefaultOK_Click");
            }
            else if (screen is ConnectionHostViewController host)
            {
                ((BaseConnectionViewController)typeof(ConnectionHostViewController).GetField("editor", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(host)).ConnectionModel.Name = name;
                Press(dialog, "butDefaultOK_Click");
            }
        }, () => StartedProgram.OnMain(() => ActionManager.AddEntry(new VirtualConnectionSource())));

        Assert.True(Reloaded().Any(c => c.Name == name && c.ConnectionType == ConnectionType.SSHShell), string.Join("\n", log));
    }

    static void WhileShown<TScreen>(Action<DialogWindowController, TScreen> user, Action action)
    {
        var shown = false;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is DialogWindowController { ContentController: TScreen screen } dialog)
            {
                shown = true;
                user(dialog, screen);
            }
        });
        try
        {
            action();
            Assert.True(shown);
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }
    }

    static void Press(DialogWindowController dialog, string button) =>
        typeof(DialogWindowController).GetMethod(button, BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(dialog, new object[] { null });

    /// <summary>The entries as the data source holds them, read again from it.</summary>
    static Connection[] Reloaded() => StartedProgram.OnMain(() =>
    {
        var engine = EngineCurrencyManager.DataSourceEngine;
        engine.ConnectionCacheID = null;
        engine.InternalConnectionList.Clear();
        Kernel.ConnectionService.RefreshConnections();
        return Kernel.ConnectionService.Connections.ToArray();
    });
}
