/*
 * Registers a view class with the Objective-C runtime by name, adding only the handle and coder
 * constructors native creation and unarchiving need, and no behavior beyond BaseView.
 */
using AppKit;
using Client;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager;

[Register("DataSourceSettingsVaultTemplateView")]
public class DataSourceSettingsVaultTemplateView : BaseView
{
    #region Constructors

    public DataSourceSettingsVaultTemplateView(NativeHandle handle) : base(handle)
    {
    }

    [Export("initWithCoder:")]
    public DataSourceSettingsVaultTemplateView(NSCoder coder) : base(coder)
    {
    }

    #endregion
}
