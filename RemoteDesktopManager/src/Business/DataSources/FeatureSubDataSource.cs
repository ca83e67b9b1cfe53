/*
 * Reports which user-interface features a data source supports. Most properties return Default,
 * which is true here, so a subclass that overrides Default switches all of them at once. AddEntry,
 * CustomEdit, Website and CustomAdd keep their own values whatever Default is. The
 * opened-connection entry-state and global properties instead follow the parent's State and Log
 * sub data sources.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class FeatureSubDataSource : SubDataSource
{
    // Properties
    public virtual FeatureAction AddEntry => FeatureAction.True;

    public virtual FeatureAction AddOn => Default;

    public virtual FeatureAction AssetSearch => Default;

    public virtual FeatureAction BackgroundServices => Default;

    public virtual FeatureAction ClipboardCopyCredentials => Default;

    public virtual FeatureAction ContextMenuView => Default;

    public virtual FeatureAction CopyPaste => Default;

    public virtual FeatureAction CustomEdit => FeatureAction.False;

    public virtual CustomAddFeatureAction CustomAdd { get; set; } = new CustomAddFeatureAction();

    public virtual FeatureAction DefaultTemplate => Default;

    public virtual FeatureAction Delete => Default;

    public virtual FeatureAction Edit => Default;

    public virtual FeatureAction ExecuteMacro => Default;

    public virtual FeatureAction Export => Default;

    public virtual FeatureAction Import => Default;

    public virtual FeatureAction LocalOverride => Default;

    /// <summary>
    /// A new object is built on each read, so it follows Parent.State.IsSupported at that moment;
    /// Parent must already be set.
    /// </summary>
    public virtual FeatureAction OpenedConnectionEntryStates => new FeatureAction()
    {
        IsSupported = Parent.State.IsSupported
    };

    public virtual FeatureAction OpenedConnectionGlobal => new FeatureAction()
    {
        IsSupported = Parent.Log.IsSupported
    };

    public virtual FeatureAction OpenedConnectionHidden => Default;

    public virtual FeatureAction OpenedConnectionLocal => Default;

    public virtual FeatureAction OpenedConnectionVpnGroups => Default;

    public virtual FeatureAction OpenShareFolder => Default;

    public virtual FeatureAction PlayListManager => Default;

    public virtual FeatureAction QuickConnect => Default;

    public virtual FeatureAction Reports => Default;

    public virtual FeatureAction Root => Default;

    public virtual FeatureAction SessionMenu => Default;

    public virtual FeatureAction Settings => Default;

    public virtual FeatureAction Status => Default;

    public virtual FeatureAction Tags => Default;

    public virtual FeatureAction Templates => Default;

    public virtual FeatureAction Tools => Default;

    public virtual FeatureAction ViewMenu => Default;

    public virtual FeatureAction ViewSSHKeys => Default;

    public virtual FeatureAction Website => FeatureAction.False;

    /// <summary>
    /// Because the member is internal, only code in the same assembly can override it.
    /// </summary>
    internal virtual FeatureAction Default => FeatureAction.True;
}
