/*
 * Hosts an Avalonia settings editor, bound to a connection-settings view model, inside a native
 * AppKit settings view controller. The main constructor stores the view model and builds the
 * AvaloniaView from it. LoadView embeds that view, loads the current connection into the view
 * model, and starts watching the credential and host source modes. The base-class hooks for
 * loading, engine change, saving, the OK click and release are passed on to the view model or the
 * view. Saving only proceeds after the base class succeeds, and the OK path also requires the view
 * model's CanSave check.
 */
using AppKit;
using Client;
using Foundation;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager;

// Each attribute pairs a connection or add-on type descriptor with the settings view model type
// listed beside it.
[AvaloniaEditorForTypeDescriptor(typeof(AIAssistantConnectionTypeDescriptor), typeof(AIAssistantConnectionSettingsViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(MsSQLServerConsoleConnectionTypeDescriptor), typeof(SQLServerConnectionSettingsViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(PlayListConnectionTypeDescriptor), typeof(PlayListEntryConnectionSettingsViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(CyberArkSIAConnectionTypeDescriptor), typeof(CyberArkSIAConnectionSettingsViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(CyberArkPSMProxyConnectionTypeDescriptor), typeof(CyberArkPSMProxyConnectionSettingsViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(DataEntryDomainRegistrarConnectionTypeDescriptor), typeof(DomainRegistrarDataEntrySettingsViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(DockerManagementConnectionTypeDescriptor), typeof(DockerManagementConnectionSettingsViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(SMBConnectionTypeDescriptor), typeof(SMBConnectionSettingsViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(PassboltCredentialResolverConnectionTypeDescriptor), typeof(PassboltCredentialResolverSettingsViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(PasswordDepotCredentialResolverConnectionTypeDescriptor), typeof(PasswordDepotCredentialResolverSettingsViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(ProxmoxConsoleConnectionTypeDescriptor), typeof(ProxmoxConsoleConnectionSettingsViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(AnyDeskAddOnDescriptor), typeof(AnyDeskEditorViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(RustDeskAddOnDescriptor), typeof(RustDeskEditorViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(SupremoAddOnDescriptor), typeof(SupremoEditorViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(TeradiciPCOIPClientAddOnDescriptor), typeof(TeradiciPCOIPClientEditorViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(DBeaverAddOnDescriptor), typeof(DBeaverEditorViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(DbVisualizerAddOnDescriptor), typeof(DbVisualizerEditorViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(MySQLWorkbenchAddOnDescriptor), typeof(MySQLWorkbenchEditorViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(NavicatPremiumAddOnDescriptor), typeof(NavicatPremiumEditorViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(PgAdmin3AddOnDescriptor), typeof(PgAdmin3EditorViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(RoyalTSAddOnDescriptor), typeof(RoyalTSEditorViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(VMwareViewAddOnDescriptor), typeof(VMwareViewEditorViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(ISLLightAddOnDescriptor), typeof(ISLLightEditorViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(X2GoAddOnDescriptor), typeof(X2GoEditorViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(RemoteUtilitiesViewerAddOnDescriptor), typeof(RemoteUtilitiesViewerEditorViewModel))]
[AvaloniaEditorForTypeDescriptor(typeof(ZocTerminalAddOnDescriptor), typeof(ZocTerminalEditorViewModel))]
public sealed class ConnectionSettingsAvaloniaViewController<TViewModel> : BaseSettingsViewController
    where TViewModel : BaseConnectionSettingsViewModel, IConnectionSettings
{
    // Stays null when the controller is built through the handle or coder constructor, and
    // LoadView then skips embedding the editor.
    private readonly AvaloniaView<TViewModel> avaloniaView;
    // Also null in those two constructors, which is why every use goes through a null check;
    // TViewModel must derive from BaseConnectionSettingsViewModel and implement
    // IConnectionSettings.
    private readonly TViewModel viewModel;

    // Runtime constructors leave both fields null.
    public ConnectionSettingsAvaloniaViewController(ObjCRuntime.NativeHandle handle) : base(handle)
    {
    }

    public ConnectionSettingsAvaloniaViewController(Foundation.NSCoder coder) : base(coder)
    {
    }

    public ConnectionSettingsAvaloniaViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor, TViewModel viewModel) : base(engine,
        descriptor)
    {
        this.viewModel = viewModel;
        // The view is built over the same view model instance, so edits made in the Avalonia view
        // end up in viewModel.
        avaloniaView = new AvaloniaView<TViewModel>(this.viewModel, engine);
    }

    public override void LoadConnectionInControls(Business.Connection connection)
    {
        // Base controls are loaded before the view model so both reflect the same connection.
        base.LoadConnectionInControls(connection);
        viewModel?.LoadConnection(Engine, connection);
    }

    public override void LoadView()
    {
        // The base must create View before the Avalonia view can be added to it.
        base.LoadView();

        if (avaloniaView == null)
            return;

        View.AddSubview(avaloniaView);
        // Pinning all four edges with multiplier 1 and constant 0 makes the editor fill the
        // controller's view and resize with it.
        View.AddConstraints(
        [
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0)
        ]);
        // Loads the connection held by ConnectionModel, so the editor shows data even if
        // LoadConnectionInControls is not called separately.
        viewModel?.LoadConnection(Engine, ConnectionModel.Connection);
        // The Initial option makes each callback fire once right away with the current mode, then
        // again on every change.
        ObservingHandler.StartObserving(ConnectionModel, "credentialSourceMode", NSKeyValueObservingOptions.Initial | NSKeyValueObservingOptions.New, NotifyCredentialRepositoryModeChanged);
        ObservingHandler.StartObserving(ConnectionModel, "hostSourceMode", NSKeyValueObservingOptions.Initial | NSKeyValueObservingOptions.New, NotifyHostSourceModeChanged);
    }

    public void NotifyCredentialRepositoryModeChanged()
    {
        // Any non-zero mode counts as repository mode; for example, 0 gives false and 2 gives
        // true.
        viewModel?.NotifyCredentialRepositoryModeChanged(ConnectionModel.CredentialSourceMode != 0);
    }

    public void NotifyHostSourceModeChanged()
    {
        // Unlike the credential mode, this value is read from the Connection object, not from
        // ConnectionModel itself.
        viewModel?.NotifyHostRepositoryModeChanged(ConnectionModel.Connection.HostSourceMode != 0);
    }

    public override bool OnBeforeOKClick()
    {
        // Without a view model the OK click is refused, so a controller built by a runtime
        // constructor cannot confirm.
        if (viewModel == null)
            return false;

        if (!viewModel.CanSave())
        {
            return false;
        }

        // Saves into the model's own connection, using that connection's current type and subtype.
        return viewModel.SaveConnection(ConnectionModel.Connection, ConnectionModel.Connection.ConnectionType, ConnectionModel.Connection.ConnectionSubType);
    }

    public override void OnEngineChanged()
    {
        base.OnEngineChanged();
        // Hands the new engine to the view model after the base has switched it.
        viewModel?.LoadEngine(Engine);
    }

    public override bool SaveConnectionFromControls(Business.Connection connection, ConnectionType connectionType, string connectionSubType)
    {
        // When the base save fails, the view model is not asked to save at all.
        if (!base.SaveConnectionFromControls(connection, connectionType, connectionSubType))
        {
            return false;
        }

        // A missing view model counts as a failed save.
        return viewModel?.SaveConnection(connection, connectionType, connectionSubType) ?? false;
    }

    public override bool Release()
    {
        if (!base.Release())
        {
            return false;
        }

        // The Avalonia view is released only after the base release succeeds; true is returned
        // even when there is no view.
        avaloniaView?.Release();
        return true;
    }
}
