/*
 * Native-registered view that can be created from a native handle or decoded through
 * initWithCoder:; it holds a single outlet, freWebBrowserToolBar, which ReleaseDesignerOutlets
 * disposes and sets to null.
 */
using System.CodeDom.Compiler;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedSafariWebBrowserPageView")]
    public class EmbeddedSafariWebBrowserPageView : BaseView
    {
        [Export("initWithCoder:")]
        public EmbeddedSafariWebBrowserPageView(NSCoder coder) : base(coder)
        {
        }

        public EmbeddedSafariWebBrowserPageView(System.IntPtr handle) : base(handle)
        {
        }

        [Outlet]
        NSObject freWebBrowserToolBar { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (freWebBrowserToolBar != null)
            {
                freWebBrowserToolBar.Dispose();
                freWebBrowserToolBar = null;
            }
        }
    }
}
