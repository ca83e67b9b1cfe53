/*
 * Connects a native settings controller to a credential view model. Loading a connection passes it
 * to the view model. OK and save ask the view model to write it back, using the credential type
 * and subtype of the connection's credentials. With no view model, both save paths return false.
 */
using AppKit;
using Avalonia.Threading;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager;

public class CredentialSettingsAvaloniaViewController<TViewModel> : BaseEntrySettingsAvaloniaViewController<TViewModel>
	where TViewModel : BaseCredentialResolverSettingsViewModel
{

	public CredentialSettingsAvaloniaViewController(NativeHandle handle) : base(handle)
	{
	}

	public CredentialSettingsAvaloniaViewController(NSCoder coder) : base(coder)
	{
	}

	public CredentialSettingsAvaloniaViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor, TViewModel viewModel) : base(engine, descriptor, viewModel)
	{
	}

	public override void LoadConnectionInControls(Connection connection)
	{
		base.LoadConnectionInControls(connection);

		// Reloads always use mode None, while LoadView works out the mode from the credential
		// flags.
		ViewModel?.LoadConnection(Engine, connection, MyAccountSettingsCredentialMode.None);
	}

	public override void LoadView()
	{
		base.LoadView();

        // Flags are checked in the order Personal, Privileged, DefaultPrivateKey, and the first
        // true one wins. A credential with both the personal and privileged flags set loads as
        // Personal. If no flag is set, the mode is None.
        var mode = ConnectionModel.Credentials.IsMyPersonalCredential ? MyAccountSettingsCredentialMode.Personal : ConnectionModel.Credentials.IsMyPrivilegedCredential ? MyAccountSettingsCredentialMode.Privileged : ConnectionModel.Credentials.IsMyDefaultPrivateKeyMode ? MyAccountSettingsCredentialMode.DefaultPrivateKey : MyAccountSettingsCredentialMode.None;

		this.ViewModel?.LoadConnection(Engine, ConnectionModel.Connection, mode);
    }

	public override bool OnBeforeOKClick()
	{
		if (ViewModel == null)
			return false;
		
		return ViewModel.SaveConnection(
		    ConnectionModel.Connection, 
		    ConnectionModel.Credentials.CredentialType,
		    ConnectionModel.Credentials.ConnectionSubType);
	}

	public override bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType, string connectionSubType)
	{
		// The base save runs first; if it fails, the view model is never asked to save.
		if (!base.SaveConnectionFromControls(connection, connectionType, connectionSubType))
			return false;
		
		var credentials = connection?.Credentials;
		if (credentials == null)
			return false;
		
		return ViewModel?.SaveConnection(connection, credentials.CredentialType, credentials.ConnectionSubType) ?? false;
	}
}
