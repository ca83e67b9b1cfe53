/*
 * Builds a navigation pane that stacks a connection tree with two toolbars, one holding data
 * source list controls and one holding repository list controls. Initialize creates the three
 * child controllers; LoadView then fills the toolbars from them, lays everything out through
 * RepositionToolbars and installs the result as the view, so Initialize must have run first.
 * RepositionToolbars reads the current options and repository state each time and sets the frames
 * of both toolbars and the tree inside a shared inner view. A small registered view type is
 * declared alongside.
 */
using System;

using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Objects;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    public class NavigationConnectionTreeViewController : Client.BaseViewController
    {
        /// <summary>
        /// Height in points of each toolbar, and the amount taken off the tree's height for each
        /// visible toolbar.
        /// </summary>
        const int ToolbarSize = 24;

        // data source
        Client.Controls.RDMToolbar _topToolbar;

        // repository
        NSView _mainView;
        /// <summary>
        /// Holds the repository controls; RepositionToolbars collapses it to zero height rather
        /// than removing it when the repository bar is not shown.
        /// </summary>
        Client.Controls.RDMToolbar _bottomToolbar;

        #region Properties

        ConnectionTreeViewController _connectionTreeViewController;
        /// <summary>
        /// LoadView and RepositionToolbars use the backing fields directly, so replacing a
        /// controller after LoadView does not rebuild or move the views already added.
        /// </summary>
        public ConnectionTreeViewController ConnectionTreeViewController
        {
            get   { return _connectionTreeViewController; }
            set { _connectionTreeViewController = value; }
        }

        DataSourceListViewController _dsListViewController;
        public DataSourceListViewController DataSourceListViewController
        {
            get   { return _dsListViewController; }
            set { _dsListViewController = value; }
        }

        RepositoryListViewController _repoListViewController;
        public RepositoryListViewController RepositoryListViewController
        {
            get   { return _repoListViewController; }
            set { _repoListViewController = value; }
        }
        
        #endregion

        #region Constructors

        /// <summary>
        /// Used when wrapping an existing native object by its handle.
        /// </summary>
        public NavigationConnectionTreeViewController (nint handle) : base (handle)
        {

        }

        /// <summary>
        /// Exported so the Objective-C runtime can create the controller from an archive such as a
        /// nib.
        /// </summary>
        [Export ("initWithCoder:")]
        public NavigationConnectionTreeViewController (NSCoder coder) : base (coder)
        {

        }

        /// <summary>
        /// Used when the controller is created in code.
        /// </summary>
        public NavigationConnectionTreeViewController () : base()
        {

        }

        #endregion

        public override void LoadView()
        {
            // Frames below are computed from this container's starting size; later resizing relies
            // on the autoresizing masks set on each view.
            Client.BaseView container = new Client.BaseView(ObjectHelper.NSZeroRect);
            ConnectionTreeViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            // Inner view sharing the container's frame; RepositionToolbars measures against its
            // width and height.
            _mainView = new NSView();
            _mainView.Frame = container.Frame;
            _mainView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            #region Data Source Tool Bar

            _topToolbar = new Client.Controls.RDMToolbar();
            _topToolbar.Height = ToolbarSize;
            _topToolbar.DrawSideBorder = false;
            _topToolbar.ItemDelimiterEnabled = false;
            // The Left item sits alone on the left; the two Right items go on the right.
            _topToolbar.AddItem(_dsListViewController.ListToolbarItem, Client.Controls.RDMToolbarItemAlign.Left);
            _topToolbar.AddItem(_dsListViewController.ManageToolbarItem, Client.Controls.RDMToolbarItemAlign.Right);
            _topToolbar.AddItem(_dsListViewController.RefreshButton, Client.Controls.RDMToolbarItemAlign.Right);

            #endregion

            #region Repository Tool Bar

            _bottomToolbar = new Client.Controls.RDMToolbar();
            _bottomToolbar.Height = ToolbarSize;
            _bottomToolbar.DrawSideBorder = false;
            _bottomToolbar.ItemDelimiterEnabled = false;
            _bottomToolbar.AddItem(_repoListViewController.ListToolbarItem, Client.Controls.RDMToolbarItemAlign.Left);
            _bottomToolbar.AddItem(_repoListViewController.SearchToolbarItem, Client.Controls.RDMToolbarItemAlign.Right);
            _bottomToolbar.AddItem(_repoListViewController.RefreshButton, Client.Controls.RDMToolbarItemAlign.Right);

            #endregion

            // Must run before the fill step below, because it sets the tree view's frame that the
            // step reads; it also assumes the tree view has at least one subview.
            RepositionToolbars();

            // Make the connection tree control fill its view
            ConnectionTreeViewController.View.Subviews[0].Frame = new CGRect(
                0,
                0,
                ConnectionTreeViewController.View.Frame.Width,
                ConnectionTreeViewController.View.Frame.Height
                );

            // The tree is added first and the toolbars after it, so the toolbars draw above the
            // tree where they overlap.
            _mainView.AddSubview(ConnectionTreeViewController.View);
            _mainView.AddSubview(_bottomToolbar);
            _mainView.AddSubview(_topToolbar);

            container.AddSubview(_mainView);
            View = container;
        }

        public void RepositionToolbars()
        {
            // The repository bar shows only when switching is supported for the current data
            // source engine, more than one repository exists and the option is not Hidden; a
            // single repository hides it.
            bool repositoryViewSupported =
                RepositoryManager.IsSupported() && RepositoryManager.RepositorySwitchSupported(EngineCurrencyManager.DataSourceEngine) && RepositoryManager.Repositories.Length > 1 &&
                OptionManager.Options.RepositoryLocation != RepositoryLocation.Hidden;

            // Example with a 400-point inner height, repository at Bottom: data source bar at y 0,
            // repository bar at y 376, tree from y 24 with height 352.
            if (OptionManager.Options.DataSourceLocation == DataSourceLocation.Top)
            {
                _topToolbar.Frame               = new CGRect(0, 0, _mainView.Frame.Width, ToolbarSize);
                _topToolbar.DrawBottomBorder    = false;
                _topToolbar.DrawTopBorder       = true;
                _topToolbar.AutoresizingMask    = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxYMargin;

                if (repositoryViewSupported)
                {
                    if (OptionManager.Options.RepositoryLocation == RepositoryLocation.Bottom)
                    {
                        _bottomToolbar.Frame            = new CGRect(0, _mainView.Frame.Height - ToolbarSize, _mainView.Frame.Width, ToolbarSize);
                        _bottomToolbar.DrawBottomBorder = true;
                        _bottomToolbar.DrawTopBorder    = false;
                        _bottomToolbar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin;
                        ConnectionTreeViewController.View.Frame = new CGRect(0, ToolbarSize, _mainView.Frame.Width, _mainView.Frame.Height - ToolbarSize * 2);
                    }
                    else
                    {
                        // Repository bar sits directly after the data source bar at y 24, so the
                        // tree starts at y 48 with height H − 48.
                        _bottomToolbar.Frame            = new CGRect(0, ToolbarSize, _mainView.Frame.Width, ToolbarSize);
                        _bottomToolbar.DrawBottomBorder = false;
                        _bottomToolbar.DrawTopBorder    = true;
                        _bottomToolbar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxYMargin;
                        ConnectionTreeViewController.View.Frame = new CGRect(0, ToolbarSize * 2, _mainView.Frame.Width, _mainView.Frame.Height - ToolbarSize * 2);
                    }
                }
                else
                {
                    // Zero height keeps the toolbar in the hierarchy but invisible; its borders
                    // and mask keep whatever values they had.
                    _bottomToolbar.Frame = new CGRect(0, 0, _mainView.Frame.Width, 0);
                    ConnectionTreeViewController.View.Frame = new CGRect(0, ToolbarSize, _mainView.Frame.Width, _mainView.Frame.Height - ToolbarSize);
                }
            }
            else
            {
                // Data source bar placed against the max-Y edge; MinYMargin keeps it pinned there
                // as the view resizes.
                _topToolbar.Frame               = new CGRect(0, _mainView.Frame.Height - ToolbarSize, _mainView.Frame.Width, ToolbarSize);
                _topToolbar.DrawBottomBorder    = true;
                _topToolbar.DrawTopBorder       = false;
                _topToolbar.AutoresizingMask    = NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin;

                if (repositoryViewSupported)
                {
                    if (OptionManager.Options.RepositoryLocation == RepositoryLocation.Bottom)
                    {
                        // Both bars stack against the max-Y edge: data source at H − 24,
                        // repository at H − 48, tree from y 0 with height H − 48.
                        _bottomToolbar.Frame            = new CGRect(0, _mainView.Frame.Height - ToolbarSize * 2, _mainView.Frame.Width, ToolbarSize);
                        _bottomToolbar.DrawBottomBorder = true;
                        _bottomToolbar.DrawTopBorder    = false;
                        _bottomToolbar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin;
                        ConnectionTreeViewController.View.Frame = new CGRect(0, 0, _mainView.Frame.Width, _mainView.Frame.Height - ToolbarSize * 2);
                    }
                    else
                    {
                        // Repository bar at y 0 on the opposite edge, so the tree starts at y 24
                        // with height H − 48.
                        _bottomToolbar.Frame            = new CGRect(0, 0, _mainView.Frame.Width, ToolbarSize);
                        _bottomToolbar.DrawBottomBorder = false;
                        _bottomToolbar.DrawTopBorder    = true;
                        _bottomToolbar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxYMargin;
                        ConnectionTreeViewController.View.Frame = new CGRect(0, ToolbarSize, _mainView.Frame.Width, _mainView.Frame.Height - ToolbarSize * 2);
                    }
                }
                else
                {
                    _bottomToolbar.Frame = new CGRect(0, 0, _mainView.Frame.Width, 0);
                    // Only the data source bar is shown, so the tree takes everything but 24
                    // points.
                    ConnectionTreeViewController.View.Frame = new CGRect(0, 0, _mainView.Frame.Width, _mainView.Frame.Height - ToolbarSize);
                }
            }
        }

        /// <summary>
        /// Creates the child controllers that LoadView reads; the base initialization runs first.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            _dsListViewController     = new DataSourceListViewController();
            _repoListViewController   = new RepositoryListViewController();

            _connectionTreeViewController = new ConnectionTreeViewController();
            _connectionTreeViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
        }
    }

    /// <summary>
    /// Registered with the Objective-C runtime under this name so archived interfaces can create
    /// it; both constructors only forward to Client.BaseView.
    /// </summary>
    [Register("NavigationSELROVIAView")]
    public class NavigationSELROVIAView : Client.BaseView
    {
        public NavigationSELROVIAView(nint handle) : base(handle)
        {
        }
        [Export("initWithCoder:")]
        public NavigationSELROVIAView(NSCoder coder) : base(coder)
        {
        }
    }
}
