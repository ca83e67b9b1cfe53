/*
 * Registered AppKit view that handles the performFindPanelAction: responder message by moving
 * keyboard focus to the shared filter toolbar item. Both constructors only pass through to the
 * base view.
 */
using System.Runtime.CompilerServices;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PAMConnectionTreeView")]
    public class PAMConnectionTreeView : BaseView
    {
        public PAMConnectionTreeView(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PAMConnectionTreeView(NSCoder coder) : base(coder)
        {
        }

        private void FocusSearchField()
        {
            if (UIManager.FilterToolbarItem != null)
                UIManager.FilterToolbarItem.Focus();
        }

        [Export("performFindPanelAction:")]
        void PerformFindPanelAction(NSObject sender)
        {
            var menuItem = sender as NSMenuItem;
            // Only a menu item tagged 1 moves focus. Any other sender is ignored, and with no
            // filter toolbar item nothing happens.
            if (menuItem == null || menuItem.Tag != 1) return;

            FocusSearchField();
        }
    }
}
