/*
 * A WebKit view registered under its own Objective-C name that removes WebKit's Reload item from
 * the context menu before it is shown.
 */
using System.Linq;

using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using WebKit;

namespace Client.Controls;

[Register("DashboardWebView")]
public class DashboardWebView : WKWebView
{
    public DashboardWebView(NSCoder coder) : base(coder)
    {
    }

    public DashboardWebView(NativeHandle handle) : base(handle)
    {
    }

    public DashboardWebView(CGRect frame, WKWebViewConfiguration configuration) : base(frame, configuration)
    {
    }

    public override void WillOpenMenu(NSMenu menu, NSEvent theEvent)
    {
        // The item is found by WebKit's menu identifier, so a menu without Reload is left
        // unchanged.
        var reloadItem = menu.Items.FirstOrDefault(m => m.Identifier == "WKMenuItemIdentifierReload");
        if (reloadItem != null)
        {
            menu.RemoveItem(reloadItem);
        }
    }
}
