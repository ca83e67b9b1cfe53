/*
 * Shows the typing macro help page in a fixed 750 by 500 view built in code, with no nib. LoadView
 * creates the container and a web view that fills it, sets the preferred size, and then calls
 * AwakeFromNib itself. AwakeFromNib relabels the host dialog's OK button as Close, hides Cancel,
 * and loads the help HTML read through ManifestManager into the web view.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
    public class HelpTypingMacroViewController : BaseViewController
    {
        public HelpTypingMacroViewController(IntPtr handle) : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        public HelpTypingMacroViewController(Foundation.NSCoder coder) : base(coder)
        {
        }

        public HelpTypingMacroViewController()
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // With no dialog host the buttons are left alone and only the page is loaded.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.butClose;
                DialogHost.CancelButton.Hidden = true;
            }

            var html = ManifestManager.GetText("HelpTypingMacro/helpTypingMacro.html");
            // A null base URL leaves relative links in the HTML without a base to resolve against.
            _typingMacroWebView.MainFrame.LoadHtmlString(html, null);
        }

        private WebView _typingMacroWebView;

        public override void LoadView()
        {
            View = new BaseView(new CGRect(0, 0, 750, 500))
            {
                AutoresizingMask = NSViewResizingMask.NotSizable
            };

            _typingMacroWebView = new WebView(new CGRect(0, 0, View.Frame.Width, View.Frame.Height), "win32", "win32")
            {
                AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable | NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin
            };
            View.AddSubview(_typingMacroWebView);

            PreferredContentSize = new CGSize(750, 500);
            // Since no nib is loaded, AwakeFromNib is called by hand, and it must come after the
            // web view is created because it loads the HTML into that field.
            AwakeFromNib();
        }
    }
}
