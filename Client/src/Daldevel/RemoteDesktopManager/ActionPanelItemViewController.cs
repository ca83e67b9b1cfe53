/*
 * Backs one item of an action panel collection view: each item's view comes from the
 * ActionPanelItemView nib in the main bundle and is bound to a ToolStripMenuItem. A click on the
 * item's button replays that menu item's command by sending its Action selector to its Target.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Cloud.ApiWrapper.Messages;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ActionPanelItemView")]
    public class ActionPanelItemView : NSView
    {
        #region Constructors

        public ActionPanelItemView(NativeHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// Decoding constructor the runtime uses when it builds the view from the nib archive.
        /// </summary>
        [Export("initWithCoder:")]
        public ActionPanelItemView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }

    [Register("ActionPanelItemViewController")]
    public class ActionPanelItemViewController : NSCollectionViewItem
    {
        #region Members

        ToolStripMenuItem menuItem;

        #endregion

        #region Constructors

        public ActionPanelItemViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ActionPanelItemViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the item's view from the ActionPanelItemView nib in the main bundle.
        /// </summary>
        public ActionPanelItemViewController() : base("ActionPanelItemView", NSBundle.MainBundle)
        { }

        #endregion
        #region Properties

        /// <summary>
        /// Exported so nib bindings can read the item's values through the key "menuItem".
        /// </summary>
        [Export("menuItem")]
        public ToolStripMenuItem MenuItem
        {
            get => menuItem;
            set
            {
                // The will/did change calls wrap the assignment so key-value observers, such as
                // bound controls in the nib, see the new menu item; a plain assignment would leave
                // them showing the old one.
                WillChangeValue("menuItem");
                menuItem = value;
                DidChangeValue("menuItem");
            }
        }

        /// <summary>
        /// The cast throws if the nib's root view is not an ActionPanelItemView.
        /// </summary>
        public new ActionPanelItemView View => (ActionPanelItemView)base.View;

        #endregion
        #region Actions
        
        [Action("ActionButtonClicked:")]
        void ActionButtonClicked(NSObject sender)
        {
            // Sends the menu item's Action to its Target with the menu item as the argument; a
            // delay of zero queues the call on the run loop instead of making it inside this click
            // handler.
            MenuItem.Target.PerformSelector(MenuItem.Action, MenuItem, 0.0);
        }
            
        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}
