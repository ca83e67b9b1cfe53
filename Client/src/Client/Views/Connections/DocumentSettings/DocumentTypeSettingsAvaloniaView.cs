/*
 * Hosts a document type settings view model in a GTK panel through an Avalonia widget. Before the
 * connection loads, the view plugs platform actions into the view model: creating an empty file
 * and editing RTF content in a plain text script dialog. Saving passes the descriptor's connection
 * type and subtype back to the view model. Disposing the view also disposes the embedded widget.
 */
using Client.Services;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels.Editors;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Connections.ConnectionSettings;
using Client.Views.Controls;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.IO;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Dialog.Dialogs;
using ConnectionEditMode = Daldevel.RemoteDesktopManager.ConnectionEditMode;

namespace Client.Views.Connections.DocumentSettings;

/// <summary>
/// Unified view for all document type settings using Avalonia ViewModels
/// </summary>
public sealed class DocumentTypeSettingsAvaloniaView<TViewModel> : BaseConnectionSettingsView
	where TViewModel : BaseDocumentTypeConnectionSettingsViewModel
{
	private readonly AvaloniaWidget<TViewModel> avaloniaWidget;

	public DocumentTypeSettingsAvaloniaView(ConnectionEngine engine, Connection connection, TViewModel viewModel, ConnectionEditMode connectionEditMode = ConnectionEditMode.EditMode) : base(engine, connection, connectionEditMode)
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

		// The callbacks are set before the connection loads, so they are in place for anything the
		// view model does while loading.
		SetupEditCallbacks(viewModel);

		viewModel.LoadConnectionInControls(engine, connection);
	}

	public TViewModel ViewModel => avaloniaWidget.ViewModel;

	public override bool SaveInConnection(Connection connectionToSave)
	{
		return ViewModel.SaveConnectionFromControls(connectionToSave, ViewModel.ConnectionTypeDescriptor.ConnectionType, ViewModel.ConnectionTypeDescriptor.SubType);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			avaloniaWidget?.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Writes a zero-length file and replaces any file already at the path. A denied-access error
	/// shows a message to the user. Any other exception is only logged at debug level and then
	/// swallowed, so callers never see a failure.
	/// </summary>
	private static void CreateEmptyFile(string filepath)
	{
		try
		{
			System.IO.File.WriteAllText(filepath, string.Empty);
		}
		catch (UnauthorizedAccessException)
		{
			UIManager.ShowErrorMessage(MsgResources.UnableToSaveAccessToThePathIsDenied);
		}
		catch (Exception e)
		{
			LogManager.LogDebug(e);
		}
	}

	/// <summary>
	/// The HTML editor view model always gets the create-file callback. The text editor view model
	/// gets it only for the ScriptSqlServer connection type. The RTF check runs separately from
	/// both, so its callback is set whatever happened above.
	/// </summary>
	private void SetupEditCallbacks(TViewModel viewModel)
	{
		DocumentTypeHtmlEditorConnectionSettingsViewModel typedViewModelHtmlEditor = viewModel as DocumentTypeHtmlEditorConnectionSettingsViewModel;
		if (typedViewModelHtmlEditor != null)
		{
			typedViewModelHtmlEditor.CreateNewFileCallback = CreateEmptyFile;
		}
		else
		{
			DocumentTypeTextEditConnectionSettingsViewModel typedViewModelTextEditor = viewModel as DocumentTypeTextEditConnectionSettingsViewModel;
			if (typedViewModelTextEditor != null)
			{
				if (ViewModel.ConnectionTypeDescriptor.ConnectionType == DocumentConnectionType.ScriptSqlServer)
				{
					typedViewModelTextEditor.CreateNewFileCallback = CreateEmptyFile;
				}
			}
		}

		DocumentTypeTextRtfEditorConnectionSettingsViewModel typedViewModelTextRtfEditor = viewModel as DocumentTypeTextRtfEditorConnectionSettingsViewModel;
		if (typedViewModelTextRtfEditor != null)
		{
			typedViewModelTextRtfEditor.EditContentCallback = (rtfBytes) =>
			{
				// Bytes that decode to null become an empty string, so the dialog opens empty
				// rather than failing. The RTF is reduced to plain text for editing, so the RTF
				// returned afterwards is rebuilt from that text alone.
				string plainText = RtfHelper.ToText(StringUtils.FromBytes(rtfBytes) ?? string.Empty);
				ScriptEditorViewModel editor = new ScriptEditorViewModel(Engine) { Script = plainText };
				// Returning null on cancel tells the view model that nothing was edited.
				if (ViewLocator.ShowDialog(editor) != DialogResult.OK)
					return null;
				return StringUtils.ToBytes(RtfHelper.ToRtf(editor.Script));
			};
		}
	}
}
