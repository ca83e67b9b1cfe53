using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Foundation;
using WaykQualityMode = Daldevel.Hub.Interoperability.Common.WaykQualityMode;

namespace Client.Tests;

/// <summary>Terminal, Wayk and data source binding models as their bound views meet them (the Wayk lists need the started program's texts).</summary>
public class TerminalAndWaykBindingFaultTests : IClassFixture<StartedProgram>
{
    class Observer : NSObject
    {
        public readonly List<string> Keys = new();
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context) => Keys.Add(keyPath);
    }

    [Fact]
    public void AColourResetInCodeReachesTheColourWellBoundToItsKey()
    {
        var model = new TerminalConnectionModel(new TerminalConnection());
        var observer = new Observer();
        model.AddObserver(observer, "colorANSIBlack", NSKeyValueObservingOptions.New, IntPtr.Zero);

        model.ColorANSIBlack = "123456";

        Assert.Equal(new[] { "colorANSIBlack" }, observer.Keys);
    }

    [Fact]
    public void TheWaykPopupsShowTheStoredChoices()
    {
        var model = new WaykConnectionModel(new Daldevel.RemoteDesktopManager.Business.WaykConnection { MacUseOpenGL = DefaultBoolean.False, QualityMode = WaykQualityMode.High });

        var useOpenGL = model.ValueForKey(new NSString("useOpenGL")) as EnumValueModel;
        var quality = model.ValueForKey(new NSString("quality")) as EnumValueModel;

        Assert.Equal<(int?, int?)>(((int)DefaultBoolean.False, (int)WaykQualityMode.High), (useOpenGL?.Value, quality?.Value));
    }

    [Fact]
    public void AnXmlDataSourceModelWithoutAStoreReadsItsImagesKeyAsFalse()
    {
        var model = new XmlConnectionDataSourceModel((XmlConnectionDataSource)null);

        Assert.False(model.AllowCustomImages);
    }
}
