/*
 * Lets the user choose one team folder from a list that can be filtered by name. The constructor
 * wraps each PamTeamFolderViewModel in a PamFolderModel once. RefreshTeamFolders rebuilds the
 * acTeamFolders content from those wrappers on awake and again each time the debounced filter
 * fires. The OK button's enabled state is bound to the controller's selection, and a double-click
 * closes with OK when a folder is selected. Release detaches the timer and event handlers, and the
 * caller reads the choice from Current.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using System;
using System.Linq;
using System.Timers;

namespace Daldevel.RemoteDesktopManager;

[Register(nameof(SelectTeamFolderView))]
public partial class SelectTeamFolderView : BaseView
{
    #region Constructors

    public SelectTeamFolderView(ObjCRuntime.NativeHandle handle) : base(handle) { }

    [Export("initWithCoder:")]
    public SelectTeamFolderView(NSCoder coder) : base(coder) { }

    #endregion
}

[Register(nameof(SelectTeamFolderViewController))]
public partial class SelectTeamFolderViewController : BaseViewController
{
    public SelectTeamFolderViewController(ObjCRuntime.NativeHandle handle) : base(handle) { }

    [Export("initWithCoder:")]
    public SelectTeamFolderViewController(NSCoder coder) : base(coder) { }

    public SelectTeamFolderViewController(ConnectionEngine engine, PamTeamFolderViewModel[] teamFolders, PamTeamFolderViewModel initialSelection) : base(engine, nameof(SelectTeamFolderView), NSBundle.MainBundle)
    {
        // Wrapping happens once here, so every refresh reuses the same model objects and a
        // selection can be matched against them.
        this.teamFolders = teamFolders.Select(teamFolder => new PamFolderModel(teamFolder)).ToArray();
        this.initialSelection = initialSelection;
    }

    #region Private

    /// <summary>
    /// 500 ms interval with AutoReset left on; FilterTimerElapsed stops it, so each burst of edits
    /// yields one refresh.
    /// </summary>
    private readonly System.Timers.Timer filterTimer = new(500);
    private readonly PamFolderModel[] teamFolders = [];
    private readonly PamTeamFolderViewModel initialSelection;
    /// <summary>
    /// Starts empty rather than null because RefreshTeamFolders calls ToLowerInvariant on it.
    /// </summary>
    private string filter = string.Empty;

    #endregion
    
    #region Properties
    
    /// <summary>
    /// Unwraps the view model from the first selected row; null when nothing is selected.
    /// </summary>
    public PamTeamFolderViewModel Current => CurrentModel?.PamTeamFolder;

    /// <summary>
    /// Restarting the timer on every set debounces typing: edits 200 ms apart keep postponing the
    /// refresh until 500 ms after the last one.
    /// </summary>
    [Export("filter")]
    public string Filter
    {
        get => filter;
        set
        {
            WillChangeValue("filter");
            filter = value.NullToEmpty();
            DidChangeValue("filter");

            filterTimer.Stop();
            filterTimer.Start();
        }
    }

    public new SelectTeamFolderView View => (SelectTeamFolderView)base.View;

    private PamFolderModel? CurrentModel
    {
        // Guards against both a null and an empty SelectedObjects array before casting.
        get => acTeamFolders.SelectedObjects is null || acTeamFolders.SelectedObjects.Length < 1 ? null : acTeamFolders.SelectedObjects[0] as PamFolderModel;
    }

    #endregion

    #region Overrides

    public override void AwakeFromNib()
    {
        base.AwakeFromNib();

        // Common view initializations
        filterTimer.Elapsed += FilterTimerElapsed;

        headerView.Title = UIResources.gbSelectPamTeamFolder;
        headerView.Image = ImageResources.DashboardPamLarge;

        // Fixes item height at 52 points and caps width at 458, while letting items shrink to any
        // width.
        cvTeamFolders.MinItemSize = new CGSize(0, 52);
        cvTeamFolders.MaxItemSize = new CGSize(458, 52);
        cvTeamFolders.AutoBindItem = false;
        cvTeamFolders.OnDoubleClick += cvTeamFoldersDoubleClick;
        
        // Binds the OK button's enabled flag to the selection indexes through
        // HasSelectionTransformer, so the button follows the selection with no manual updates.
        DialogHost?.OKButton.Bind(new NSString("enabled"), acTeamFolders, "selectionIndexes", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
        
        // The first refresh passes initialSelection, so the dialog opens with that folder selected
        // when it is in the list.
        RefreshTeamFolders(initialSelection);
    }

    /// <summary>
    /// Proceeds only if the base agrees to release, and detaches the Elapsed handler before
    /// stopping and disposing the timer.
    /// </summary>
    public override bool Release()
    {
        if (!base.Release())
        {
            return false;
        }

        filterTimer.Elapsed -= FilterTimerElapsed;
        filterTimer.Stop();
        filterTimer.Dispose();
        cvTeamFolders.OnDoubleClick -= cvTeamFoldersDoubleClick;

        return true;
    }

    /// <summary>
    /// Ignores double-clicks that leave nothing selected; otherwise closes the dialog with OK.
    /// </summary>
    private void cvTeamFoldersDoubleClick(object sender, EventArgs args)
    {
        if (Current is null)
        {
            return;
        }

        DialogHost.Close(System.Windows.Forms.DialogResult.OK);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Stops the auto-resetting timer, then hands a refresh without a requested selection to
    /// ThreadManager.Invoke, because Elapsed arrives on a thread-pool thread.
    /// </summary>
    private void FilterTimerElapsed(object sender, ElapsedEventArgs args)
    {
        filterTimer.Stop();
        ThreadManager.Invoke(() => RefreshTeamFolders());
    }

    private void RefreshTeamFolders(PamTeamFolderViewModel selection = null)
    {
        var content = new NSMutableArray();

        if (teamFolders is not null)
        {
            // Lowercasing both sides makes the match case-insensitive, so the filter "OPS" keeps a
            // folder named "DevOps".
            var localFilter = Filter.ToLowerInvariant();

            foreach (var teamFolder in teamFolders)
            {
                if (!string.IsNullOrEmpty(localFilter) && !teamFolder.Name.ToLowerInvariant().Contains(localFilter))
                {
                    continue;
                }

                content.Add(teamFolder);
            }
        }

        // Content is set before ArrangedObjects is read, and ArrangedObjects follows the
        // controller's own ordering, so index 0 below is the first row shown.
        acTeamFolders.Content = content;

        var arrangedObjects = acTeamFolders.ArrangedObjects();
        var models = arrangedObjects.Where(obj => obj is PamFolderModel).Cast<PamFolderModel>().ToArray();
        
        // With a requested selection, the wrapper whose view model equals it is selected, and
        // nothing is selected if it was filtered out. Without one, the first arranged row is
        // selected when any exist.
        if (selection is not null)
        {
            if (acTeamFolders.SelectedObjects is not null)
            {
                if (models.FirstOrDefault(model => model is not null && model.PamTeamFolder == selection) is { } found)
                    acTeamFolders.SelectedObjects = [found];
            }
        }
        else if (models.Length != 0)
        {
            acTeamFolders.SelectionIndex = 0;
        }
    }

    #endregion

}

partial class SelectTeamFolderViewController
{
    [Outlet]
    private NSArrayController acTeamFolders { get; set; }

    [Outlet]
    private SimpleCollectionView cvTeamFolders { get; set; }

    [Outlet]
    private HeaderView headerView { get; set; }

    /// <summary>
    /// Disposes and clears each outlet, skipping any that is already null.
    /// </summary>
    private void ReleaseDesignerOutlets()
    {
        if (headerView != null)
        {
            headerView.Dispose();
            headerView = null;
        }

        if (acTeamFolders != null)
        {
            acTeamFolders.Dispose();
            acTeamFolders = null;
        }

        if (cvTeamFolders != null)
        {
            cvTeamFolders.Dispose();
            cvTeamFolders = null;
        }
    }
}
