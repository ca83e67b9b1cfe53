/*
 * Embeds a data entry settings view model, through an Avalonia widget, inside a GTK connection
 * settings panel. The constructor makes both the panel and the widget expand and fill, adds and
 * shows the widget, and only then has the view model load the connection. Saving is handed to the
 * same view model, together with the connection's first data entry type info.
 */
using Client.Services;
using Client.Views.Connections.ConnectionSettings;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Utils;
using Gtk;
using System.Linq;
using Client.Dialogs;
using ConnectionEditMode = Daldevel.RemoteDesktopManager.ConnectionEditMode;

namespace Client.Views.Connections.DataEntrySettings;

/// <summary>
/// Unified view for all data entry settings using Avalonia ViewModels
/// </summary>
public sealed class DataEntrySettingsAvaloniaView<TViewModel> 
    : BaseConnectionSettingsView
    where TViewModel : BgalvoTecEntrySettingsViewModel
{
    [UI]
    private readonly AvaloniaWidget<TViewModel> avaloniaWidget;

  	public DataEntrySettingsAvaloniaView(ConnectionEngine engine, Connection connection, TViewModel viewModel, ConnectionEditMode connectionEditMode = ConnectionEditMode.EditMode) : base(engine, connection, connectionEditMode)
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

        // The widget is already added and shown when the connection loads, so the view model fills
        // controls that are already on screen.
        viewModel.LoadConnection(engine, connection);
    }

    public TViewModel ViewModel => avaloniaWidget.ViewModel;

    /// <summary>
    /// Returns false if the connection has no data entry type info, and in that case the view model
    /// is never called. Otherwise the view model's own result is returned.
    /// </summary>
    public override bool SaveInConnection(Connection connectionToSave)
    {
        DataEntryConnectionTypeInfo? connectionTypeInfo = connectionToSave.DataEntry.ConnectionTypeInfos.FirstOrDefault();

        if (connectionTypeInfo is null)
        {
            return false;
        }

        return ViewModel.SaveConnection(connectionToSave, connectionTypeInfo);
    }

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			avaloniaWidget?.Dispose();
		}
		base.Dispose(disposing);
	}
}
