/*
 * Contract for a menu manager that exposes menus and updates control states.
 */
using Client;

using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	public interface IMenuManager : IBaseMenuManager
	{
		IToolStripMenuItem[] Menus { get; }

		void SetControlStates();
	}
}
