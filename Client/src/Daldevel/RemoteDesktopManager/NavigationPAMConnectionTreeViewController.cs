/*
 * Hosts the PAM connection tree next to a 24-point team toolbar inside one container view.
 * Initialize creates the team list and tree controllers. LoadView puts the team list's list,
 * search and refresh items on the toolbar and stacks the toolbar with the tree. RepositionToolbars
 * moves the toolbar to an edge chosen by OptionManager.Options.RepositoryLocation, and
 * LoadPAMConnections forwards reloads to the tree controller.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    using Client;
    using Client.Controls;

    public class NavigationPAMConnectionTreeViewController : BaseViewController
    {
        /// <summary>
        /// Height of the team toolbar; the tree gets the container height minus this value.
        /// </summary>
        private const int TOOLBAR_HEIGHT = 24;

        private NSView navigationContainer;
        private RDMToolbar teamsToolbar;

        public NavigationPAMConnectionTreeViewController(NativeHandle handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public NavigationPAMConnectionTreeViewController(NSCoder coder) : base(coder)
        { }

        public NavigationPAMConnectionTreeViewController(ConnectionEngine engine) : base(engine)
        { }

        public PAMConnectionTreeViewController ConnectionTreeViewController { get; set; }

        public PamVaultTeamListViewController PamVaultTeamListViewController { get; set; }

        /// <summary>
        /// ConnectionTreeViewController must already exist, or this call throws
        /// NullReferenceException.
        /// </summary>
        public void LoadPAMConnections(bool isFullLoad = true, bool saveStates = true)
        {
            ConnectionTreeViewController.LoadConnections(isFullLoad, saveStates);
        }

        public override void LoadView()
        {
            // The 100 by 80 frame is only a starting size; the container and the tree follow later
            // resizes through their autoresizing masks.
            BaseView view = new BaseView(new CGRect(0, 0, 100, 80));

            // The cast requires UIManager.FrmMain to implement Forms.IMainFormMac; otherwise it
            // throws InvalidCastException.
            ConnectionTreeViewController.Initialize((Forms.IMainFormMac)UIManager.FrmMain);
            ConnectionTreeViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            navigationContainer = new NSView();
            navigationContainer.Frame = view.Frame;
            navigationContainer.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            teamsToolbar = new RDMToolbar();
            teamsToolbar.Height = TOOLBAR_HEIGHT;
            teamsToolbar.DrawSideBorder = false;
            teamsToolbar.ItemDelimiterEnabled = false;

            // The toolbar items belong to PamVaultTeamListViewController, so that controller has
            // to exist before LoadView runs; Initialize creates it.
            teamsToolbar.AddItem(PamVaultTeamListViewController.ListToolbarItem, RDMToolbarItemAlign.Left);
            teamsToolbar.AddItem(PamVaultTeamListViewController.SearchToolbarItem, RDMToolbarItemAlign.Right);
            teamsToolbar.AddItem(PamVaultTeamListViewController.RefreshToolbarItem, RDMToolbarItemAlign.Right);

            teamsToolbar.Frame = new CGRect(0, 0, navigationContainer.Frame.Width, TOOLBAR_HEIGHT);
            teamsToolbar.DrawBottomBorder = false;
            teamsToolbar.DrawTopBorder = true;
            teamsToolbar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxYMargin;

            // Applies the stored repository location on top of the default top-border layout set
            // just above.
            RepositionToolbars();

            ConnectionTreeViewController.View.Frame = new CGRect(0, TOOLBAR_HEIGHT, navigationContainer.Frame.Width, navigationContainer.Frame.Height - TOOLBAR_HEIGHT);

            navigationContainer.AddSubview(ConnectionTreeViewController.View);
            // Added after the tree view, so the toolbar draws above the tree wherever their frames
            // overlap.
            navigationContainer.AddSubview(teamsToolbar);

            view.AddSubview(navigationContainer);

            View = view;
        }

        /// <summary>
        /// Places the toolbar flush with one edge of the container and gives the tree the remaining
        /// height. Example with an 80-high container: Bottom puts the toolbar at y 56 and the tree
        /// at y 0 with height 56, while any other location puts the toolbar at y 0 and the tree at
        /// y 24 with height 56. The flexible margin is set on the side away from the toolbar, so
        /// the toolbar stays pinned to its edge on resize.
        /// </summary>
        public void RepositionToolbars()
        {

            // Only Bottom is special-cased; every other RepositoryLocation value gets the layout
            // in the else branch.
            if (OptionManager.Options.RepositoryLocation == RepositoryLocation.Bottom)
            {
                teamsToolbar.Frame = new CGRect(0, navigationContainer.Frame.Height - TOOLBAR_HEIGHT, navigationContainer.Frame.Width, TOOLBAR_HEIGHT);
                teamsToolbar.DrawBottomBorder = true;
                teamsToolbar.DrawTopBorder = false;
                teamsToolbar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin;

                ConnectionTreeViewController.View.Frame = new CGRect(0, 0, navigationContainer.Frame.Width, navigationContainer.Frame.Height - TOOLBAR_HEIGHT);
            }
            else
            {
                teamsToolbar.Frame = new CGRect(0, 0, navigationContainer.Frame.Width, TOOLBAR_HEIGHT);
                teamsToolbar.DrawBottomBorder = false;
                teamsToolbar.DrawTopBorder = true;
                teamsToolbar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxYMargin;

                ConnectionTreeViewController.View.Frame = new CGRect(0, TOOLBAR_HEIGHT, navigationContainer.Frame.Width, navigationContainer.Frame.Height - TOOLBAR_HEIGHT);
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Both child controllers are created here with the same engine; LoadView,
            // LoadPAMConnections and RepositionToolbars all dereference them.
            PamVaultTeamListViewController = new PamVaultTeamListViewController(Engine);
            ConnectionTreeViewController = new PAMConnectionTreeViewController(Engine);
            ConnectionTreeViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

        }
    }
}
