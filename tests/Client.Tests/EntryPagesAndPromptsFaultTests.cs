using System.Reflection;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Tests;

/// <summary>
/// The entry's events page, the group page's folder name and the approval code prompt, each on plain input.
/// </summary>
public class EntryPagesAndPromptsFaultTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void SavingAMacroBeforeConnectActionCopiesItsMacro()
    {
        var edited = new Connection();
        edited.Events.BeforeConnectionEvent = ConnectionEventType.Macro;
        edited.Events.BeforeConnectionMacroScriptID = "macro-7";
        var target = new Connection();

        new ConnectionEventsViewController { ConnectionModel = new ConnectionModel(edited) }.SaveConnectionFromControls(target);

        Assert.Equal((ConnectionEventType.Macro, "macro-7"), (target.Events.BeforeConnectionEvent, target.Events.BeforeConnectionMacroScriptID));
    }

    [Fact]
    public void AFolderNameEndingInABackslashAndASpaceLosesBoth()
    {
        var cleanName = typeof(ConnectionGroupViewController).GetMethod("CleanName", BindingFlags.Static | BindingFlags.NonPublic)!;

        Assert.Equal("Web", cleanName.Invoke(null, new object[] { "Web\\ " }));
    }

    [Fact]
    public void OkWithNoApprovalCodeTypedKeepsThePromptOpen()
    {
        var prompt = new ConnectionApprovalConfirmationPromptViewController(null, ConnectionApprovalConfirmationType.Email, new Connection());

        Assert.False(prompt.OnBeforeOKClick());
    }
}
