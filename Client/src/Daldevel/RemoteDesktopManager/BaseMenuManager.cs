/*
 * Base class for menu managers: subclasses supply the Menus list and InternalSetControlStates.
 * SetControlStates runs that refresh through ThreadManager.Invoke and passes any exception to
 * ErrorManager. Menu and toolbar validation copy the state of the matching menu entry onto the
 * native item, and answer true when nothing applies.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public abstract class BaseMenuManager : NSObject, IMenuManager, IBaseMenuManager, IToolStripMenuItemContainer
	{
		public abstract IToolStripMenuItem[] Menus { get; }

		protected abstract void InternalSetControlStates();

		/// <summary>
		/// Exported as the emptySelector: action, so a native item can target this object and do
		/// nothing; the overload below is the event-handler form.
		/// </summary>
		[Export("emptySelector:")]
		public void emptySelector(NSObject sender)
		{
		}
		
		public void emptySelector(object sender, EventArgs e)
		{
		}

		public NSObject ToNSObject()
		{
			return this;
		}

		public void SetControlStates()
		{
			ThreadManager.Invoke(delegate
			{
				try
				{
					InternalSetControlStates();
				}
				catch (Exception ex)
				{
					ErrorManager.HandleError(ex);
				}
			}, false, false);
		}

		public virtual bool ValidateMenuItem(ToolStripMenuItem item)
		{
			if (item != null)
			{
				// Matching is by Name; with no match, true keeps the native item enabled.
				var menu = Extensions.Find(Menus, item.Name);
				if (menu != null)
				{
					item.Checked = menu.Checked;
					return menu.Enabled;
				}
			}

			return true;
		}

		public virtual bool ValidateToolbarItem(NSToolbarItem item, ToolStripMenuItem toolStripItem)
		{
			if (item != null)
			{
				item.Enabled = toolStripItem.Enabled;
				item.View.Hidden = !toolStripItem.Visible;
				return item.Enabled;
			}

			return true;
		}
	}
}
