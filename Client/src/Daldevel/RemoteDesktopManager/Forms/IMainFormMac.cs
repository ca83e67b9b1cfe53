/*
 * Contract for the macOS main window. It combines the shared main form, connection source, form
 * and tab host contracts with window state, tab lookup, navigation toggles and persistence of
 * layout, options and tree state.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Notes;
using Daldevel.RemoteDesktopManager.Configuration;
using Daldevel.RemoteDesktopManager.Embedded;
using Daldevel.RemoteDesktopManager.ExternalTool;

namespace Daldevel.RemoteDesktopManager.Forms
{
	using AppKit;
	using Client;
	using Managers;

	public interface IMainFormMac : IMainForm, IConnectionSourceMac, IFormMac, ITabHost
	{
		NSMenu ConnectionContextMenu { get; }

		bool IsLocked { get; }

		SplitableTabContainerViewController SplitableTabContainerViewController { get; }

		Theme Theme { get; }

		bool UseSilentRefresh { get; set; }

		bool CanQuit();

		void FinalizeLoading();

		/// <summary>
		/// Returns the index of the tab that holds the given embedded container.
		/// </summary>
		int GetTabPageIndex(IEmbeddedContainerView container);

		void ReinitializeWindow();

		void ResetFirstLoadedConnections();

		void SaveLayout();

		void SaveOptions();

		void SaveTreeState();

		/// <summary>
		/// Selects the connection's node in the tree only, as the member name states; the interface
		/// itself specifies nothing beyond the connection argument.
		/// </summary>
		void SelectConnectionNodeOnly(Connection connection);

		void SetToolbarItemsVisibility();

		void ToggleDashboard();

		void ToggleNavigation();

		void UpdateDataSourceAndRepositoryLocation();

		void UpdateNavigationTabLocation();
	}
}
