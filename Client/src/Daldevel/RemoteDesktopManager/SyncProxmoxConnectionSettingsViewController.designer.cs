using System.Dynamic;
using AppKit;
using Avalonia.Threading;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.CynoNor.Views;
using Client.ViewModels;
using Avalonia.Media;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels.Controls;
using Avalonia.Utilities;
using System.Net.NetworkInformation;
using System.Buffers.Text;
using Client;

namespace Daldevel.RemoteDesktopManager;

[EditorForTypeDescriptor(typeof(ProxmoxSyncDescriptor))]
public sealed class SyncProxmoxConnectionSettingsViewController : BaseSettingsViewController
{
    private AvaloniaView<SyncProxmoxConnectionSettingsViewModel> avaloniaView;
    private SyncProxmoxConnectionSettingsViewModel viewModel;

    public SyncProxmoxConnectionSettingsViewController(NativeHandle handle) : base(handle)
    {
    }

    [Export("initWithCoder:")]
    public SyncProxmoxConnectionSettingsViewController(NSCoder coder) : base(coder)
    {
    }

    public SyncProxmoxConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
	{
	}

    SyncProxmoxConnectionSettingsViewModel ViewModel => viewModel ??= new SyncProxmoxConnectionSettingsViewModel();

    public override void LoadConnectionInControls(Connection connection)
    {
        base.LoadConnectionInControls(connection);

        ViewModel.LoadConnectionInControls(Engine, connection);
    }

    public override void LoadView()
    {
        base.LoadView();

        avaloniaView ??= new AvaloniaView<SyncProxmoxConnectionSettingsViewModel>(ViewModel, Engine);

        View.AddSubview(avaloniaView);
        View.AddConstraints(new[]
        {
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View,
                NSLayoutAttribute.Top, 1, 0),
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View,
                NSLayoutAttribute.Bottom, 1, 0),
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View,
                NSLayoutAttribute.Leading, 1, 0),
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, View,
                NSLayoutAttribute.Trailing, 1, 0),
        });

        ViewModel.LoadConnectionInControls(Engine, ConnectionModel.Connection);
    }

    public override bool OnBeforeOKClick()
    {
        return ViewModel.CanSave()
            && ViewModel.SaveConnectionFromControls(
                ConnectionModel.Connection, 
                ConnectionModel.Connection.Sync.SyncType,
                ConnectionModel.Connection.Sync.ConnectionSubType);
    }

    public override void OnEngineChanged()
    {
        base.OnEngineChanged();

        ViewModel.LoadEngine(Engine);
    }

    public override bool Release()
    {
        if (!base.Release())
            return false;

        avaloniaView?.Release();

        return true;
    }

    public override bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType, string connectionSubType)
    {
        if (!base.SaveConnectionFromControls(connection, connectionType, connectionSubType))
        {
            return false;
        }

        return ViewModel.SaveConnectionFromControls(connection, connection.Sync.SyncType, connection.Sync.ConnectionSubType);
    }
}
