using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Tests;

/// <summary>Binding models' keys as a bound view meets them (the mode list needs the started program's texts).</summary>
public class ScaffoldKeyFaultTests : IClassFixture<StartedProgram>
{
    class Observer : NSObject
    {
        public readonly List<string> Keys = new();
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context) => Keys.Add(keyPath);
    }

    [Fact]
    public void AHostSetInCodeReachesTheViewBoundToTheHostKey()
    {
        var model = new HyperVConnectionModel(new HyperVConnection());
        var observer = new Observer();
        model.AddObserver(observer, "host", NSKeyValueObservingOptions.New, IntPtr.Zero);

        model.Host = "hyperv.example";

        Assert.Equal(new[] { "host" }, observer.Keys);
    }

    [Fact]
    public void TheModePopupReadsTheListenersMode()
    {
        var model = new JetsocatListenerModel(null, new JetsocatListener(JetsocatListenerMode.Forward, "127.0.0.1:8080", "intranet:80"));

        var selected = model.ValueForKey(new NSString("selectedJetsocatListenerMode")) as EnumValueModel;

        Assert.Equal((int)JetsocatListenerMode.Forward, selected?.Value);
    }
}
