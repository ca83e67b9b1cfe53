/*
 * Hosts a ConnectionTreeViewController inside a plain container view and fills it with private
 * connections. Initialize creates and configures the tree controller, LoadView sizes and embeds
 * its view, and LoadPersonalConnections refreshes the private connection service before handing
 * its connections to the tree.
 */
using Client;
using CoreGraphics;
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class NavigationSearchResultViewController : BaseViewController
    {
        #region Properties

        public ConnectionTreeViewController ConnectionTreeViewController { get; private set; }

        #endregion

        #region Constractors

        public NavigationSearchResultViewController(IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public NavigationSearchResultViewController(NSCoder coder) : base (coder)
        {
        }

        public NavigationSearchResultViewController() : base()
        {
        }

        #endregion
        #region Methods

        /// <summary>
        /// Refresh is called before Connections is read, and the tree controller must already exist
        /// from Initialize or this throws.
        /// </summary>
        public void LoadPersonalConnections()
        {
            Kernel.PrivateConnectionService.Refresh();
            this.ConnectionTreeViewController.LoadConnectionList(Kernel.PrivateConnectionService.Connections, true);
        }

        /// <summary>
        /// Relies on Initialize having created ConnectionTreeViewController. The container starts
        /// at 300 by 300, and the tree view's first subview is stretched to fill it, which assumes
        /// the tree view has at least one subview.
        /// </summary>
        public override void LoadView()
        {
            var baseView = new BaseView(ObjectHelper.NSZeroRect);
            baseView.Frame = new CGRect(0, 0, 300, 300);
            this.ConnectionTreeViewController.View.Frame = baseView.Frame;
            this.ConnectionTreeViewController.View.Subviews[0].Frame = new CGRect(0, 0, this.ConnectionTreeViewController.View.Frame.Width, this.ConnectionTreeViewController.View.Frame.Height);
            baseView.AddSubview(this.ConnectionTreeViewController.View);
            this.View = baseView;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // The width and height autoresizing mask lets the tree view follow the container's
            // size once LoadView embeds it.
            this.ConnectionTreeViewController = new ConnectionTreeViewController();
            this.ConnectionTreeViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            this.ConnectionTreeViewController.Initialize(GlobalManager.MainForm);

        }
        #endregion
    }
}
