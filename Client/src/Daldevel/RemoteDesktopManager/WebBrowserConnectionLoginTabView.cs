using System;
using Foundation;
using AppKit;
using Client;


namespace Daldevel.RemoteDesktopManager
{
	#if __UNIFIED__
	using CoreGraphics;
	#else
	#endif

    [Register("WebBrowserConnectionLoginTabView")]
    public class WebBrowserConnectionLoginTabView : BaseView
    {
		public WebBrowserConnectionLoginTabView (nint handle) : base (handle)
		{
			
		}

		[Export("initWithCoder:")]
		public WebBrowserConnectionLoginTabView(NSCoder coder) : base(coder)
		{

		}

		void ReleaseDesignerOutlets()
		{
		}
    }
}
