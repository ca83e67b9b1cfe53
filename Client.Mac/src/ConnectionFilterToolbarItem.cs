/*
 * Puts the connection filter view controller's search field into the main toolbar as a resizable
 * toolbar item. The controller's view is wrapped in a container view so that the item can stretch
 * between its size limits. Enabled state and focus are forwarded to the controller. AppKit asks
 * the item to validate itself, and it turns itself off whenever the lock service reports the
 * application as locked.
 */
using System;
using AppKit;
using CoreGraphics;
using Client;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    public class ConnectionFilterToolbarItem : NSToolbarItem
    {
        /// <summary>
        /// Built once from the command's handler method name with "WithSender:" appended, and
        /// returned as the item's Action.
        /// </summary>
        static readonly Selector actionSelector;

        static readonly Command upCommand = new Command { Target = GlobalManager.MainMenuManager, Handler = GlobalManager.MainMenuManager.emptySelector };

        ConnectionFilterViewController viewController;

        static ConnectionFilterToolbarItem()
        {
            actionSelector = new Selector(upCommand.Handler.Method.Name + "WithSender:");
        }

        public ConnectionFilterToolbarItem(string itemIdentifier, ConnectionFilterViewController controller)
            : base(itemIdentifier)
        {
            viewController = controller;

            // The wrapper starts at the controller view's frame size. The controller view is
            // pinned at its origin and autoresizes, so it fills whatever width the toolbar gives
            // the item.
            var view = new NSView(controller.View.Frame);
            view.AddSubview(controller.View);

            controller.View.SetFrameOrigin(CGPoint.Empty);
            controller.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            View = view;

            // Width may vary from 140 to 240 points, while the height stays fixed at 22.
            MinSize = new CGSize(140, 22);
            MaxSize = new CGSize(240, 22);
        }

        /// <summary>
        /// The item is its own target, so AppKit sends the validateToolbarItem: message below to
        /// this instance.
        /// </summary>
        public override NSObject Target => this;

        public override Selector Action => actionSelector;

        public override bool Enabled
        {
            get
            {
                // This dereferences the controller without the null check that Focus uses, so the
                // item needs a controller passed in at construction.
                return viewController.Enabled;
            }
            set
            {
                viewController.Enabled = value;
            }
        }

        public void Focus()
        {
            if (viewController != null)
            {
                viewController.Focus();
            }
        }

        /// <summary>
        /// Returns false for any item that isn't a ConnectionFilterToolbarItem. For one that is,
        /// the item's Enabled is set to match the result, so locking disables the search field as
        /// well.
        /// </summary>
        [Export("validateToolbarItem:")]
        public bool ValidateToolbarItem(NSToolbarItem item)
        {
            if (item is ConnectionFilterToolbarItem)
            {
                if (Kernel.LockService.IsLocked)
                {
                    item.Enabled = false;
                    return false;
                }
                item.Enabled = true;
                return true;
            }
            return false;
        }
    }
}
