/*
 * Hosts the global connection tree together with a type-filter toolbar inside one container view.
 * Initialize creates both child controllers from the engine. LoadView then initializes the tree
 * against the main form and lays out the toolbar and the tree side by side in the container, so
 * LoadView depends on Initialize having already run. LoadGlobalConnections simply forces the tree
 * to refresh.
 */
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Managers;
namespace Daldevel.RemoteDesktopManager;

public class NavigationGlobalConnectionTreeViewController : BaseViewController
{
    /// <summary>
    /// Height in points of the filter strip; the tree view's frame is offset and shortened by
    /// exactly this amount.
    /// </summary>
    private const int TOOLBAR_HEIGHT = 24;

    public ConnectionTreeViewController ConnectionTreeViewController { get; set; }
    public GlobalVaultTypeListViewController GlobalVaultTypeListViewController { get; set; }

    private NSView navigationContainer;
    private RDMToolbar typeFilterToolbar;

    public NavigationGlobalConnectionTreeViewController(ConnectionEngine engine) : base(engine)
    {
    }

    public NavigationGlobalConnectionTreeViewController(NativeHandle handle) : base(handle)
    {
    }

    public NavigationGlobalConnectionTreeViewController(NSCoder coder) : base(coder)
    {
    }

    public void LoadGlobalConnections()
    {
        ConnectionTreeViewController.RefreshView(true);
    }

    public override void LoadView()
    {
        var view = new BaseView(new CGRect(0, 0, 100, 80)); // Do not set autoresizingMask here, it fixes the view  

        ConnectionTreeViewController.Initialize(UIManager.FrmMain);

        navigationContainer = new NSView();
        navigationContainer.Frame = view.Frame;
        navigationContainer.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

        typeFilterToolbar = new RDMToolbar();
        typeFilterToolbar.Height = TOOLBAR_HEIGHT;
        typeFilterToolbar.DrawSideBorder = false;
        typeFilterToolbar.ItemDelimiterEnabled = false;
        typeFilterToolbar.Frame = new CGRect(0, 0, navigationContainer.Frame.Width, TOOLBAR_HEIGHT);

        // With the 100x80 starting frame, the toolbar gets (0, 0, 100, 24) and the tree gets (0,
        // 24, 100, 56), so the two never overlap.
        ConnectionTreeViewController.View.Frame = new CGRect(0, TOOLBAR_HEIGHT, navigationContainer.Frame.Width, navigationContainer.Frame.Height - TOOLBAR_HEIGHT);

        typeFilterToolbar.DrawBottomBorder = false;
        typeFilterToolbar.DrawTopBorder = true;
        // Width sizing plus MaxYMargin keeps the toolbar's height fixed while it stretches
        // sideways; the tree, sizable on both axes, absorbs height changes.
        typeFilterToolbar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxYMargin;
        typeFilterToolbar.AddItem(GlobalVaultTypeListViewController.ListToolbarItem, RDMToolbarItemAlign.Left);
        // The tree's first subview is resized to fill the tree view in its own coordinates,
        // starting at the origin.
        ConnectionTreeViewController.View.Subviews[0].Frame = new CGRect(0, 0, ConnectionTreeViewController.View.Frame.Width, ConnectionTreeViewController.View.Frame.Height);

        navigationContainer.AddSubview(ConnectionTreeViewController.View);
        navigationContainer.AddSubview(typeFilterToolbar);
        view.AddSubview(navigationContainer);

        View = view;
    }

    protected override void Initialize()
    {
        base.Initialize();

        GlobalVaultTypeListViewController = new GlobalVaultTypeListViewController(Engine);
        ConnectionTreeViewController = new ConnectionTreeViewController(Engine, ConnectionTreeMode.Global, OptionManager.OptionExtension.ConnectionGlobalTreeListViewInfo);
        // Autoresizing is set here, before LoadView places the tree view in the container, so the
        // tree follows the container's size.
        ConnectionTreeViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
    }
}
