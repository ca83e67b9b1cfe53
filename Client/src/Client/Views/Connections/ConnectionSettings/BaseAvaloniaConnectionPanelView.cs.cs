/*
 * Hosts an Avalonia view model inside a GTK connection settings panel. The constructor wraps the
 * given view model in an AvaloniaWidget that fills the panel, attaches and shows it, then asks the
 * view model to load the connection. Saving is delegated to the view model, and disposal releases
 * the wrapped widget before the base.
 */
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.ConnectionSettings;

public abstract class BaseAvaloniaConnectionPanelView<TViewModel> : BaseConnectionSettingsView
	where TViewModel : BaseConnectionPanelViewModel
{
	[UI] private readonly AvaloniaWidget<TViewModel> avaloniaWidget;

	public TViewModel ViewModel => avaloniaWidget.ViewModel;

	public bool Sensitive
	{
		get
		{
			return avaloniaWidget.Sensitive;
		}
		set
		{
			avaloniaWidget.Sensitive = value;
		}
	}

	/// <summary>
	/// The base is always given ConnectionEditMode.New; the connectionEditMethod argument reaches
	/// only the view model, through LoadConnection.
	/// </summary>
	protected BaseAvaloniaConnectionPanelView(ConnectionEngine engine, Connection connection, ConnectionEditMethod connectionEditMethod, TViewModel viewModel) : base(engine, connection, ConnectionEditMode.New)
	{
		this.Hexpand = true;
		this.HexpandSet = true;
		this.Vexpand = true;
		this.VexpandSet = true;
		this.Expand = true;
		this.Valign = Gtk.Align.Fill;
		
		avaloniaWidget = new AvaloniaWidget<TViewModel>(engine, viewModel);
		avaloniaWidget.Hexpand = true;
		avaloniaWidget.HexpandSet = true;
		avaloniaWidget.Vexpand = true;
		avaloniaWidget.VexpandSet = true;
		avaloniaWidget.Expand = true;
		avaloniaWidget.Valign = Gtk.Align.Fill;

		this.Add(avaloniaWidget);
		this.ShowAll();
		// ViewModel reads through avaloniaWidget, so this call has to come after the widget is
		// created.
		ViewModel.LoadConnection(engine, connection, connectionEditMethod);
	}

	public override bool SaveInConnection(Connection connectionToSave) => this.ViewModel.SaveConnection(connectionToSave);

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			this.avaloniaWidget?.Dispose();
		}
		base.Dispose(disposing);
	}

}
