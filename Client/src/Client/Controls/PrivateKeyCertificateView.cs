/*
 * Hosts the private-key certificate editor inside a plain view. Initialize binds the internal
 * controller to an observed key path and to this view's KVO-compliant enabled flag. It then adds
 * the controller's view as a subview that fills this view and resizes with it. Nothing is shown
 * until Initialize runs.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Client.Controls;

[Register("PrivateKeyCertificateView")]
public class PrivateKeyCertificateView : NSView
{
    /// <summary>
    /// Created with the current UI engine at construction time, whichever constructor is used.
    /// </summary>
    private readonly InternalPrivateKeyCertificateViewController internalController = new(EngineCurrencyManager.CurrentUIEngine);

    private bool enabled = true;

    public PrivateKeyCertificateView(NativeHandle handle) : base(handle)
    {
    }
    [Export("initWithCoder:")]
    public PrivateKeyCertificateView(NSCoder coder) : base(coder)
    {
    }
    public PrivateKeyCertificateView(CGRect frame) : base(frame)
    {
    }
    
    [Export("enabled")]
    public bool Enabled {
        get { return enabled; }
        set {
            // Manual will/did notifications let bindings, such as the internal controller's
            // enabled binding, see each change.
            this.WillChangeValue ("enabled");
            enabled = value;
            this.DidChangeValue ("enabled");
        }
    }
    
    public void Initialize(NSObject observable, string privateKeyPath)
    {
        internalController.Bind("privateKeyObserver", observable, privateKeyPath);
        // Binding enabled to this view lets the Enabled property switch the inner editor on and
        // off.
        internalController.Bind(new NSString("enabled"), this, "enabled", ObjectHelper.NSDictionaryEmpty);
        
        InitializeInternalView();
    }

    private void InitializeInternalView()
    {
        var internalView = internalController.View;

        // The subview copies this view's current size and then follows it through the width and
        // height autoresizing flags.
        internalView.SetFrameSize(Frame.Size);
        internalView.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin
            | NSViewResizingMask.MinYMargin | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin;
        AddSubview(internalView);
    }

}
