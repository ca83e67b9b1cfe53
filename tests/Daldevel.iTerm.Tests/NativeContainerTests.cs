using AppKit;
using Daldevel.iTerm;
using Foundation;
using ObjCRuntime;

namespace Daldevel.iTerm.Tests;

public class NativeContainerTests
{
    class NativeViewController : NSObject, INativeViewController
    {
        public NSView NativeView { get; } = new NSView();
        public NSDictionary Options;
        public void Connect(NSDictionary options) => Options = options;
        public void SendInput(NSData data) { }
    }

    [Fact]
    public void NativeStatusReportsRaiseOneEventPerChange()
    {
        var native = new NativeViewController();
        var container = new NativeContainer((owner, settings) => native);
        var changes = 0;
        container.SessionStatusChanged += (s, e) => changes++;

        var options = new NSDictionary();
        container.Connect(options);
        Assert.Same(options, native.Options);

        var statusChanged = new Selector("sessionStatusChanged:");
        container.PerformSelector(statusChanged, NSNumber.FromInt32((int)SessionStatus.Connected), 0);
        container.PerformSelector(statusChanged, NSNumber.FromInt32((int)SessionStatus.Connected), 0);

        Assert.Equal(SessionStatus.Connected, container.SessionStatus);
        Assert.Equal(1, changes);
        Assert.Same(native.NativeView, container.SessionView);
    }

    [Fact]
    public void MessagesTheNativeObjectLacksAreNotSent()
    {
        var container = new NativeContainer((owner, settings) => new NativeViewController()) { SessionStatus = SessionStatus.Connected };

        Assert.False(container.SendMessageBool("isBroadcasting"));
        Assert.Null(container.SendMessage<NSString>("title"));
        container.Disconnect();
    }
}
