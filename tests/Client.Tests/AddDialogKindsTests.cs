using System.Reflection;
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// Every kind the add dialog lists, added from the menu's action in the started program as a new user would: the type
/// clicked in the dialog, OK, the name typed in the entry's editor (and the host on its kind's page), OK, and the entry
/// read back from the data source.
/// </summary>
public class AddDialogKindsTests : IClassFixture<StartedProgram>
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    const string RefusedByItsPage = "refused by its page";

    /// <summary>Each kind opens an editor and is stored under the name typed, but for a kind whose page beside the
    /// general one refuses OK (its own validation, asking for more than a host: a URL, a key, an account chosen from its
    /// server, a listener or port forward added, a licence), which is then not stored; a contact's editor refuses it
    /// while it has no first name (nor last or company name), and takes its name from the first name typed.</summary>
    [Fact]
    public void EveryKindTheAddDialogListsOpensAnEditorAndIsStoredUnderTheNameTyped()
    {
        var offered = new List<string>();
        AddTheKindAt(0, item => offered.AddRange(item), null);

        var names = new Dictionary<string, string>();
        var failed = new List<string>();
        var refused = new HashSet<string>();
        for (var i = 0; i < offered.Count; i++)
        {
            var name = "Kind " + i + " " + Guid.NewGuid();
            try
            {
                var fault = AddTheKindAt(i, null, name);
                if (fault == RefusedByItsPage)
                {
                    refused.Add(name);
                }
                else if (fault != null)
                {
                    failed.Add(offered[i] + ": " + fault);
                }
            }
            catch (Exception e)
            {
                failed.Add(offered[i] + ": " + e.GetBaseException().GetType().Name);
            }
            names[name] = offered[i];
        }

        var stored = Reloaded().Select(c => c.Name).ToHashSet();
        failed.AddRange(names.Where(n => stored.Contains(n.Key) == refused.Contains(n.Key) && !failed.Any(f => f.StartsWith(n.Value + ":")))
            .Select(n => n.Value + (refused.Contains(n.Key) ? ": stored though its page refused" : ": not stored")));
        Assert.True(offered.Count > 100, offered.Count + " kinds listed");
        Assert.True(failed.Count == 0, failed.Count + " of " + offered.Count + ": " + string.Join(", ", failed));
    }

    /// <summary>Adds from the menu's action the kind listed at index in the add dialog (list hands the dialog's kinds
    /// and cancels it); what went wrong, or null.</summary>
    static string AddTheKindAt(int index, Action<IEnumerable<string>> list, string name)
    {
        var fault = list == null ? "no editor" : null;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is not DialogWindowController dialog)
            {
                return;
            }
            if (dialog.ContentController is AddConnectionViewController add)
            {
                var types = (NSArrayController)typeof(AddConnectionViewController).GetProperty("acTypes", Private)!.GetValue(add)!;
                var items = types.ArrangedObjects();
                if (list != null)
                {
                    list(items.Select(o => ((BindingNode)o).GetContentObject<ConnectionItemView>()).Select(v => v.NameWithSuffix + " (" + v.Connection?.ConnectionType + ")"));
                    Press(dialog, "butDefaultCancel_Click");
                    return;
                }
                types.SetSelectedObjects(new[] { items[index] });
                Press(dialog, "butDefaultOK_Click");
            }
            else if (dialog.ContentController is ConnectionHostViewController host)
            {
                fault = null;
                var editor = (BaseConnectionViewController)typeof(ConnectionHostViewController).GetField("editor", Private)!.GetValue(host)!;
                if (editor is ConnectionContactViewController)
                {
                    fault = dialog.ContentController.OnBeforeOKClick() ? "a contact with no first name is taken" : null;
                    editor.ConnectionModel.MetaInformation.FirstName = name;
                }
                else
                {
                    editor.ConnectionModel.Name = name;
                    TypeHostsAndPorts(editor.ConnectionModel);
                }
                var page = (BaseSettingsViewController)typeof(ConnectionHostViewController).GetField("settings", Private)!.GetValue(host);
                fault ??= page?.OnBeforeOKClick() == false ? RefusedByItsPage : null;
                Press(dialog, "butDefaultOK_Click");
            }
        });
        try
        {
            StartedProgram.OnMain(() => ActionManager.AddEntry(new VirtualConnectionSource()));
            return fault;
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }
    }

    /// <summary>What a user types on the kind's page beside the general page: every empty host, and every port not
    /// set, of the model's settings.</summary>
    static void TypeHostsAndPorts(ConnectionModel model)
    {
        foreach (var settings in typeof(ConnectionModel).GetProperties().Where(p => typeof(NSObject).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0).Select(p => p.GetValue(model)).Append(model))
        {
            foreach (var field in settings?.GetType().GetProperties().Where(p => p.CanWrite && p.GetIndexParameters().Length == 0) ?? [])
            {
                if (field.Name.EndsWith("Host") && field.PropertyType == typeof(string) && string.IsNullOrEmpty((string)field.GetValue(settings)))
                {
                    field.SetValue(settings, "127.0.0.1");
                }
                else if (field.Name.EndsWith("Port") && field.PropertyType == typeof(int) && (int)field.GetValue(settings)! <= 0)
                {
                    field.SetValue(settings, 22);
                }
            }
        }
    }

    static void Press(DialogWindowController dialog, string button) =>
        typeof(DialogWindowController).GetMethod(button, Private)!.Invoke(dialog, new object[] { null });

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
