/*
 * Registers the view class behind the advanced search manager so it can be created from a nib or
 * from a native handle; both constructors defer entirely to BaseView, and it adds no behaviour of
 * its own.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AdvancedSearchManagerView")]
    public class AdvancedSearchManagerView : BaseView
    {
        public AdvancedSearchManagerView(IntPtr handle) : base(handle)
		{
        }

        [Export("initWithCoder:")]
        public AdvancedSearchManagerView(NSCoder coder) : base(coder)
		{
        }

        void demo_ReleaseDesignerOutlets()
        {
        }
    }
}
