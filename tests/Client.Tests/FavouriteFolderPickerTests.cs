using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>The macOS favourite-folder picker, in the started program.</summary>
public class FavouriteFolderPickerTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheFavouriteFolderPickerShowsEveryNamedFolderUnderItsRoot()
    {
        var field = typeof(FavoriteManager).GetField("folderContainer", BindingFlags.Static | BindingFlags.NonPublic)!;
        var kept = field.GetValue(null);
        var container = new FavoriteFolderContainer();
        container.Folders.AddRange(new[] { new FavoriteFolder("Work"), new FavoriteFolder(string.Empty) });
        field.SetValue(null, container);
        try
        {
            var names = StartedProgram.OnMain(() =>
            {
                var picker = new SelectFavoriteFolderViewController();
                _ = picker.View;
                var root = (NSObject)typeof(SelectFavoriteFolderViewController).GetField("_rootFolder", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(picker)!;
                return ((NSArray)root.ValueForKey(new NSString("children"))).ToManagedArray().Select(c => c.ValueForKey(new NSString("name")).ToString()).ToArray();
            });

            Assert.Equal(new[] { "Work" }, names);
        }
        finally
        {
            field.SetValue(null, kept);
        }
    }
}
