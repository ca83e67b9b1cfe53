/*
 * Hosts a connection tree in File mode for personal connections and builds its view in code rather
 * than from a nib. Initialize creates and configures the tree controller. LoadView relies on that
 * controller, initializes it with the main form and stacks its view with a zero-height toolbar
 * inside a container. LoadPersonalConnections just forces a tree refresh.
 */
using System;

using AppKit;
using CoreGraphics;
using Foundation;

using Client;
using Client.Controls;

using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	public class NavigationPersonalConnectionTreeViewController : BaseViewController
	{
		const int PADDING = 0;

		RDMToolbar toolbar;
		NSView containerView;

		ConnectionTreeViewController connectionTreeViewController;
		public ConnectionTreeViewController ConnectionTreeViewController
		{
			get
			{
				return connectionTreeViewController;
			}

			set
			{
				connectionTreeViewController = value;
			}
		}

		public NavigationPersonalConnectionTreeViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public NavigationPersonalConnectionTreeViewController(NSCoder coder) : base(coder)
		{
		}

		public NavigationPersonalConnectionTreeViewController()
		{
		}

		public void LoadPersonalConnections()
		{
			ConnectionTreeViewController.RefreshView(true);
		}

		public override void LoadView()
		{
			// Starts at CGRect.Empty, so the container and tree begin at zero size and reach their
			// real size through their autoresizing masks.
			var baseView = new BaseView(CGRect.Empty);

			ConnectionTreeViewController.Initialize(UIManager.FrmMain);

			containerView = new NSView();
			containerView.Frame = baseView.Frame;
			containerView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

			toolbar = new RDMToolbar();
			// The toolbar has zero height and sticks to the bottom edge, so the tree fills the
			// whole container.
			toolbar.Height = 0;
			toolbar.DrawSideBorder = false;
			toolbar.ItemDelimiterEnabled = false;
			toolbar.Frame = new CGRect(0, 0, containerView.Frame.Width, 0);

			ConnectionTreeViewController.View.Frame = new CGRect(0, 0, containerView.Frame.Width, containerView.Frame.Height - 0);
			toolbar.DrawBottomBorder = false;
			toolbar.DrawTopBorder = true;
			toolbar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxYMargin;

			// Sizes the tree view's first subview to fill it; this throws if the tree view has no
			// subviews.
			ConnectionTreeViewController.View.Subviews[0].Frame = new CGRect(0, 0, ConnectionTreeViewController.View.Frame.Width, ConnectionTreeViewController.View.Frame.Height);
			containerView.AddSubview(ConnectionTreeViewController.View);
			// The toolbar is added after the tree, so it draws on top of it.
			containerView.AddSubview(toolbar);

			baseView.AddSubview(containerView);

			View = baseView;
		}

		protected override void Initialize()
		{
			base.Initialize();

			ConnectionTreeViewController = new ConnectionTreeViewController();
			ConnectionTreeViewController.Mode = ConnectionTreeMode.File;
			ConnectionTreeViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
		}
	}
}
