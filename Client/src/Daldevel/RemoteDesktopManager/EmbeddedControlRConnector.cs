/*
 * Opens an embedded ControlR session view for a connection, picking the kind of view from the
 * connection's mode. When the mode is Ask, the user chooses one in a dialog, and cancelling stops
 * the connection. RemoteControl, Terminal and FileSystem get an Avalonia session viewer built from
 * validated viewer options. Dashboard gets an Avalonia dashboard backed by an API client. Every
 * other mode falls through to a web view controller.
 */
using System;
using System.Diagnostics;
using Client;
using Client.Views.Embedded;
using ControlR.Libraries.Viewer.Common.Options;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager;

[ConnectorForConnectionTypeDescriptor(typeof(ControlRConnectionTypeDescriptor), false)]
public class EmbeddedControlRConnector : EmbeddedConnector
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ConnectionEngine epm;

	/// <summary>
	/// Returns null, so no frame is shown, when the connection is missing, when the prompt is
	/// cancelled or when validation fails.
	/// </summary>
	protected override IEmbeddedView? CreateFrame(EmbeddedConnectionResult result)
	{
		if (result.Connection is null)
		{
			return null;
		}
		Daldevel.RemoteDesktopManager.Business.Connection connection = result.Connection;
		ControlRConnectionMode controlRConnectionMode = connection.ControlR.Mode;
		if (controlRConnectionMode == ControlRConnectionMode.Ask)
		{
			controlRConnectionMode = PromptForMode();
			// PromptForMode returns Ask only on cancel, so Ask here means the user backed out.
			if (controlRConnectionMode == ControlRConnectionMode.Ask)
			{
				return null;
			}
		}
		if (controlRConnectionMode is ControlRConnectionMode.RemoteControl or ControlRConnectionMode.Terminal or ControlRConnectionMode.FileSystem)
		{
			return CreateViewerFrame(connection, result, controlRConnectionMode);
		}
		if (controlRConnectionMode == ControlRConnectionMode.Dashboard)
		{
			return CreateDashboardFrame(connection, result);
		}
		// Reached for any mode not handled above, including whatever the prompt's remaining
		// choices cast to.
		EmbeddedControlRWebViewController embeddedControlRWebViewController = new EmbeddedControlRWebViewController(base.Engine, result, controlRConnectionMode);
		return embeddedControlRWebViewController;
	}

	/// <summary>
	/// Checks in order that the host parses as an absolute URI, that the device id parses as a GUID
	/// and that the token is non-empty. The first failure shows its error message and returns null,
	/// so the user sees at most one error.
	/// </summary>
	private static ControlrViewerOptions? BuildViewerOptions(Daldevel.RemoteDesktopManager.Business.Connection connection)
	{
		string? host = connection.ControlR.Host;
		string? text = connection.ControlR.DeviceID;
		string? personalAccessToken = connection.ControlR.PersonalAccessToken;
		Uri uri;
		if (string.IsNullOrEmpty(host) || !Uri.TryCreate(host, UriKind.Absolute, out uri))
		{
			UIManager.ShowErrorMessage(MsgResources.TheHostRequiresAValidHttpOrHttpsUrl);
			return null;
		}
		if (string.IsNullOrEmpty(text) || !Guid.TryParse(text, out var result))
		{
			UIManager.ShowErrorMessage(MsgResources.TheDeviceIDMustBeAValidGUID);
			return null;
		}
		if (string.IsNullOrEmpty(personalAccessToken))
		{
			UIManager.ShowErrorMessage(MsgResources.APersonalAccessTokenIsRequired);
			return null;
		}
		ControlrViewerOptions controlrViewerOptions = new ControlrViewerOptions();
		controlrViewerOptions.BaseUrl = uri;
		controlrViewerOptions.DeviceId = result;
		controlrViewerOptions.PersonalAccessToken = personalAccessToken;
		return controlrViewerOptions;
	}

	/// <summary>
	/// Needs only the host and the token. The device id is not read, so an empty or malformed one
	/// does not block the dashboard.
	/// </summary>
	private IEmbeddedView? CreateDashboardFrame(Daldevel.RemoteDesktopManager.Business.Connection connection, EmbeddedConnectionResult result)
	{
		string? host = connection.ControlR.Host;
		string? personalAccessToken = connection.ControlR.PersonalAccessToken;
		Uri uri;
		if (string.IsNullOrEmpty(host) || !Uri.TryCreate(host, UriKind.Absolute, out uri))
		{
			UIManager.ShowErrorMessage(MsgResources.TheHostRequiresAValidHttpOrHttpsUrl);
			return null;
		}
		if (string.IsNullOrEmpty(personalAccessToken))
		{
			UIManager.ShowErrorMessage(MsgResources.APersonalAccessTokenIsRequired);
			return null;
		}
		ControlRApiClient apiClient = new ControlRApiClient(uri, personalAccessToken);
		ControlRDashboardViewModel viewModel = new ControlRDashboardViewModel(apiClient);
		return new EmbeddedAvaloniaViewController<ControlRDashboardViewModel>(base.Engine, result, result.Connection, viewModel);
	}

	private IEmbeddedView? CreateViewerFrame(Daldevel.RemoteDesktopManager.Business.Connection connection, EmbeddedConnectionResult result, ControlRConnectionMode mode)
	{
		CredentialResolveParameters parameters = new CredentialResolveParameters(connection);
		// Credentials are prepared on the connection before BuildViewerOptions reads its ControlR
		// host, device id and token.
		SessionToolManager.PrepareCredentials(base.Engine, connection, parameters);
		ControlrViewerOptions controlrViewerOptions = BuildViewerOptions(connection);
		if (controlrViewerOptions is null)
		{
			return null;
		}
		ControlRSessionViewModel viewModel = new ControlRSessionViewModel(controlrViewerOptions, mode);
		return new EmbeddedAvaloniaViewController<ControlRSessionViewModel>(base.Engine, result, result.Connection, viewModel);
	}

	private ControlRConnectionMode PromptForMode()
	{
		// Each item's id is later cast straight to ControlRConnectionMode, so every id must equal
		// the value of the mode it labels.
		ChoiceItemViewModel[] items = new ChoiceItemViewModel[6]
		{
			new ChoiceItemViewModel(0, UIResources.lblOverview),
			new ChoiceItemViewModel(1, UIResources.lblRemoteAccess),
			new ChoiceItemViewModel(2, UIResources.lblRemoteControl),
			new ChoiceItemViewModel(3, UIResources.lblTerminal),
			new ChoiceItemViewModel(4, UIResources.lblFileSystem),
			new ChoiceItemViewModel(6, UIResources.lblDashboard)
		};
		ChoicePromptParameters parameters = new ChoicePromptParameters(base.Engine, MsgResources.SelectYourConnectionMode, "ControlR", items)
		{
			ShowCancelButton = true
		};
		ChoicePromptViewModel viewModel = new ChoicePromptViewModel(parameters);
		// Any result other than OK, including the cancel button, is reported as Ask.
		if (ViewLocator.ShowDialog(viewModel) != System.Windows.Forms.DialogResult.OK)
		{
			return ControlRConnectionMode.Ask;
		}
		return (ControlRConnectionMode)viewModel.Choice;
	}
}
