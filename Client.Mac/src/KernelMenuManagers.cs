using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The front end's menu managers, read as Kernel.MainMenuManager and so on. The core's Kernel
	/// cannot name these front-end types, so they are static extension members; GlobalManager holds
	/// the instances it creates in InitialiseMainMenu.
	/// </summary>
	internal static class KernelMenuManagers
	{
		extension(Kernel)
		{
			public static MainMenuManager MainMenuManager => GlobalManager.MainMenuManager;

			public static SessionMenuManager ContextMenuManager => GlobalManager.ContextMenuManager;

			public static EmbeddedMenuManager EmbeddedMenuManager => GlobalManager.EmbeddedMenuManager;
		}
	}

	/// <summary>
	/// The GTK views read the same instances as UIManager.MainMenuManager and UIManager.EmbeddedMenuManager.
	/// </summary>
	internal static class UIManagerMenuManagers
	{
		extension(UIManager)
		{
			public static MainMenuManager MainMenuManager => GlobalManager.MainMenuManager;

			public static EmbeddedMenuManager EmbeddedMenuManager => GlobalManager.EmbeddedMenuManager;
		}
	}
}
