/*
 * Hosts a file explorer view model inside an embedded view and ties it to session recording. Setup
 * starts recording and closes the view if that fails. Disconnect tears down the view model and
 * stops recording once, and Close then disposes both the view model and the view.
 */
using Avalonia.Threading;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Recorders;

namespace Client.Views.Embedded.Avalonia;

public class EmbeddedAvaloniaFileExplorerView : EmbeddedAvaloniaView<EmbeddedFileExplorerViewModel>, IRecordingView
{
	private bool closeRequestSent;

	/// <summary>
	/// The view model is built with the engine, the connection taken from the result, and the
	/// behaviors, then installed through InitializeViewModel.
	/// </summary>
	public EmbeddedAvaloniaFileExplorerView(ConnectionEngine engine, EmbeddedConnectionResult connectionResult, FileExplorerBehaviors behaviors) : base(engine, connectionResult.Connection, new EmbeddedFileExplorerViewModel())
	{
		this.ConnectionResult = connectionResult;
		this.InitializeViewModel(new EmbeddedFileExplorerViewModel(engine, connectionResult.Connection, behaviors));
	}

	/// <summary>
	/// The closeRequestSent flag makes the teardown run only on the first call, so any later call
	/// does nothing.
	/// </summary>
	public override void Disconnect()
	{
		if (!this.closeRequestSent)
		{
			// DisconnectAsync is run on the CynoNor thread before recording stops.
			Dispatcher.UIThread.Invoke(this.ViewModel.DisconnectAsync);
			RecorderManager.StopRecording(this);

			base.Disconnect();
		}

		this.closeRequestSent = true;
	}

	public override bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode openConnectionMode)
	{
		base.Setup(engine, connection, openConnectionMode);

		// If recording cannot start, the view closes itself and returns false so the caller does
		// not go on with a view that is not being recorded.
		if (!RecorderManager.StartRecording(this))
		{
			this.Close();
			return false;
		}

		return true;
	}

	public override void Close()
	{
		base.Close();
		this.ViewModel.Dispose();
		this.Dispose(true);
	}
}
