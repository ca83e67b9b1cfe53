/*
 * A BaseView subclass registered with the Objective-C runtime under its own name; both
 * constructors only pass the native handle or coder on to the base view.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;

namespace Client
{
    [Register("ExportAllVaultsView")]
    public class ExportAllVaultsView : BaseView
    {
        public ExportAllVaultsView(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ExportAllVaultsView(NSCoder coder) : base(coder)
        {
        }
    }
}
