/*
 * Hosts an Avalonia-based RustDesk connection editor inside a native macOS settings view and ties
 * it to the shared connection model. LoadView creates the view model, loads the current connection
 * into it, and pins the Avalonia view to all four edges of the controller's view. The controller
 * then watches the credential and host source modes on the connection model and forwards each
 * change to the view model as a yes/no flag. Validation and saving are handed to the view model,
 * which writes back into the connection passed to it.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using RemoteConnections;
using UniformTypeIdentifiers;

namespace Daldevel.RemoteDesktopManager;

[EditorForAddOn(typeof(RustDeskAddOnDescriptor))]
public sealed class RustDeskConnectionSettingsViewController : BaseSettingsViewController
{
    AvaloniaView<RustDeskEditorViewModel> avaloniaView;
    /// <summary>
    /// Null until LoadView runs, and each method below checks for that, so earlier calls do nothing
    /// or return a fixed default.
    /// </summary>
    RustDeskEditorViewModel viewModel;
    
    public RustDeskConnectionSettingsViewController(NativeHandle handle) : base(handle)
    {
    }

    public RustDeskConnectionSettingsViewController(NSCoder coder) : base(coder)
    {
    }

    public RustDeskConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
    {
    }

    public override void LoadView()
    {
        base.LoadView();
        
        viewModel = new RustDeskEditorViewModel();
        // The stored connection is loaded before the view model is wrapped in the Avalonia view,
        // so the first render already shows the saved values.
        viewModel.LoadConnection(this.Engine, this.ConnectionModel.Connection);

        avaloniaView = new AvaloniaView<RustDeskEditorViewModel>(viewModel, this.Engine);
        avaloniaView.TranslatesAutoresizingMaskIntoConstraints = false;
        // A NaN width gives the Avalonia content no fixed width, so it follows the native view's
        // width set by the edge constraints below.
        avaloniaView.NestedAvaloniaView.Width = double.NaN;
        View.AddSubview(avaloniaView);
        View.AddConstraints(new []
        {
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1.0f, 0),
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1.0f, 0),
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1.0f, 0),
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1.0f, 0)
        });
        
        // The Initial option runs each handler once at registration, so the view model gets the
        // current modes straight away; this is why observing starts only after the view model
        // exists.
        this.ObservingHandler.StartObserving(this.ConnectionModel, "credentialSourceMode", NSKeyValueObservingOptions.New | NSKeyValueObservingOptions.Initial, this.NotifyCredentialRepositoryModeChanged);
        this.ObservingHandler.StartObserving(this.ConnectionModel, "hostSourceMode", NSKeyValueObservingOptions.New | NSKeyValueObservingOptions.Initial, this.NotifyHostSourceModeChanged);
    }

    public void NotifyCredentialRepositoryModeChanged()
    {
        // The flag is true for any credential source other than None, and false only when the
        // source is None.
        this.viewModel?.NotifyCredentialRepositoryModeChanged(this.ConnectionModel.CredentialSourceMode != RdmCredentialSourceMode.None);
    }

    public void NotifyHostSourceModeChanged()
    {
        this.viewModel?.NotifyHostRepositoryModeChanged(this.ConnectionModel.Connection.HostSourceMode != RdmCredentialSourceMode.None);
    }

    /// <summary>
    /// OK is blocked when no view was loaded or the view model rejects its input; otherwise the
    /// view model's save result decides.
    /// </summary>
    public override bool OnBeforeOKClick()
    {
        if (this.viewModel == null)
        {
            return false;
        }

        if (!this.viewModel.CanSave())
        {
            return false;
        }

        return this.viewModel.SaveConnection(this.ConnectionModel.Connection, this.ConnectionModel.Connection.ConnectionType, this.ConnectionModel.Connection.ConnectionSubType);
    }

    public override void OnEngineChanged()
    {
        base.OnEngineChanged();
        this.viewModel?.LoadEngine(this.Engine);
    }
    
    public override bool SaveConnectionFromControls(Business.Connection connection, ConnectionType connectionType, string connectionSubType)
    {
        if (!base.SaveConnectionFromControls(connection, connectionType, connectionSubType))
        {
            return false;
        }

        // With no view model this is null, which counts as success, so the base save's result
        // stands on its own.
        bool? saved = this.viewModel?.SaveConnection(connection, connectionType, connectionSubType);
        return saved ?? true;
    }
}
