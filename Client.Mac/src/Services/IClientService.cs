using AppKit;
using Foundation;
using IMenuItem = Client.IToolStripMenuItem;

namespace Daldevel.RemoteDesktopManager.Services
{
	/// <summary>
	/// What the shared code asks of the macOS main window: the tree's clipboard actions, the
	/// embedded menus and the search field.
	/// </summary>
	public interface IClientService : IService
	{
		bool ConnectionTreeViewCanCopy();

		bool ConnectionTreeViewCanDelete();

		bool ConnectionTreeViewCanPaste();

		void ConnectionTreeViewCopy();

		void ConnectionTreeViewDelete();

		void ConnectionTreeViewPaste();

		void CreateNewWorkspace(NSObject sender);

		void ExecuteEnterContextMenuAction();

		void FocusSearchField();

		IMenuItem[] GetEmbeddedMenuItems();

		bool IsMainWindow(NSWindow window);

		bool IsMainWindowController(NSWindowController controller);

		void ReloadNavigationView();

		void SetEmbeddedMenuControlStates();
	}
}
