using Client.Windows.DataSources;
using Client.Windows.Messages;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// The question an online drive data source's load asks (DODMigrationManager, the step ConnectionManager runs when the
/// current data source becomes a drive): a user who answers No, ticking "don't ask again", gets no migration window, and
/// the question is kept off for that data source.
/// </summary>
public partial class StartTests
{
    [Fact]
    public void NoToTheOnlineDriveMigrationQuestionOpensNoMigrationAndCanStopTheQuestion()
    {
        Start();
        var drive = new DaldevelOnlineDriveConnectionDataSource { ID = Guid.NewGuid(), Name = "Old drive", UserName = "olduser@example.test" };

        Later(() => DODMigrationManager.MigrateToHubPersonal(drive, true));
        var question = NextDialog<DontAskAgainActionsMessageDialog>();
        gtk.Run(() =>
        {
            question.DontAskAgainChecked = true;
            question.Respond(1);
        });

        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => Kernel.OptionService.OptionExtension.DisabledDODMigrationPromptsList.Contains(drive.IDString)), TimeSpan.FromSeconds(10)));
        gtk.Settle();
        Assert.DoesNotContain(gtk.Run(() => Gtk.Window.ListToplevels().Where(w => w.Visible).ToArray()), w => w is MigrateDODToHubPersonalWindow or Client.Windows.WaitingForLucidWindow);
    }
}
