/*
 * A collection view item that holds a menu item, exposed to key-value observation under
 * "menuItem", and presents the view typed as ActionPanelShrunkItemView. When its button action
 * fires, the click is forwarded to the menu item's own target and selector.
 */
using System;
using Foundation;
using AppKit;
using ObjCRuntime;
namespace Daldevel.RemoteDesktopManager
{
	
	[Register ("ActionPanelShrunkItemViewController")]
	public class ActionPanelShrunkItemViewController : NSCollectionViewItem
	{
		Client.ToolStripMenuItem menuItem;
		
		public ActionPanelShrunkItemViewController (NativeHandle handle) : base (handle)
		{
		}
		[Export ("initWithCoder:")]
		public ActionPanelShrunkItemViewController (NSCoder coder) : base (coder)
		{
		}
		public ActionPanelShrunkItemViewController () : base ("ActionPanelShrunkItemView", NSBundle.MainBundle)
		{
		}
		[Export ("menuItem")]
		public Client.ToolStripMenuItem MenuItem {
			get { return this.menuItem; }
			set { WillChangeValue ("menuItem");
				this.menuItem = value;
				DidChangeValue ("menuItem"); }
		}

		public new Daldevel.RemoteDesktopManager.ActionPanelShrunkItemView View {
			get { return (ActionPanelShrunkItemView) base.View; }
		}
		[Action ("ActionButtonClicked:")]
		void ActionButtonClicked (Foundation.NSObject sender) {
			// The menu item itself is passed as the selector's argument with no delay, so MenuItem
			// must be set before any click, or this line throws.
			MenuItem.Target.PerformSelector(MenuItem.Action, MenuItem, 0);
		}
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
