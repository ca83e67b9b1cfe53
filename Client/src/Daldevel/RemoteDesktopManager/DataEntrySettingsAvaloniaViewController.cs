/*
 * Hosts a data-entry view model inside the native settings controller. Loading passes the engine
 * and connection to the view model. Saving passes the first entry of the data entry's
 * ConnectionTypeInfos to the view model's SaveConnection. Controller state is also mirrored into
 * the view: observing isEditable toggles a read-only style class, and edit-mode changes set the
 * view model's IsViewMode.
 */
using System.Linq;
using AppKit;
using Avalonia.Threading;
using Client;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.CynoNor.Views;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager;

public class DataEntrySettingsAvaloniaViewController<TViewModel> : BaseEntrySettingsAvaloniaViewController<TViewModel>
	where TViewModel : BgalvoTecEntrySettingsViewModel
{

	public DataEntrySettingsAvaloniaViewController(NativeHandle handle) : base(handle)
	{
	}

	public DataEntrySettingsAvaloniaViewController(
		NSCoder coder) : base(coder)
	{
	}

	public DataEntrySettingsAvaloniaViewController(
		ConnectionEngine engine,
		IConnectionTypeDescriptor descriptor,
		TViewModel viewModel)
		: base(engine, descriptor, viewModel)
	{
		// Only the engine constructor registers this observer; the handle and coder constructors
		// do not observe isEditable.
		ObservingHandler.StartObserving(this, "isEditable", NSKeyValueObservingOptions.New, IsEditableChanged);
	}

	public override void LoadConnectionInControls(Connection connection)
	{
		base.LoadConnectionInControls(connection);

		this.ViewModel?.LoadConnection(Engine, connection);
	}

	public override void LoadView()
	{
		base.LoadView();

		this.ViewModel?.LoadConnection(Engine, this.ConnectionModel.Connection);
	}

	public override bool OnBeforeOKClick()
	{
		if (ViewModel == null)
			return false;
		
		// Only the first type info is used, and an empty list returns false without saving.
		var connectionTypeInfo = ConnectionModel.DataEntry.DataEntryConnection.ConnectionTypeInfos.FirstOrDefault();
		if (connectionTypeInfo == null)
			return false;
		
		return ViewModel.SaveConnection(this.ConnectionModel.Connection, connectionTypeInfo);
	}

	public override bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType, string connectionSubType)
	{
		if (!base.SaveConnectionFromControls(connection, connectionType, connectionSubType))
			return false;
		
		var dataEntryConnection = connection?.DataEntry;
		// A null connection or a null DataEntry gives null here, which returns false.
		var connectionTypeInfo = dataEntryConnection?.ConnectionTypeInfos.FirstOrDefault();
		if (connectionTypeInfo == null)
			return false;
		
		return ViewModel?.SaveConnection(connection, connectionTypeInfo) ?? false;
	}

	protected override void ConnectionEditModeChanged()
	{
		base.ConnectionEditModeChanged();

		if (ViewModel != null)
		{
			// IsViewMode is true only for ConnectionEditMode.View6; every other mode leaves the
			// view model editable.
			ViewModel.IsViewMode = this.ConnectionEditMode == ConnectionEditMode.View6;
		}
	}

	private void IsEditableChanged()
	{
		// The class is added when the controller is not editable and removed when it is; nothing
		// happens if either view is null.
		AvaloniaView?.NestedAvaloniaView?.Classes.Set("read-only", !IsEditable);
	}

}
