/*
 * Hosts a ConnectionFilterViewController's view as a toolbar item that is 22 points high and 140
 * to 240 points wide. The item reports itself as its own target, with a fixed action selector
 * built once from the main menu manager's empty handler. Enabled is forwarded to the controller,
 * and validateToolbarItem: disables the item while the application is locked.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	public class ConnectionFilterToolbarItem : NSToolbarItem
	{
		#region Fields

		static Selector _selector;
		static Command _emptyDelgate;
		readonly ConnectionFilterViewController _connectionFilterController;

		#endregion

        #region Constructors

        public ConnectionFilterToolbarItem(string itemIdentifier, ConnectionFilterViewController controller) : base(itemIdentifier)
        {
            _connectionFilterController = controller;

            // Wraps the controller's view in a container of the same frame and moves it to the
            // origin. The view then resizes with the container, so toolbar sizing drives the
            // filter view.
            var view = new NSView(controller.View.Frame);
            view.AddSubview(controller.View);

            controller.View.SetFrameOrigin(new CGPoint(0, 0));
            controller.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            View = view;

            MinSize = new CGSize(140, 22);
            MaxSize = new CGSize(240, 22);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Runs once before the type is first used. The action selector is the handler method's
        /// name followed by ":".
        /// </summary>
        static ConnectionFilterToolbarItem()
        {
			_emptyDelgate = new Command() { Target = UIManager.MainMenuManager, Handler = UIManager.MainMenuManager.emptySelector };
			_selector = new Selector(_emptyDelgate.Handler.Method.Name + ":");
        }

        public override NSObject Target
        {
            get
            {
                return this;
            }
        }

        public override Selector Action
        {
            get
            {
                return _selector;
            }
        }

		public override bool Enabled
		{
			get
            {
                return _connectionFilterController.Enabled;
			}
			set
            {
                _connectionFilterController.Enabled = value;
			}
		}

        #endregion

        #region Methods

		public void Focus()
        {
            if (_connectionFilterController != null)
			    _connectionFilterController.Focus();
        }

        /// <summary>
        /// Any other item type returns false untouched. For a filter item, Enabled, which is
        /// forwarded to its controller, is set to the opposite of LockService.IsLocked, and that
        /// value is returned.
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
                else
                {
                    item.Enabled = true;
					return true;
                }
            }
            else
                return false;
		}

        #endregion
    }
}
