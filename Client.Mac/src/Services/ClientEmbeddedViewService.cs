/*
 * Gives the service layer access to the application-wide embedded view state (the active MDI host,
 * the undocked container windows and the contextual actions), and passes close, open and update
 * requests straight to EmbeddedViewManager; it keeps no state of its own.
 */
using Client;
using Foundation;
using AppKit;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.Controls;
using Daldevel.RemoteDesktopManager;
using IMenuItem = Client.IToolStripMenuItem;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager.Services
{
	/// <summary>
	/// Every member forwards to the static EmbeddedViewManager, so setting ActiveMdiHost here
	/// changes it for the whole application.
	/// </summary>
	public class ClientEmbeddedViewService : IClientEmbeddedViewService
	{
		public Daldevel.RemoteDesktopManager.Forms.ISplitableForm ActiveMdiHost
		{
			get { return EmbeddedViewManager.ActiveMdiHost; }
			set { EmbeddedViewManager.ActiveMdiHost = value; }
		}

		public IEnumerable<UndockedContainerWindowController> ActiveUndockedContainers
		{
			get { return EmbeddedViewManager.UndockedWindows; }
		}

		public IEnumerable<IMenuItem> CurrentContextualActions
		{
			get
			{
				// Read from the manager on each access, so every caller sees the actions the
				// manager holds at that moment.
				return EmbeddedViewManager.CurrentContextualActions;			
			}
		}

		public string ServiceName
		{
			get { return "ClientEmbeddedViewService"; }
		}

		public void Close(Daldevel.RemoteDesktopManager.Managers.IFormConnectionContainer childForm)
		{
			EmbeddedViewManager.Close(childForm);
		}

		/// <summary>
		/// viewSize is passed through as the size for the new undocked container.
		/// </summary>
		public UndockedContainerWindowController OpenUndockedContainer(CGSize viewSize)
		{
			return EmbeddedViewManager.CreateUndockedContainerWindow(viewSize);
		}

		public void UpdateContainerWindow(NSWindow parentWindow, Daldevel.RemoteDesktopManager.Managers.IEmbeddedContainerView embeddedContainer)
		{
			// Neither argument is checked here, so any handling of null windows or containers is
			// left to EmbeddedViewManager.
			EmbeddedViewManager.UpdateContainerWindow(parentWindow, embeddedContainer);
		}
	}
}
