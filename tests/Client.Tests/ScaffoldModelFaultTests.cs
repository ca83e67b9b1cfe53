using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Foundation;

namespace Client.Tests;

/// <summary>
/// Binding models of the Scaffolds folder: what they store, and what their bound views hear.
/// </summary>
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

    [Fact]
    public void ATaskDurationInDaysIsAnIsoDuration()
    {
        Assert.Equal("P3D", RemoteTaskSettingsModel.GetPeriodOfTime(3, TaskTriggerUnitOfTime.DAYS));
    }

    [Fact]
    public void ASavedLocalForwardingRuleLoadsBackAsLocal()
    {
        var rule = new SSHPortForwardingConfigurationModel { Protocol = SSHPortForwardingProtocol.TCP, Location = PortForwardMode.Local, SourcePort = "8080", Destination = "db:5432" };

        var loaded = SSHPortForwardingConfigurationModel.FromString(SSHPortForwardingConfigurationModel.AsString(rule));

        Assert.Equal((PortForwardMode.Local, "8080", "db:5432"), (loaded.Location, loaded.SourcePort, loaded.Destination));
    }

    [Fact]
    public void AViewBoundToTheExportedKeyHearsAChangeMadeInCode()
    {
        var model = new S3ConnectionModel(new Daldevel.RemoteDesktopManager.Business.S3Connection());
        var observer = new Observer();
        model.AddObserver(observer, "accessKeyId", NSKeyValueObservingOptions.New, IntPtr.Zero);

        model.AccessKeyId = "AKID";

        Assert.Equal(new[] { "accessKeyId" }, observer.Keys);
    }

    [Fact]
    public void ARowsTextSetInCodeReachesTheViewBoundToTheTextKey()
    {
        var row = new CustomEnumValueModel(new EnumValueModel(new Daldevel.RemoteDesktopManager.Localizations.EnumValue(typeof(FileViewStyle), "Details", "Details")));
        var observer = new Observer();
        row.AddObserver(observer, "text", NSKeyValueObservingOptions.New, IntPtr.Zero);

        row.Text = "List details";

        Assert.Equal(new[] { "text" }, observer.Keys);
    }

    [Fact]
    public void AnAccountModelWithNoAccountTakesWritesWithoutThrowing()
    {
        var model = new BeyondTrustPasswordSafeConsoleAccountModel(null) { Account = "admin", Port = 22 };
        Assert.Equal(((string)null, 0), (model.Account, model.Port));
    }

    [Fact]
    public void AnOtpKeySetInCodeReachesTheViewBoundToItsKey()
    {
        var model = new CredentialsConnectionModel(new CredentialsConnection());
        var observer = new Observer();
        model.AddObserver(observer, "oTPKey", NSKeyValueObservingOptions.New, IntPtr.Zero);

        model.OTPKey = "JBSWY3DPEHPK3PXP";

        Assert.Equal(new[] { "oTPKey" }, observer.Keys);
    }

    [Fact]
    public void ADropboxModelWithNoDataSourceReadsItsFallbacks()
    {
        var model = new DropBoxConnectionDataSourceModel(null);
        Assert.Equal(((NSObject)null, DropboxMode.Unknown, false), (model.ValueForKey(new NSString("id")), model.Mode, model.OfflineModeValue));
    }
}
