/*
 * Contract for an undocked container that can close, collapse, expand, load a saved placement and
 * toggle its display modes.
 */
using Client;
using Daldevel.RemoteConnections;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public interface IUndockedContainer
	{
		void Close();
		void Collapse();
		void Expand();
		/// <summary>
		/// Returns a bool reporting whether the placement with the given identifier was loaded.
		/// </summary>
		bool LoadPlacement(string placementID);
		void Toggle();
		void ToggleEmbedded();
		void ToggleFullScreen();
	}
}
