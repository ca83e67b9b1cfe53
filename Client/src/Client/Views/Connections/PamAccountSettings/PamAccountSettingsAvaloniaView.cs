/*
 * Embeds a PAM account settings view model in a GTK panel through an Avalonia widget. The class
 * attributes pair ten PAM descriptor types with their account settings view models. The
 * constructor lays out and shows the widget, then loads the connection along with the edit mode
 * and whether the connection is new. Saving reads the PAM type and subtype from the connection
 * being saved.
 */
using Client.CustomPropertyPageEditors;
using Client.Interfaces;
using Client.Services;
using Client.Utils;
using Client.ViewModels;
using Client.Views.Connections.ConnectionSettings;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Managers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using ConnectionEditMode = Daldevel.RemoteDesktopManager.ConnectionEditMode;

namespace Client.Views.Connections.PamAccountSettings;

// Each attribute pairs one PAM descriptor type with the view model type used for it.
[EditorForTypeDescriptor(typeof(StandalonePamDescriptor), typeof(Daldevel.RemoteDesktopManager.CynoNor.ViewModels.StandalonePamAccountSettingsViewModel))]
[EditorForTypeDescriptor(typeof(DomainUserPamDescriptor), typeof(Daldevel.RemoteDesktopManager.CynoNor.ViewModels.DomainUserPamAccountSettingsViewModel))]
[EditorForTypeDescriptor(typeof(WindowsLocalAccountPamDescriptor), typeof(Daldevel.RemoteDesktopManager.CynoNor.ViewModels.WindowsLocalPamAccountSettingsViewModel))]
[EditorForTypeDescriptor(typeof(SqlServerPamDescriptor), typeof(Daldevel.RemoteDesktopManager.CynoNor.ViewModels.SqlServerPamAccountSettingsViewModel))]
[EditorForTypeDescriptor(typeof(MongoDBPamDescriptor), typeof(Daldevel.RemoteDesktopManager.CynoNor.ViewModels.MongoDBPamAccountSettingsViewModel))]
[EditorForTypeDescriptor(typeof(PostgreSqlPamTypeDescriptor), typeof(Daldevel.RemoteDesktopManager.CynoNor.ViewModels.PostgreSQLPamAccountSettingsViewModel))]
[EditorForTypeDescriptor(typeof(LocalUserPamDescriptor), typeof(Daldevel.RemoteDesktopManager.CynoNor.ViewModels.LocalUserPamAccountSettingsViewModel))]
[EditorForTypeDescriptor(typeof(AzureADUserPamDescriptor), typeof(Daldevel.RemoteDesktopManager.CynoNor.ViewModels.AzureADUserPamAccountSettingsViewModel))]
[EditorForTypeDescriptor(typeof(CertificatePamDescriptor), typeof(Daldevel.RemoteDesktopManager.CynoNor.ViewModels.CertificatePamAccountSettingsViewModel))]
[EditorForTypeDescriptor(typeof(SshKeyPamDescriptor), typeof(Daldevel.RemoteDesktopManager.CynoNor.ViewModels.SshKeyPamAccountSettingsViewModel))]
/// <summary>
/// Unified view for all PAM account settings using Avalonia ViewModels
/// </summary>
public sealed class PamAccountSettingsAvaloniaView<TViewModel> :
	BaseConnectionSettingsView
	where TViewModel : BasePamAccountSettingsViewModel
{
	private readonly AvaloniaWidget<TViewModel> avaloniaWidget;

	public PamAccountSettingsAvaloniaView(ConnectionEngine engine, Connection connection, TViewModel viewModel, ConnectionEditMode connectionEditMode = ConnectionEditMode.EditMode) : base(engine, connection, connectionEditMode)
	{
		Hexpand = true;
		HexpandSet = true;
		Vexpand = true;
		VexpandSet = true;
		Expand = true;
		Valign = Align.Fill;

		avaloniaWidget = new AvaloniaWidget<TViewModel>(engine, viewModel);
		avaloniaWidget.Hexpand = true;
		avaloniaWidget.HexpandSet = true;
		avaloniaWidget.Vexpand = true;
		avaloniaWidget.VexpandSet = true;
		avaloniaWidget.Expand = true;
		avaloniaWidget.Valign = Align.Fill;
		
		Add(avaloniaWidget);
		ShowAll();

		// Passing IsNew and the edit mode lets the view model treat new entries differently from
		// existing ones.
		viewModel.LoadConnection(engine, connection, connectionEditMode, connection.IsNew);
	}

	public TViewModel ViewModel => avaloniaWidget.ViewModel;

	// The type and subtype come from the target connection's PAM data, not from a view model
	// descriptor as in the document and group views. They therefore have to be set on that
	// connection before this is called.
	public override bool SaveInConnection(Connection connectionToSave)
	{
		return ViewModel.SaveConnection(connectionToSave, connectionToSave.PAM.PamType, connectionToSave.PAM.ConnectionSubType);
	}

	// Only a disposing call releases the widget. Base cleanup runs in both cases.
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			avaloniaWidget?.Dispose();
		}
		base.Dispose(disposing);
	}
}
