using System;
using Client;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedWebBrowserPagerView")]
    public partial class EmbeddedWebBrowserPagerView : BaseView
    {
        /// <summary>
        /// The handle constructor lets the runtime wrap an existing native view instance.
        /// </summary>
        public EmbeddedWebBrowserPagerView(nint handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the view is loaded from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public EmbeddedWebBrowserPagerView(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Used when the view is made in code, with its frame.
        /// </summary>
        public EmbeddedWebBrowserPagerView(CGRect frameRect) : base(frameRect)
        {
        }
    }
}
