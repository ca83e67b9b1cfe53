/*
 * Embeds a group settings view model in a GTK panel through an Avalonia widget, and it also reacts
 * to option changes from the hosting editor. The constructor lays out and shows the widget, gives
 * the view model a password complexity lookup, and attaches a connection string editor only for
 * database groups. It then loads the connection. That editor resolves the stored string, splits it
 * into the fields of a prompt dialog, and returns the rebuilt string and settings, or null on
 * cancel or error.
 */
using Client.Interfaces;
using Client.Services;
using Client.Utils;
using Client.Views.Connections.ConnectionSettings;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Dialog.Dialogs;

namespace Client.Views.Connections.GroupSettings;

/// <summary>
/// Unified view for all group type settings using Avalonia ViewModels
/// </summary>
public sealed class GroupSettingsAvaloniaView<TViewModel> : BaseConnectionSettingsView, IOptionChangeAware
	where TViewModel : BaseGroupConnectionSettingsViewModel
{
	private readonly AvaloniaWidget<TViewModel> avaloniaWidget;

	public GroupSettingsAvaloniaView(ConnectionEngine engine, Connection connection, TViewModel viewModel, ConnectionEditMode connectionEditMode = ConnectionEditMode.EditMode) : base(engine, connection, connectionEditMode)
	{
		Hexpand = true;
		HexpandSet = true;
		Vexpand = true;
		VexpandSet = true;
		Expand = true;
		// Unlike the fill alignment in the other settings views, this keeps the group content at
		// the top of the available space.
		Valign = Align.Start;

		avaloniaWidget = new AvaloniaWidget<TViewModel>(engine, viewModel);
		avaloniaWidget.Hexpand = true;
		avaloniaWidget.HexpandSet = true;
		avaloniaWidget.Vexpand = true;
		avaloniaWidget.VexpandSet = true;
		avaloniaWidget.Expand = true;
		avaloniaWidget.Valign = Align.Start;

		Add(avaloniaWidget);
		ShowAll();

		// The complexity id is read from the connection each time the view model calls this, not
		// once at construction.
		viewModel.GetPasswordComplexity = () => PasswordComplexityManager.GetPasswordComplexity(this.Engine, this.Connection.Security.PasswordComplexityId);

		SetupPlatformCallbacks(viewModel);

		viewModel.LoadConnectionInControls(engine, connection);
	}

	public TViewModel ViewModel => avaloniaWidget.ViewModel;
  /// <summary>
  /// Only a CredentialSourceMode value for "CredentialConnectionID" is handled. Any nonzero mode
  /// turns on the credential repository, and control states are recomputed so the UI follows.
  /// </summary>
  public void OptionChanged(string optionName, object option)
  {
    if (optionName == "CredentialConnectionID" && option is CredentialSourceMode credentialSourceMode)
    {
      ViewModel.UseCredentialRepository = credentialSourceMode != 0;
      ViewModel.SetControlStates();
    }
  }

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

	private void SetupPlatformCallbacks(TViewModel viewModel)
	{
		// Other group view models get no connection string editor.
		if (viewModel is not DatabaseGroupSettingsViewModel databaseVm)
			return;

		databaseVm.EditConnectionStringCallback = (dataSourceType, dataProviderType, connectionString, advancedParams) =>
		{
			try
			{
				// Credential repository username mode resolves against the user engine. Every
				// other mode uses the shared engine.
				ConnectionEngine connectionEngine = databaseVm.SelectedConnectionStringMode == ConnectionStringMode.CredentialRepositoryUsername
					? Engine.UserEngine
					: Engine.SharedEngine;

				// The audit entry is written before the dialog opens, so a reveal is logged even
				// if the user cancels.
				databaseVm.AddAuditEntry(MsgResources.ConnectionStringWasRevealed);

				connectionString = ActionManager.ResolvePassword(connectionEngine, connectionString);
				ConnectionStringPromptViewModel connectionStringPromptViewModel = new ConnectionStringPromptViewModel();
				connectionStringPromptViewModel.CurrentDataSourceType = dataSourceType;
				connectionStringPromptViewModel.CurrentDataProvider = dataProviderType;

				string? integratedSecurity = ConnectionStringManager.GetParamValueFromConnectionString(connectionString, ConnectionStringConsts.IntegratedSecurityParamNames);
				string? timeout = ConnectionStringManager.GetParamValueFromConnectionString(connectionString, ConnectionStringConsts.ConnectionTimeOutParamNames);
				string? attachDatabaseFilename = ConnectionStringManager.GetParamValueFromConnectionString(connectionString, ConnectionStringConsts.AttachDatabaseParamNames);
				string? port = ConnectionStringManager.GetParamValueFromConnectionString(connectionString, ConnectionStringConsts.PortParamNames);
				connectionStringPromptViewModel.Host = ConnectionStringManager.GetParamValueFromConnectionString(connectionString, ConnectionStringConsts.HostParamNames);
				connectionStringPromptViewModel.Username = ConnectionStringManager.GetParamValueFromConnectionString(connectionString, ConnectionStringConsts.UserIdParamNames);
				connectionStringPromptViewModel.Password = ConnectionStringManager.GetParamValueFromConnectionString(connectionString, ConnectionStringConsts.PasswordParamNames);
				connectionStringPromptViewModel.AdvancedParametersString = advancedParams;

				string? databaseName = ConnectionStringManager.GetParamValueFromConnectionString(connectionString, ConnectionStringConsts.DatabaseNameParamNames);
				// The database name goes to a different prompt field for SQL Server and for MySQL.
				// For any other source type it is not shown.
				if (dataSourceType == ConnectionStringDataSourceType.MicrosoftSqlServer)
				{
					connectionStringPromptViewModel.Database = databaseName;
				}
				else if (dataSourceType == ConnectionStringDataSourceType.MySql)
				{
					connectionStringPromptViewModel.MySqlDatabase = databaseName;
				}

				connectionStringPromptViewModel.CurrentSQLFilePath = ConnectionStringManager.GetParamValueFromConnectionString(connectionString, ConnectionStringConsts.AttachDatabaseParamNames);

				// A port that is not a number, such as "abc", throws here and ends in the catch
				// below, which shows the invalid connection string message.
				if (!string.IsNullOrEmpty(port))
				{
					connectionStringPromptViewModel.Port = Convert.ToDecimal(port);
				}

				// The MDF file type is chosen only when SQL Server has an attach filename. Every
				// other case, including MySQL with that parameter, counts as a database server.
				if (!string.IsNullOrEmpty(attachDatabaseFilename) && dataSourceType == ConnectionStringDataSourceType.MicrosoftSqlServer)
				{
					connectionStringPromptViewModel.CurrentDatabaseType = ConnectionDatabaseType.MDFFile;
				}
				else
				{
					connectionStringPromptViewModel.CurrentDatabaseType = ConnectionDatabaseType.DbServer;
				}

				// Any nonempty value other than "False" or "no" (in any case) turns on integrated security, so "SSPI" or
				// "true" both count; otherwise the credential type keeps its default.
				if (!string.IsNullOrEmpty(integratedSecurity) && !string.Equals(integratedSecurity, bool.FalseString, StringComparison.OrdinalIgnoreCase) && !string.Equals(integratedSecurity, "no", StringComparison.OrdinalIgnoreCase))
				{
					connectionStringPromptViewModel.CurrentCredentialType = CredentialConnectionType.IntegratedSecurity;
				}

				if (!string.IsNullOrEmpty(timeout))
				{
					// A timeout that is not an integer throws and goes to the catch, just as a bad
					// port does.
					connectionStringPromptViewModel.ConnectionTimeOut = Convert.ToInt32(timeout);
				}

				// Null means cancel. The caller gets no new string and no new settings.
				if (ViewLocator.ShowDialog(connectionStringPromptViewModel) != DialogResult.OK)
				{
					return null;
				}

				return (connectionStringPromptViewModel.ConnectionString, connectionStringPromptViewModel.CurrentDataSourceType, connectionStringPromptViewModel.CurrentDataProvider, connectionStringPromptViewModel.AdvancedParametersString);
			}
			catch
			{
				UIManager.ShowErrorMessage(MsgResources.InvalidConnectionString);
				return null;
			}
		};
	}
}
