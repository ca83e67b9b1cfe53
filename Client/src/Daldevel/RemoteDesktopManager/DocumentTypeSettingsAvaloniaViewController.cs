/*
 * Hosts a document-type connection settings view model inside a native settings controller by
 * embedding an AvaloniaView that fills the controller's view. Each lifecycle call runs the base
 * implementation first and then forwards to the view model. Loading fills the controls from the
 * connection, OK and save write them back, an engine change reloads the engine, and release frees
 * the embedded view. OK, save and release stop early when the base step fails.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager;

public sealed class DocumentTypeSettingsAvaloniaViewController<TViewModel> : BaseSettingsViewController where TViewModel : BaseDocumentTypeConnectionSettingsViewModel
{
    /// <summary>
    /// Only the engine and descriptor constructor creates this view; the handle and coder
    /// constructors leave it null, so ViewModel is null for them.
    /// </summary>
    private readonly AvaloniaView<TViewModel> avaloniaView;

    // ReSharper disable once UnusedMember.Global
    public DocumentTypeSettingsAvaloniaViewController(ObjCRuntime.NativeHandle handle) : base(handle)
    {
        
    }

    // ReSharper disable once UnusedMember.Global
    public DocumentTypeSettingsAvaloniaViewController(Foundation.NSCoder coder) : base(coder)
    {
    }

    public DocumentTypeSettingsAvaloniaViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor, TViewModel viewModel) : base(engine, descriptor)
    {
        avaloniaView = new AvaloniaView<TViewModel>(viewModel, engine);
    }

    private TViewModel ViewModel => avaloniaView?.ViewModel;

    public override void LoadConnectionInControls(Connection connection)
    {
        base.LoadConnectionInControls(connection);
        ViewModel.LoadConnectionInControls(Engine, connection);
    }

    public override void LoadView()
    {
        base.LoadView();
        View.AddSubview(avaloniaView);
        // Four edge constraints, each with multiplier 1 and offset 0, pin the embedded view to
        // every side of View so it resizes with the controller.
        View.AddConstraints(
        [
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1.0f, 0.0f),
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1.0f, 0.0f),
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1.0f, 0.0f),
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1.0f, 0.0f)
        ]);
        
        // Runs after the view is added and loads the model's current connection into the controls.
        ViewModel.LoadConnectionInControls(Engine, ConnectionModel.Connection);
    }

    public override bool OnBeforeOKClick()
    {
        var baseCanClick = base.OnBeforeOKClick();

        if (!baseCanClick)
            return false;

        if (!ViewModel.CanSave())
            return false;

        // The order matters: base validation, then the view model's CanSave, and only then the
        // save, so a failed check leaves the connection unchanged. Type and subtype come from the
        // view model's descriptor.
        return ViewModel.SaveConnectionFromControls(ConnectionModel.Connection, ViewModel.ConnectionTypeDescriptor.ConnectionType, ViewModel.ConnectionTypeDescriptor.SubType);
    }

    public override void OnEngineChanged()
    {
        base.OnEngineChanged();
        ViewModel?.LoadEngine(Engine);
    }

    public override bool Release()
    {
        var baseWasOK = base.Release();

        if (!baseWasOK)
            return false;
        
        // Reached only after the base release succeeds; when it fails, the embedded view is kept
        // and false is returned.
        avaloniaView?.Release();
        return true;
    }

    public override bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType, string connectionSubType)
    {
        var baseSaveOk = base.SaveConnectionFromControls(connection, connectionType, connectionSubType);

        if (!baseSaveOk)
            return false;

        // The caller's type and subtype go only to the base save; the view model saves with its
        // own descriptor's values.
        return ViewModel.SaveConnectionFromControls(connection, ViewModel.ConnectionTypeDescriptor.ConnectionType, ViewModel.ConnectionTypeDescriptor.SubType);
    }
}
