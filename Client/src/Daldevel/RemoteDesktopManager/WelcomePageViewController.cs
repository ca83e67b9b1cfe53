/*
 * Builds a welcome screen with a 30-point bar across the top and a web view filling the rest of
 * the view. The bar holds a "don't show again" checkbox on the left and back and forward arrows on
 * the right. The web view loads the default HTML welcome page from the data source settings. The
 * arrow handlers step through the web view's history, and the checkbox writes the inverse of its
 * state to the ShowWelcomePage option and saves it. LoadView creates the web view and checkbox, so
 * the handlers depend on it having run first.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
    public class WelcomePageViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Stays null until LoadView runs, and ToggleDontShowAgain reads its State.
        /// </summary>
        private NSButton dontShowAgainCheckbox;

        /// <summary>
        /// Assigned in LoadView, and both navigation handlers call into it.
        /// </summary>
        private WKWebView webView;

        public WelcomePageViewController(ConnectionEngine engine) : base(engine)
        {
        }

        public override void LoadView()
        {
            // Runs first so that View exists before subviews and constraints are attached to it.
            base.LoadView();

            this.dontShowAgainCheckbox = new NSButton();
            this.dontShowAgainCheckbox.Title = UIResources.lblDontShowAgain;
            this.dontShowAgainCheckbox.Bordered = true;
            // Turning off autoresizing-mask translation lets the explicit constraints below place
            // the control without conflicting generated constraints, and every view here does the
            // same.
            this.dontShowAgainCheckbox.TranslatesAutoresizingMaskIntoConstraints = false;
            // The Switch type draws a checkbox whose State alternates between On and Off on each
            // click.
            this.dontShowAgainCheckbox.SetButtonType(NSButtonType.Switch);
            // The handler is passed with lambdas that attach and detach it, so the helper controls
            // the subscription to Activated.
            EventSubscriptionHandler.RegisterEventHandler(this.ToggleDontShowAgain, handler => this.dontShowAgainCheckbox.Activated += handler, handler => this.dontShowAgainCheckbox.Activated -= handler);


            NSButton backBtn = new NSButton();
            // The title is empty so that only the arrow image shows in the 20x20 button.
            backBtn.Title = string.Empty;
            backBtn.Bordered = true;
            backBtn.TranslatesAutoresizingMaskIntoConstraints = false;
            backBtn.Image = NSImage.ImageNamed(NSImageName.LeftFacingTriangleTemplate);
            EventSubscriptionHandler.RegisterEventHandler(this.GoBack, handler => backBtn.Activated += handler, handler => backBtn.Activated -= handler);

            NSButton forwardBtn = new NSButton();
            forwardBtn.Title = string.Empty;
            forwardBtn.Bordered = true;
            forwardBtn.TranslatesAutoresizingMaskIntoConstraints = false;
            forwardBtn.Image = NSImage.ImageNamed(NSImageName.RightFacingTriangleTemplate);
            EventSubscriptionHandler.RegisterEventHandler(this.GoForward, handler => forwardBtn.Activated += handler, handler => forwardBtn.Activated -= handler);

            // Plain container whose constraints fix only its height and its top, left and right
            // edges.
            NSView navBar = new NSView();
            navBar.TranslatesAutoresizingMaskIntoConstraints = false;

            var wkController = new WKUserContentController();
            var preferences = new WKPreferences();
            // Lets page scripts open new windows without a user gesture.
            preferences.JavaScriptCanOpenWindowsAutomatically = true;
            var config = new WKWebViewConfiguration();
            config.UserContentController = wkController;
            config.Preferences = preferences;

            // An empty frame is enough because the constraints below set the real size.
            this.webView = WebViewUtils.CreateWebView(new CGRect(), config);
            this.webView.TranslatesAutoresizingMaskIntoConstraints = false;


            // All views must share the hierarchy under View before View gets constraints linking
            // them.
            navBar.AddSubview(dontShowAgainCheckbox);

            navBar.AddSubview(backBtn);
            navBar.AddSubview(forwardBtn);

            View.AddSubview(navBar);
            View.AddSubview(webView);

            dontShowAgainCheckbox.AddConstraints(new NSLayoutConstraint[] {
                NSLayoutConstraint.Create(dontShowAgainCheckbox, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 18),
                NSLayoutConstraint.Create(dontShowAgainCheckbox, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 350)
            });

            backBtn.AddConstraints(new NSLayoutConstraint[] {
                NSLayoutConstraint.Create(backBtn, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 20),
                NSLayoutConstraint.Create(backBtn, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20),
            });

            // The arrows line up from the right edge. For example, in a 600-point-wide view,
            // forward spans 570 to 590 (10 in from the edge), and back spans 549 to 569 (1 point
            // before forward).
            forwardBtn.AddConstraints(new NSLayoutConstraint[] {
                NSLayoutConstraint.Create(forwardBtn, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 20),
                NSLayoutConstraint.Create(forwardBtn, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20),
            });

            // The web view's top is pinned to this bar's bottom, so the web content starts 30
            // points down.
            navBar.AddConstraints(new NSLayoutConstraint[] {
                NSLayoutConstraint.Create(navBar, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 30)
            });


            // Navigation bar constraints
            View.AddConstraints(new NSLayoutConstraint[] {
                NSLayoutConstraint.Create(dontShowAgainCheckbox, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Top, 1, 6),
                NSLayoutConstraint.Create(dontShowAgainCheckbox, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Left, 1, 10),

                NSLayoutConstraint.Create(backBtn, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Top, 1, 5),
                NSLayoutConstraint.Create(backBtn, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    forwardBtn, NSLayoutAttribute.Left, 1, -1),

                NSLayoutConstraint.Create(forwardBtn, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Top, 1, 5),

                NSLayoutConstraint.Create(forwardBtn, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Right, 1, -10),

                NSLayoutConstraint.Create(navBar, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Top, 1, 0),

                NSLayoutConstraint.Create(navBar, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Left, 1, 0),

                NSLayoutConstraint.Create(navBar, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Right, 1, 0),
            });

            // Web View constraints
            View.AddConstraints(new NSLayoutConstraint[] {
                NSLayoutConstraint.Create(webView, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    navBar, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(webView, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(webView, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(webView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Bottom, 1, 0)
            });

            // Loads the page only after the layout is in place.
            webView.Navigate(ConnectionManager.DataSourceSettings.DefaultHtmlWelcomePage);
        }

        void GoBack(object sender, EventArgs args)
        {
            // Where there is no earlier page in the history, WebKit does not navigate.
            this.webView.GoBack();
        }

        void GoForward(object sender, EventArgs args)
        {
            this.webView.GoForward();
        }

        private void ToggleDontShowAgain(object sender, EventArgs args)
        {
            // A checked box means "don't show", so Off stores true and On stores false.
            OptionManager.Options.ShowWelcomePage = this.dontShowAgainCheckbox.State == NSCellStateValue.Off;
            // Saves on every toggle, so the choice persists without any further step.
            OptionManager.SaveOptions(false);
        }
    }
}
