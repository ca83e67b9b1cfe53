/*
 * Contract for an embedded menu manager that exposes its menus and updates their control states.
 */
using Client;

using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	public interface IEmbeddedMenuManager : IBaseMenuManager
	{
		IToolStripMenuItem[] Menus { get; }
		void SetControlStates();
	}
}
