/*
 * Wraps a ConnectionTreeViewController in Personal mode inside a view hierarchy built in code,
 * with an RDMToolbar stacked under the tree. Initialize creates and configures the tree
 * controller, LoadView then builds the container views around it, and LoadPersonalConnections asks
 * the tree to refresh. LoadView dereferences the tree controller, so Initialize must have run
 * first.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Foundation;
using CoreGraphics;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager
{
    public class NavigationPersonalConnectionTreeViewController : BaseViewController
    {
        #region Constants & Statics

        /// <summary>
        /// At zero height the toolbar takes no space and the tree fills the whole content height.
        /// </summary>
        const int TOOLBAR_HEIGHT = 0;

        #endregion

        #region Constructions

        public NavigationPersonalConnectionTreeViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public NavigationPersonalConnectionTreeViewController(NSCoder coder) : base(coder)
        {
        }

        public NavigationPersonalConnectionTreeViewController() : base()
        {
        }

        #endregion

        #region Public Properties

        public ConnectionTreeViewController ConnectionTreeViewController { get; set; }

        #endregion

        #region Private Members

        private RDMToolbar _toolbar;
        private NSView _contentView;

        #endregion

        #region Public Methods

        public void LoadPersonalConnections()
        {
            // Passes true to RefreshView to reload the personal tree.
            ConnectionTreeViewController.RefreshView(true);
        }

        public override void LoadView()
        {
            // Starts from an empty frame, so every child frame below begins at zero size; the
            // autoresizing masks make them grow once the view is resized.
            var contentView = new BaseView(CGRect.Empty);

            ConnectionTreeViewController.Initialize(GlobalManager.MainForm);

            _contentView = new NSView();
            _contentView.Frame = contentView.Frame;
            _contentView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            _toolbar = new RDMToolbar();
            _toolbar.Height = TOOLBAR_HEIGHT;
            _toolbar.DrawSideBorder = false;
            _toolbar.ItemDelimiterEnabled = false;
            // Pinned at y 0 across the full width; with the zero height it occupies no area.
            _toolbar.Frame = new CGRect(0, 0, _contentView.Frame.Width, TOOLBAR_HEIGHT);

            // The tree takes the content height minus the toolbar; with a 300-point content view
            // it gets 300 points.
            ConnectionTreeViewController.View.Frame = new CGRect(0, 0, _contentView.Frame.Width, _contentView.Frame.Height - TOOLBAR_HEIGHT);

            _toolbar.DrawBottomBorder = false;
            _toolbar.DrawTopBorder = true;
            // A flexible top margin keeps the toolbar at its y offset while the container grows.
            _toolbar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxYMargin;

            // Makes the tree view's first subview fill the tree view; the tree view must have at
            // least one subview here.
            ConnectionTreeViewController.View.Subviews[0].Frame = new CGRect(0, 0, ConnectionTreeViewController.View.Frame.Width, ConnectionTreeViewController.View.Frame.Height);

            _contentView.AddSubview(ConnectionTreeViewController.View);
            _contentView.AddSubview(_toolbar);

            contentView.AddSubview(_contentView);

            // The BaseView becomes the controller's view, so the tree and toolbar are nested two
            // levels below it.
            View = contentView;
        }

        #endregion

        #region Overrides

        protected override void Initialize()
        {
            base.Initialize();

            // Created here so it already exists when LoadView runs.
            ConnectionTreeViewController = new ConnectionTreeViewController();
            ConnectionTreeViewController.Mode = ConnectionTreeMode.Personal;
            // Makes the tree view follow its container's width and height.
            ConnectionTreeViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
        }

        #endregion
    }
}
