/*
 * Base window that routes tab navigation and menu validation to its SplitableTabContainer. The tab
 * selectors count as handled only while no sheet is attached, a container is set and its active
 * tab container allows changing tabs. Menu items whose action ShortcutManager supports are always
 * enabled. All other menu items are validated by the Objective-C superclass when it implements
 * validateMenuItem:, and are disabled when it does not.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using Daldevel.Messaging;

namespace Client
{
	public abstract class TabWindow : BaseWindow
	{
		#region Properties
		
		public SplitableTabContainerViewController SplitableTabContainer { get; set; }
	    
	    #endregion
		#region Constructors

	    public TabWindow() 
	    {}

		// Called when created from unmanaged code
		public TabWindow (IntPtr handle) : base (handle)
		{
		}

		public TabWindow(NSObjectFlag t) :base(t)
		{ }

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public TabWindow (NSCoder coder) : base (coder)
		{

		}

		public TabWindow(CGRect contentRect, NSWindowStyle style, NSBackingStore bufferingType, bool deferCreation) : base(contentRect, style, bufferingType, deferCreation)
		{}

	    #endregion

		#region overrides

		public override bool RespondsToSelector (ObjCRuntime.Selector sel)
		{
			if (sel != null)
			{
				switch (sel.Name)
				{
					case "selectNextTab:":
					case "selectPreviousTab:":
						// Reporting false hides these actions from AppKit. This keeps tab
						// switching unavailable while a sheet is open or while the active
						// container refuses to change tabs.
						return AttachedSheet == null && SplitableTabContainer != null && SplitableTabContainer.ActiveTabContainer.CanChangeTabs();
				}
			}

			return base.RespondsToSelector(sel);
		}
		
		[Export("selectNextTab:")]
		public override void SelectNextTab(NSObject sender)
		{
			// Without a container, the action does nothing.
			if (SplitableTabContainer != null)
			{
				SplitableTabContainer.ActiveTabContainer.SelectNextTab();
			}
		}

		[Export("selectPreviousTab:")]
		public override void SelectPreviousTab(NSObject sender)
		{
			if (SplitableTabContainer != null)
			{
				SplitableTabContainer.ActiveTabContainer.SelectPreviousTab();
			}
		}

		
		[Export("validateMenuItem:")]
		public override bool ValidateMenuItem(NSMenuItem menuItem)
		{
			if (ShortcutManager.IsSupportedAction(menuItem.Action.Name))
				return true;

			var selector = new ObjCRuntime.Selector("validateMenuItem:");
			// This asks the superclass object whether its instances implement validateMenuItem:.
			// Only then is the message sent to super, so an unimplemented selector is never sent.
			if (Messaging.bool_objc_msgSend_IntPtr(this.Superclass.Handle, new ObjCRuntime.Selector("instancesRespondToSelector:").Handle, selector.Handle))
				return Messaging.bool_objc_msgSendSuper_IntPtr(base.SuperHandle, selector.Handle, menuItem.Handle);

			return false;
		}

		#endregion

	}
}
