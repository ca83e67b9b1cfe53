/*
 * Connects the standard macOS Edit and Find actions in a connection tree view to the app's edit
 * menu manager and filter toolbar item. RespondsToSelector answers yes for copy:, delete: and
 * paste: only while the matching edit menu items are visible and enabled. AppKit uses that answer
 * to decide whether the view can take those actions. Each exported action checks the same
 * condition again before it hands off.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ConnectionTreeView")]
    public class ConnectionTreeView : BaseView
	{
        public ConnectionTreeView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ConnectionTreeView (NSCoder coder) : base (coder)
		{
		}


        /// <summary>
        /// The three clipboard and delete selectors get an answer from the menu state alone and
        /// never reach the base class; any other selector, or a null one, falls through to the
        /// base.
        /// </summary>
        public override bool RespondsToSelector (Selector sel)
		{
		    if (sel != null)
		    {
		        switch(sel.Name)
		        {
		            case "copy:":
                    {
		                return HasCopy();
		            }
		            case "delete:":
                    {
		                return HasDelete();
		            }
		            case "paste:":
                    {
		                return HasPaste();
		            }
		        }
		    }

		    return base.RespondsToSelector(sel);
		}

        private bool HasCopy()
        {
            // The null-conditional check also covers a missing MainMenuManager. Copy needs both
            // the parent Clipboard menu and its Copy item to be visible and enabled.
            return (Kernel.MainMenuManager?.EditMenuManager != null
				&& Kernel.MainMenuManager.EditMenuManager.MnuClipboard.Visible 
				&& Kernel.MainMenuManager.EditMenuManager.MnuClipboard.Enabled
				&& Kernel.MainMenuManager.EditMenuManager.MnuClipboardCopy.Visible
				&& Kernel.MainMenuManager.EditMenuManager.MnuClipboardCopy.Enabled);
        }

        private bool HasDelete()
        {
            // Delete depends only on its own menu item, not on the Clipboard parent.
            return (Kernel.MainMenuManager?.EditMenuManager != null 
				&& Kernel.MainMenuManager.EditMenuManager.MnuDeleteConnection.Visible
				&& Kernel.MainMenuManager.EditMenuManager.MnuDeleteConnection.Enabled);
        }

        private bool HasPaste()
        {
            return (Kernel.MainMenuManager?.EditMenuManager != null
				&& Kernel.MainMenuManager.EditMenuManager.MnuClipboard.Visible 
				&& Kernel.MainMenuManager.EditMenuManager.MnuClipboard.Enabled
				&& Kernel.MainMenuManager.EditMenuManager.MnuClipboardPaste.Visible
				&& Kernel.MainMenuManager.EditMenuManager.MnuClipboardPaste.Enabled);
        }

        private void DoCopy()
        {
            if (Kernel.MainMenuManager.EditMenuManager.MnuClipboardCopy is ToolStripMenuItem)
            {
                Kernel.MainMenuManager.EditMenuManager.ClipboardCopy();
            }
        }

        private void DoDelete()
        {
            if (Kernel.MainMenuManager.EditMenuManager.MnuDeleteConnection is ToolStripMenuItem mnu)
            {
                // Triggers the menu item's action and passes this view as the source.
                mnu.PerformAction(this);
            }
		}

        private void DoPaste()
        {
            if (Kernel.MainMenuManager.EditMenuManager.MnuClipboardCopy is ToolStripMenuItem)
            {
                Kernel.MainMenuManager.EditMenuManager.ClipboardPaste();
            }
        }

        [Export ("copy:")]
        private void Copy(NSObject sender)
        {
            // If the condition no longer holds when the action arrives, nothing happens.
            if (HasCopy())
            {
                DoCopy();
            }
        }

        [Export ("delete:")]
        private void Delete(NSObject sender)
        {
            if (HasDelete())
            {
                DoDelete();
            }
        }

        private void FocusFilter()
        {
            if (UIManager.FilterToolbarItem != null)
            {
				UIManager.FilterToolbarItem.Focus();
            }
        }

        [Export ("paste:")]
        private void Paste(NSObject sender)
        {
            if (HasPaste())
            {
                DoPaste();
            }
        }

        [Export ("performFindPanelAction:")]
        private void ctv_actionToolbarFilter(NSObject sender)
        {
            NSMenuItem mnuItem = sender as NSMenuItem;
			// AppKit sends performFindPanelAction: for several Find menu items and tells them
			// apart by tag; tag 1 is "show find panel". Senders that are not menu items are
			// ignored.
			if (mnuItem == null || mnuItem.Tag != 1)
            {
                return;
            }

            FocusFilter();
        }

		private void ToolbarSearch_AccessibilityNextGroup ()
		{
		}
	}
}
