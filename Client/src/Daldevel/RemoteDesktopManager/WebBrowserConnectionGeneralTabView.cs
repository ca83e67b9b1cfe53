using System;
using Foundation;
using AppKit;
using Client;


namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The view of the web browser editor's general tab (the "WebBrowserConnectionGeneralTab" nib's top view); its
    /// controls are the controller's outlets and bindings.
    /// </summary>
    [Register("WebBrowserConnectionGeneralTabView")]
    public class WebBrowserConnectionGeneralTabView : BaseView
    {
		public WebBrowserConnectionGeneralTabView (nint handle) : base (handle)
		{
			
		}

		[Export("initWithCoder:")]
		public WebBrowserConnectionGeneralTabView(NSCoder coder) : base(coder)
		{

		}
    }
}
