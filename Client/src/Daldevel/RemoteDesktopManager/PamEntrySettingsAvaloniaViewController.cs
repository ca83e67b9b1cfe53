/*
 * Adds loading and saving of PAM account or PAM provider data to the Avalonia entry settings
 * controller. Data is loaded after the base load and again when the view is created. It is saved
 * after a successful base save, and again as a check when OK is clicked. View models that are not
 * one of the two PAM base types are left alone, and saving them always succeeds.
 */
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager;

internal sealed class PamEntrySettingsAvaloniaViewController<TViewModel> : BaseEntrySettingsAvaloniaViewController<TViewModel> where TViewModel : BaseEntrySettingsViewModel
{
	public PamEntrySettingsAvaloniaViewController(ObjCRuntime.NativeHandle handle)
		: base(handle)
	{
	}

	public PamEntrySettingsAvaloniaViewController(Foundation.NSCoder coder)
		: base(coder)
	{
	}

	public PamEntrySettingsAvaloniaViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor, TViewModel viewModel)
		: base(engine, descriptor, viewModel)
	{
	}

	public override void LoadConnectionInControls(Daldevel.RemoteDesktopManager.Business.Connection connection)
	{
		base.LoadConnectionInControls(connection);
		LoadPamConnection(connection);
	}

	public override void LoadView()
	{
		base.LoadView();
		LoadPamConnection(ConnectionModel?.Connection);
	}

	public override bool OnBeforeOKClick()
	{
		// The OK click goes ahead only if the PAM save succeeds. A false result from the view
		// model keeps the dialog open.
		return SavePamConnection(ConnectionModel?.Connection);
	}

	public override bool SaveConnectionFromControls(Daldevel.RemoteDesktopManager.Business.Connection connection, ConnectionType connectionType, string connectionSubType)
	{
		// The PAM save is skipped when the base save fails, so the base result wins.
		if (!base.SaveConnectionFromControls(connection, connectionType, connectionSubType))
		{
			return false;
		}
		return SavePamConnection(connection);
	}

	private void LoadPamConnection(Daldevel.RemoteDesktopManager.Business.Connection connection)
	{
		// Loading is skipped while there is no view model, as with the handle and coder
		// constructors, or no connection.
		if (ViewModel is null || connection is null)
		{
			return;
		}
		// The current edit mode and new-entry flag are passed along so the view model can tell
		// editing from creating.
		ConnectionEditMode connectionEditMode = ConnectionEditMode;
		bool isNew = IsNew;
		if (ViewModel is BasePamAccountSettingsViewModel basePamAccountSettingsViewModel)
		{
			basePamAccountSettingsViewModel.LoadConnection(Engine, connection, connectionEditMode, isNew);
		}
		else if (ViewModel is BasePamProviderSettingsViewModel basePamProviderSettingsViewModel)
		{
			basePamProviderSettingsViewModel.LoadConnection(Engine, connection, connectionEditMode, isNew);
		}
	}

	private bool SavePamConnection(Daldevel.RemoteDesktopManager.Business.Connection connection)
	{
		if (ViewModel is null || connection is null)
		{
			// A missing view model or connection never blocks saving.
			return true;
		}
		// A PAMProvider connection keeps its type and subtype in PAMProvider. Every other
		// connection type is read from PAM.
		PamConnectionType pam = ((connection.ConnectionType == ConnectionType.PAMProvider) ? connection.PAMProvider.PamType : connection.PAM.PamType);
		string subType = ((connection.ConnectionType == ConnectionType.PAMProvider) ? connection.PAMProvider.ConnectionSubType : connection.PAM.ConnectionSubType);
		return ViewModel switch
		{
			BasePamAccountSettingsViewModel basePamAccountSettingsViewModel => basePamAccountSettingsViewModel.SaveConnection(connection, pam, subType), 
			BasePamProviderSettingsViewModel basePamProviderSettingsViewModel => basePamProviderSettingsViewModel.SaveConnection(connection, pam, subType), 
			_ => true, 
		};
	}
}
