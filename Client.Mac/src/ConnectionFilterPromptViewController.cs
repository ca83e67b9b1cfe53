/*
 * Builds a prompt that stacks a filter field above a connection tree and lays both out in code
 * with visual-format constraints. Filter reads and writes the text held by the filter child
 * controller. LoadData fills the tree from ConnectionManager.Connections, and the nested view
 * fills it again when it is attached to a window. When the prompt is shown as a dialog, that
 * nested view also hides the dialog's Cancel button.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class ConnectionFilterPromptViewController : BaseViewController
    {
        /// <summary>
        /// Both child controllers are created with this instance, so Filter and LoadView can use
        /// them before the prompt is shown.
        /// </summary>
        ConnectionFilterViewController filterView = new ConnectionFilterViewController();
        ConnectionTreeViewController connections = new ConnectionTreeViewController();

        public ConnectionFilterPromptViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public ConnectionFilterPromptViewController(Foundation.NSCoder coder) : base(coder) { }

        public ConnectionFilterPromptViewController() { }

        public string Filter
        {
            get { return this.filterView.Filter; }
            set { this.filterView.Filter = value; }
        }

        public override void LoadView()
        {
            BaseView view = new BaseView(this);
            // Turning off the autoresizing translation leaves only the constraints added below to
            // place each child view.
            this.filterView.View.TranslatesAutoresizingMaskIntoConstraints = false;
            view.AddSubview(this.filterView.View);

            this.connections.View.TranslatesAutoresizingMaskIntoConstraints = false;
            view.AddSubview(this.connections.View);

            var views = NSDictionary.FromObjectsAndKeys(
                           new NSObject[] { this.filterView.View, this.connections.View },
                           new NSObject[] { "filter".ToNSString(), "connections".ToNSString() }
                        );

            // filterHeight is the filter view's frame height at the moment LoadView runs. For a
            // frame 32 points tall, the filter sits at the top at exactly 32 points, and the tree
            // takes the rest of the height below standard spacing.
            var metrics = NSDictionary.FromObjectAndKey(
                             new NSNumber(this.filterView.View.Frame.Height),
                             "filterHeight".ToNSString()
                        );

            view.AddConstraints(NSLayoutConstraint.FromVisualFormat("H:|[filter(>=400)]|", NSLayoutFormatOptions.None, new NSDictionary(), views));
            view.AddConstraints(NSLayoutConstraint.FromVisualFormat("H:|[connections(>=400)]|", NSLayoutFormatOptions.None, new NSDictionary(), views));

            view.AddConstraints(NSLayoutConstraint.FromVisualFormat("V:|[filter(filterHeight)]-[connections]|", NSLayoutFormatOptions.None, metrics, views));

            this.View = view;
        }

        public void FocusFilter()
        {
            this.filterView.FocusFilter();
        }

        public void LoadData()
        {
            this.connections.RefreshConnectionList(ConnectionManager.Connections, true);
        }

        /// <summary>
        /// This nested class hides Client.BaseView inside the controller, so new BaseView(this) in
        /// LoadView builds this subclass.
        /// </summary>
        private class BaseView : Client.BaseView
        {
            ConnectionFilterPromptViewController viewController;

            public BaseView(ConnectionFilterPromptViewController viewController)
            {
                this.viewController = viewController;
            }

            public override void ViewDidMoveToWindow()
            {
                if (this.viewController.IsDialog)
                {
                    this.viewController.DialogHost.CancelButton.Hidden = true;
                }

                // The list is refreshed here with false, whereas LoadData passes true.
                this.viewController.connections.RefreshConnectionList(ConnectionManager.Connections, false);

                base.ViewDidMoveToWindow();
            }
        }
    }
}
