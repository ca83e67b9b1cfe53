/*
 * Contract for a disposable embedded connection view. Setup takes a connection and an open mode,
 * and Connect, Reconnect, Disconnecting, Close and Terminate drive the session afterwards. The
 * view also reports its connection, result, contextual actions, container, view and close status.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Managers
{
	using Client;
	using System.Collections.Generic;

	public interface IEmbeddedView : System.IDisposable, IBaseEmbeddedView, IToolStripMenuItemContainer
	{
		bool CanClose { get; }

		Connection Connection { get; }

		EmbeddedConnectionResult ConnectionResult { get; }

		IEnumerable<IToolStripMenuItem> ContextualActions { get; }

		IFormConnectionContainer EmbeddedContainer { get; set; }

		string Text { get; set; }

		void Close();

		bool Connect();

		void Disconnecting();

		void Reconnect();

		void SaveOptions();

		void SetControlStates();

		/// <summary>
		/// Both Setup and Connect return a bool to report their result to the caller.
		/// </summary>
		bool Setup(Connection connection, OpenConnectionMode openConnectionMode);

		void Terminate();

		bool IsSSHTerminal { get; }

		BaseView View { get; }

		void FocusContent();

		bool Release();
	}
}
