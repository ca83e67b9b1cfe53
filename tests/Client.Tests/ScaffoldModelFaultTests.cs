using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Foundation;

namespace Client.Tests;

public class ScaffoldModelFaultTests
{
    class Observer : NSObject
    {
        public readonly List<string> Keys = new();
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context) => Keys.Add(keyPath);
    }

    [Fact]
    public void CredentialsOfAnEmptyOverrideReadAsNull()
    {
        Assert.Null(new CredentialOverrideDataModel((CredentialOverrideData)null).Credentials);
    }

    [Fact]
    public void ClearedViewStyleKeepsTheStoredStyle()
    {
        var connection = new FileExplorerConnection { ViewStyle = FileViewStyle.Details };
        new FileExplorerConnectionModel(connection).ViewStyleValue = null;
        Assert.Equal(FileViewStyle.Details, connection.ViewStyle);
    }

    [Fact]
    public void SetUserTemplateIsReadBack()
    {
        var model = new DataSourceSettingsModel(new DataSourceSettings());
        var first = model.UserInfoTemplate;
        var template = new UserInfoTemplate();
        model.UserInfoTemplate = template;
        Assert.NotSame(first, template);
        Assert.Same(template, model.UserInfoTemplate);
    }

    [Fact]
    public void AuthorizedDurationNotifiesItsOwnKey()
    {
        var model = new AccessRequestEntityModel(new AccessRequestEntity());
        var observer = new Observer();
        model.AddObserver(observer, "selectedAuthorizedAccessDuration", 0, IntPtr.Zero);
        model.AddObserver(observer, "selectedAccessDuration", 0, IntPtr.Zero);
        model.SelectedAuthorizedAccessDuration = null;
        Assert.Equal(new[] { "selectedAuthorizedAccessDuration" }, observer.Keys);
    }
}
