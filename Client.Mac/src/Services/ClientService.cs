/*
 * Lets shared client code query and drive the Mac main window. The alias makes
 * MainWindowController mean GlobalManager here, so the tree-view Can* methods read visibility and
 * enabled state from GlobalManager's Edit menu items. The matching actions either call the Edit
 * menu manager's clipboard methods or run the delete item's own action. Other members forward to
 * the search field, navigation view, embedded and context menus, and the shortcut table.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Services;
using Client;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager;
using IMenuItem = Client.IToolStripMenuItem;
using MainWindowController = Daldevel.RemoteDesktopManager.GlobalManager;

namespace Daldevel.RemoteDesktopManager.Services
{
  public class ClientService : NSObject, IClientService
    {
		public ClientService()
		{
		}

		#region IService Implementation

		public string ServiceName
		{
			get { return "ClientService"; }
		}

        #endregion

        #region TreeViewController

        /// <summary>
        /// Copy is allowed only when the Clipboard submenu is visible and enabled and its Copy item
        /// is visible; the answer is then the Copy item's Enabled flag, and a null menu manager
        /// gives false.
        /// </summary>
        public bool ConnectionTreeViewCanCopy()
        {
            if (MainWindowController.MainMenuManager != null )
            {
                if (MainWindowController.MainMenuManager.EditMenuManager != null )
                {
                    if (MainWindowController.MainMenuManager.EditMenuManager.MnuClipboard.Visible &&
                        MainWindowController.MainMenuManager.EditMenuManager.MnuClipboard.Enabled &&
                        MainWindowController.MainMenuManager.EditMenuManager.MnuClipboardCopy.Visible)
                    {
                        return MainWindowController.MainMenuManager.EditMenuManager.MnuClipboardCopy.Enabled;
                    }
                      
                }
                  
            }
              
            
            return false;
        }

        /// <summary>
        /// Delete needs no Clipboard submenu check: only the Delete Connection item's visibility
        /// gates its Enabled flag.
        /// </summary>
        public bool ConnectionTreeViewCanDelete()
        {
            if (MainWindowController.MainMenuManager != null)
            {
                if (MainWindowController.MainMenuManager.EditMenuManager != null )
                {
                    if (MainWindowController.MainMenuManager.EditMenuManager.MnuDeleteConnection.Visible)
                    {
                        return MainWindowController.MainMenuManager.EditMenuManager.MnuDeleteConnection.Enabled;
                    }
                      
                }
                  
            }
              

            return false;
        }

        /// <summary>
        /// Mirrors ConnectionTreeViewCanCopy with the Paste item; a visible, enabled Clipboard
        /// submenu with a hidden Paste item returns false.
        /// </summary>
        public bool ConnectionTreeViewCanPaste()
        {
            if (MainWindowController.MainMenuManager != null)
            {
                if (MainWindowController.MainMenuManager.EditMenuManager != null)
                {
                    if (MainWindowController.MainMenuManager.EditMenuManager.MnuClipboard.Visible &&
                       MainWindowController.MainMenuManager.EditMenuManager.MnuClipboard.Enabled &&
                       MainWindowController.MainMenuManager.EditMenuManager.MnuClipboardPaste.Visible)
                    {
                        return MainWindowController.MainMenuManager.EditMenuManager.MnuClipboardPaste.Enabled;
                    }
                      
                }
                  
            }
              
            return false;
        }

        /// <summary>
        /// Unlike the Can* checks, this dereferences MainMenuManager and EditMenuManager without
        /// null tests, so both must exist; the Copy item only has to be a Client.ToolStripMenuItem
        /// before ClipboardCopy runs.
        /// </summary>
        public void ConnectionTreeViewCopy()
        {
            var copyMenu = MainWindowController.MainMenuManager.EditMenuManager.MnuClipboardCopy as Client.ToolStripMenuItem;

            if (copyMenu != null )
            {
                MainWindowController.MainMenuManager.EditMenuManager.ClipboardCopy();
            }
                
        }

        public void ConnectionTreeViewDelete()
        {
            var deleteMenu = MainWindowController.MainMenuManager.EditMenuManager.MnuDeleteConnection as Client.ToolStripMenuItem;

            if (deleteMenu != null )
            {
                // The item's own action runs with this service as sender, rather than an Edit menu
                // manager method as for copy and paste.
                deleteMenu.PerformAction(this);
            }
               
        }

        public void ConnectionTreeViewPaste()
        {
            // The presence test uses the Paste item before calling
            // ClipboardPaste.
            var pasteMenu = MainWindowController.MainMenuManager.EditMenuManager.MnuClipboardPaste as Client.ToolStripMenuItem;

            if (pasteMenu != null)
            {
                MainWindowController.MainMenuManager.EditMenuManager.ClipboardPaste();
            }
               
        }

		/// <summary>
		/// Calls the Create Workspace command handler directly with the caller's sender and
		/// EventArgs.Empty; the item, its Command and its Handler are each null-checked, but
		/// MainMenuManager is not.
		/// </summary>
		public void CreateNewWorkspace(NSObject sender)
		{
            if (MainWindowController.MainMenuManager.MnuWorkspacesCreate != null)
            {
                if (MainWindowController.MainMenuManager.MnuWorkspacesCreate.Command != null)
                {
                    if (MainWindowController.MainMenuManager.MnuWorkspacesCreate.Command.Handler != null)
                        MainWindowController.MainMenuManager.MnuWorkspacesCreate.Command.Handler(sender, EventArgs.Empty);
                }
            }
		}		

		public bool IsMainWindow(NSWindow window)
		{
			if (window == null) { return false; }

			// The global:: prefix is needed because MainWindowController is aliased to
			// GlobalManager in this file; this names the window type nested in the real controller
			// class.
			return (window is global::RemoteDesktopManager.MainWindowController.MainWindow);
		}

		public bool IsMainWindowController(NSWindowController controller)
		{
			if (controller == null) { return false; }

			return (controller is global::RemoteDesktopManager.MainWindowController);
        }

		public void FocusSearchField()
		{
			if (MainWindowController.SearchField != null)
			{
				MainWindowController.SearchField.Focus();
			}
		}

		public void ReloadNavigationView()
		{
			DecoratorManager.NavBarControlDecorator.NavigationViewController.ReloadViews();
		}

		public IMenuItem[] GetEmbeddedMenuItems()
		{
			return MainWindowController.EmbeddedMenuManager.Menus;
		}

		public void SetEmbeddedMenuControlStates()
		{
			MainWindowController.EmbeddedMenuManager.SetControlStates();
		}

		public void ExecuteEnterContextMenuAction()
		{
			// Context menu states are refreshed first so Enabled and Hidden below reflect the
			// current state.
			MainWindowController.ContextMenuManager.SetControlStates();
			// Picks the first shortcut whose key is Return with none of Shift, Control, Option or
			// Command in its mask; a Command+Return shortcut has the Command bit set and is
			// skipped.
			var menu = ShortcutManager.Shortcuts.FirstOrDefault(c => c.KeyEquivalent == "\r" && ((long) c.ModifierMask & (long) (NSEventModifierMask.ShiftKeyMask | NSEventModifierMask.ControlKeyMask | NSEventModifierMask.AlternateKeyMask | NSEventModifierMask.CommandKeyMask)) == 0)?.GetMenuItem();
			if (menu != null && menu.Enabled && !menu.Hidden)
			{
				// Sends the menu item's action selector to its target, passing the item as
				// argument, with zero delay.
				menu.Target.PerformSelector(menu.Action, menu, 0);
			}

		}


		#endregion
	}
}
