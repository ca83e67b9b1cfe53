/*
 * Native view registered with the Objective-C runtime as PreviewInfoView so a nib can create it;
 * both constructors only pass the native handle or the archive coder on to BaseView.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Scaffolds;
using Foundation;
using DevoTabControl;
using Daldevel.NativeHelper;
using Client.Scaffolds;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PreviewInfoView")]
    public class PreviewInfoView : BaseView
    {
        public PreviewInfoView(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }
        [Export ("initWithCoder:")]
        public PreviewInfoView (NSCoder coder) : base (coder)
		{
        }
        private void ReleaseDesignerOutlets()
        {
        }
    }
}
