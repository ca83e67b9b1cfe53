using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// The add dialog's deferred tree set-up, the keyword picker's search filter and the Active Directory PAM
/// provider's gateway popup, each on plain input.
/// </summary>
public class AddEntryKeywordAndGatewayFaultTests : IClassFixture<StartedProgram>
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>The add dialog opens with its first category selected (the deferred call named no exported selector).</summary>
    [Fact]
    public void TheAddDialogOpensWithItsFirstCategorySelected()
    {
        nint? selected = null;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is DialogWindowController { ContentController: AddConnectionViewController add } dialog)
            {
                selected = ((NSOutlineView)typeof(AddConnectionViewController).GetProperty("ovCategories", Private)!.GetValue(add)!).SelectedRow;
                typeof(DialogWindowController).GetMethod("butDefaultCancel_Click", Private)!.Invoke(dialog, new object[] { null });
            }
        });
        try
        {
            StartedProgram.OnMain(() => ActionManager.AddEntry(new VirtualConnectionSource()));
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }

        Assert.Equal((nint)0, selected);
    }

    /// <summary>A keyword the entry doesn't have stays unselected while the user searches the list.</summary>
    [Fact]
    public void SearchingTheKeywordsLeavesAnUnselectedKeywordUnselected()
    {
        var row = StartedProgram.OnMain(() =>
        {
            var picker = new AddKeywordViewController("web", true);
            _ = picker.View;
            picker.Keywords.Add(new AddKeywordViewController.Keyword("webmail", false));
            picker.SetValueForKey(new NSString("mail"), new NSString("searchResult"));
            var rows = (NSArrayController)typeof(AddKeywordViewController).GetProperty("keywordsArrayController", Private)!.GetValue(picker)!;
            return rows.ArrangedObjects().OfType<AddKeywordViewController.Keyword>().Single();
        });

        Assert.Equal(("webmail", false), (row.Text, row.Selected));
    }

    /// <summary>The gateway popup reads the selected gateway back (only a setter was exported, so it read nothing).</summary>
    [Fact]
    public void TheActiveDirectoryPamProviderGatewayPopupReadsItsSelectedGateway()
    {
        var entry = new Connection { ConnectionType = ConnectionType.PAMProvider };
        entry.PAMProvider.DomainName = "corp.example";
        var selected = StartedProgram.OnMain(() =>
        {
            var page = ViewControllerFactories.SettingsView.CreateController(new ActiveDirectoryPamProviderTypeDescriptor());
            page.ConnectionModel = new Client.Scaffolds.ConnectionModel(entry);
            page.LoadConnectionInControls(entry);
            return page.ValueForKey(new NSString("selectedGateway"));
        });

        Assert.NotNull(selected);
    }
}
