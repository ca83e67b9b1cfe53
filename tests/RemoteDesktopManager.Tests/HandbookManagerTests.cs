using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Tests;

public class HandbookManagerTests
{
    [Fact]
    public void APageThatMentionsImageWithoutAnIdIsExportedUnchanged()
    {
        const string text = "![logo](logo.png) The image: field is described below.";

        var export = Task.Run(() => HandbookManager.ChangeImagesToRelativePathForExport(text, new Connection()));

        Assert.True(export.Wait(TimeSpan.FromSeconds(10)));
        Assert.Equal(text, export.Result);
    }
}
