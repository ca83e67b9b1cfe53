/*
 * Hosts an Avalonia VPN editor view model inside a GTK settings panel and implements the VPN
 * settings view contract by forwarding each call to that view model. The constructor gives the
 * engine to the view model before wrapping it in an AvaloniaWidget that fills the panel. It loads
 * no connection itself, so LoadInControls has to be called for that. The connection ID,
 * embedded-mode, privacy and repository flags are plain stored properties.
 */
using System;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.Desktop.ViewModels.VPN;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.VPNSettings;

using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;

[System.ComponentModel.EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors.DaldevelGatewayVPNTypeDescriptor), typeof(DaldevelGatewayVPNEditorViewModel))]
public sealed class
	VPNSettingsAvaloniaView<TViewModel> : BaseConnectionSettingsView, IBaseVPNSettingsView
	where TViewModel : BaseVPNEditorViewModel, new()
{
	public TViewModel viewModel;
	[UI] private readonly AvaloniaWidget<TViewModel> avaloniaWidget;

	public VPNSettingsAvaloniaView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode = ConnectionEditMode.New) : this(engine, connection, new TViewModel(), connectionEditMode)
	{
	}
	
	public VPNSettingsAvaloniaView(ConnectionEngine engine, Connection connection, TViewModel viewModel, ConnectionEditMode connectionEditMode = ConnectionEditMode.New) : base(engine, connection, connectionEditMode)
	{
		this.Hexpand = true;
		this.HexpandSet = true;
		this.Vexpand = true;
		this.VexpandSet = true;
		this.Expand = true;
		this.Valign = Gtk.Align.Fill;

		this.viewModel = viewModel;
		// The view model receives the engine before the widget that wraps it is built.
		viewModel.LoadEngine(engine);

		avaloniaWidget = new AvaloniaWidget<TViewModel>(engine, viewModel);
		avaloniaWidget.Hexpand = true;
		avaloniaWidget.HexpandSet = true;
		avaloniaWidget.Vexpand = true;
		avaloniaWidget.VexpandSet = true;
		avaloniaWidget.Expand = true;
		avaloniaWidget.Valign = Gtk.Align.Fill;

		this.Add(avaloniaWidget);
		this.ShowAll();
	}
	
	public VPNApplication Application => viewModel.Application;

	public Guid CurrentConnectionID { get; set; }

	public bool IsEmbeddedMode { get; set; }

	public bool IsPrivate { get; set; }

	public bool UseCredentialRepository { get; set; }

	public bool CanSaveConnectionFromControls()
	{
		return viewModel.CanSave();
	}

	public void SetControlStates()
	{
		viewModel.UpdateStates();
	}

	public void RefreshVPNList()
	{
		viewModel.RefreshVPNList();
	}

	public void LoadInControls(Connection connection)
	{
		// A null connection or VPN passes null properties on rather than throwing; the edit mode
		// is the enum's default value.
		viewModel.Load(connection?.VPN?.AddOn.Properties, default(SessionAddOnEditMode), connection);
	}


	public override bool SaveInConnection(Connection connectionToSave)
	{
		// CanSave is checked here as well, so a caller that skips CanSaveConnectionFromControls
		// still cannot save settings the view model rejects.
		if (!viewModel.CanSave())
		{
			return false;
		}
		
		return viewModel.Save(connectionToSave);
	}

	public void SetSensitive(bool isSensitive)
	{
		// States are refreshed right after Enabled changes, so the editor reflects the new
		// sensitivity.
		viewModel.Enabled = isSensitive;
		viewModel.UpdateStates();
	}
}
