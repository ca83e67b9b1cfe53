/*
 * Lays out the connection tree view between two toolbars of 24 points each inside a container
 * view, and places them from the user's options. Initialize creates the data source list,
 * repository list and connection tree controllers. LoadView then takes toolbar items from the two
 * list controllers, builds both toolbars and calls RepositionToolbars to assign the frames.
 * RepositionToolbars reads the option and repository managers on every call, so calling it again
 * after those settings change moves the toolbars and resizes the tree.
 */
using System;
using Daldevel.RemoteDesktopManager.Client.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using AppKit;
using Foundation;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	public class NavigationConnectionTreeViewController : BaseViewController
	{

		/// <summary>
		/// Height of each toolbar; the literal 48 in RepositionToolbars is twice this value, the
		/// space taken when both toolbars are shown.
		/// </summary>
		const int toolBarsHeight = 24;
		RDMToolbar topToolBar;

		/// <summary>
		/// Container for the tree view and both toolbars; RepositionToolbars computes every frame
		/// from its current width and height.
		/// </summary>
		NSView subSplitView;

		/// <summary>
		/// Holds the repository list items; when the repository list is not shown, this toolbar is
		/// given a zero height instead of being removed.
		/// </summary>
		RDMToolbar bottomToolBar;

		#region properties

		public ConnectionTreeViewController ConnectionTreeViewController { get; set; }

		public DataSourceListViewController DataSourceListViewController { get; set; }

		public RepositoryListViewController RepositoryListViewController { get; set; }

		#endregion

		#region Constructors

		public NavigationConnectionTreeViewController(nint handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public NavigationConnectionTreeViewController(NSCoder coder)
			: base(coder)
		{
		}

		public NavigationConnectionTreeViewController()
		{
		}

		#endregion

		#region Overrides

		public override void LoadView()
		{
			// LoadView dereferences the three child controllers that Initialize assigns, with no
			// null checks.
			var baseView = new BaseView(ObjectHelper.NSZeroRect);

			ConnectionTreeViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

			subSplitView = new NSView()
			{
				Frame = baseView.Frame,
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable
			};

			topToolBar = new RDMToolbar
			{
				Height = toolBarsHeight,
				DrawSideBorder = false,
				ItemDelimiterEnabled = false
			};
			topToolBar.AddItem(DataSourceListViewController.ListToolbarItem, RDMToolbarItemAlign.Left);
			topToolBar.AddItem(DataSourceListViewController.ManageToolbarItem, RDMToolbarItemAlign.Right);
			topToolBar.AddItem(DataSourceListViewController.RefreshButton, RDMToolbarItemAlign.Right);


			bottomToolBar = new RDMToolbar
			{
				Height = toolBarsHeight,
				DrawSideBorder = false,
				ItemDelimiterEnabled = false
			};
			bottomToolBar.AddItem(RepositoryListViewController.ListToolbarItem, RDMToolbarItemAlign.Left);
			bottomToolBar.AddItem(RepositoryListViewController.SearchToolbarItem, RDMToolbarItemAlign.Right);
			bottomToolBar.AddItem(RepositoryListViewController.RefreshButton, RDMToolbarItemAlign.Right);

			// Frames are assigned before the views are added; the autoresizing masks set in
			// RepositionToolbars keep them in place when the container later changes size.
			RepositionToolbars();

			// Stretches the tree view's first subview to fill the tree view; this assumes at least
			// one subview exists.
			ConnectionTreeViewController.View.Subviews[0].Frame = new CGRect(0, 0, 
				ConnectionTreeViewController.View.Frame.Width, ConnectionTreeViewController.View.Frame.Height);

			// Added in this order so both toolbars are drawn above the tree view wherever their
			// frames overlap.
			subSplitView.AddSubview(ConnectionTreeViewController.View);
			subSplitView.AddSubview(bottomToolBar);
			subSplitView.AddSubview(topToolBar);

			baseView.AddSubview(subSplitView);
			View = baseView;
		}


		/// <summary>
		/// Places the three views along the y axis: the data source toolbar goes at y = 0 when its
		/// option is Top and at the far edge otherwise, and the repository toolbar takes a slot
		/// only when isBottomListVisible holds. Example with a 200 by 500 container, data source
		/// Top and repository Bottom: top toolbar (0,0,200,24), repository toolbar (0,476,200,24),
		/// tree (0,24,200,452). It needs LoadView to have run first, because it uses subSplitView
		/// and both toolbars.
		/// </summary>
		public void RepositionToolbars()
		{
			// Display only if the repo and repo switch are supported, there is more than one repo and the repo list is not disabled
			var isBottomListVisible = RepositoryManager.IsSupported && RepositoryManager.RepositorySwitchSupported
									&& RepositoryManager.Repositories.Length > 1
									&& OptionManager.Options.RepositoryLocation != RepositoryLocation.Disable;


			//Position Data source list
			if (OptionManager.Options.DataSourceLocation == DataSourceLocation.Top)
			{
				topToolBar.Frame = new CGRect(0, 0, subSplitView.Frame.Width, toolBarsHeight);
				topToolBar.DrawBottomBorder = false;
				topToolBar.DrawTopBorder = true;
				topToolBar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxYMargin;

				//Position repo
				if (isBottomListVisible)
				{
					if (OptionManager.Options.RepositoryLocation == RepositoryLocation.Bottom)
					{
						bottomToolBar.Frame = new CGRect(0, subSplitView.Frame.Height - toolBarsHeight, subSplitView.Frame.Width, toolBarsHeight);
						bottomToolBar.DrawBottomBorder = true;
						bottomToolBar.DrawTopBorder = false;
						bottomToolBar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin;
						ConnectionTreeViewController.View.Frame = new CGRect(0, toolBarsHeight, subSplitView.Frame.Width, subSplitView.Frame.Height - 48);
					}
					else
					{
						// The repository toolbar is stacked right after the data source toolbar,
						// so the tree starts at y = 48 and keeps the same 452 height as in the
						// example.
						bottomToolBar.Frame = new CGRect(0, toolBarsHeight, subSplitView.Frame.Width, toolBarsHeight);
						bottomToolBar.DrawBottomBorder = false;
						bottomToolBar.DrawTopBorder = true;
						bottomToolBar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxYMargin;
						ConnectionTreeViewController.View.Frame = new CGRect(0, 48, subSplitView.Frame.Width, subSplitView.Frame.Height - 48);
					}
				}
				else
				{
					// With the repository list hidden, its toolbar collapses to zero height and
					// the tree takes all but 24, for example (0,24,200,476).
					bottomToolBar.Frame = new CGRect(0, 0, subSplitView.Frame.Width, 0);
					ConnectionTreeViewController.View.Frame = new CGRect(0, toolBarsHeight, subSplitView.Frame.Width, subSplitView.Frame.Height - toolBarsHeight);
				}
			}
			else
			{
				//Position Data source list
				topToolBar.Frame = new CGRect(0, subSplitView.Frame.Height - toolBarsHeight, subSplitView.Frame.Width, toolBarsHeight);
				topToolBar.DrawBottomBorder = true;
				topToolBar.DrawTopBorder = false;
				topToolBar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin;
				//Position repo
				if (isBottomListVisible)
				{
					if (OptionManager.Options.RepositoryLocation == RepositoryLocation.Bottom)
					{
						// Both toolbars share the far edge: the repository toolbar sits just
						// inside the data source toolbar at 500 - 48 = 452 in the example, and the
						// tree fills y 0 to 452.
						bottomToolBar.Frame = new CGRect(0, subSplitView.Frame.Height - 48, subSplitView.Frame.Width, toolBarsHeight);
						bottomToolBar.DrawBottomBorder = true;
						bottomToolBar.DrawTopBorder = false;
						bottomToolBar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin;
						ConnectionTreeViewController.View.Frame = new CGRect(0, 0, subSplitView.Frame.Width, subSplitView.Frame.Height - 48);
					}
					else
					{
						bottomToolBar.Frame = new CGRect(0, 0, subSplitView.Frame.Width, toolBarsHeight);
						bottomToolBar.DrawBottomBorder = false;
						bottomToolBar.DrawTopBorder = true;
						bottomToolBar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxYMargin;
						ConnectionTreeViewController.View.Frame = new CGRect(0, toolBarsHeight, subSplitView.Frame.Width, subSplitView.Frame.Height - 48);
					}
				}
				else
				{
					bottomToolBar.Frame = new CGRect(0, 0, subSplitView.Frame.Width, 0);
					ConnectionTreeViewController.View.Frame = new CGRect(0, 0, subSplitView.Frame.Width, subSplitView.Frame.Height - toolBarsHeight);
				}
			}
		}
		#endregion
		#region Methods

		/// <summary>
		/// Creates the child controllers before any view is loaded; the tree controller's view is
		/// set to resize in both directions as it is created.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			DataSourceListViewController = new DataSourceListViewController();
			RepositoryListViewController = new RepositoryListViewController();

			ConnectionTreeViewController = new ConnectionTreeViewController()
			{
				View =
				{
					AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable
				}
			};
		}

		#endregion
	}
}
