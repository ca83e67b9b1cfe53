using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using IMenuItem = Client.IToolStripMenuItem;

namespace Daldevel.RemoteDesktopManager.Services
{
	/// <summary>
	/// The macOS containers of embedded sessions: the tab host in use and the undocked windows.
	/// </summary>
	public interface IClientEmbeddedViewService : IService
	{
		ISplitableForm ActiveMdiHost { get; }

		IEnumerable<UndockedContainerWindowController> ActiveUndockedContainers { get; }

		IEnumerable<IMenuItem> CurrentContextualActions { get; }

		void Close(IFormConnectionContainer childForm);

		UndockedContainerWindowController OpenUndockedContainer(CGSize viewSize);

		void UpdateContainerWindow(NSWindow parentWindow, IEmbeddedContainerView embeddedContainer);
	}
}
