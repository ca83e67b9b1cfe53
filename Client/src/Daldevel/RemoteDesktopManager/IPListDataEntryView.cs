/*
 * Registers a BaseView subclass with the Objective-C runtime, adding only the constructors used to
 * wrap a native handle or decode the view from an archive.
 */
using AppKit;
using Client;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("IPListDataEntryView")]
    public class IPListDataEntryView : BaseView
	{
        public IPListDataEntryView(NativeHandle handle) : base(handle)
		{

        }

        [Export("initWithCoder:")]
        public IPListDataEntryView(NSCoder coder) : base(coder)
        {
            
        }
	}
}
