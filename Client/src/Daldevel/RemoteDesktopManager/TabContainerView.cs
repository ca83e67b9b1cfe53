/*
 * An AppKit view that tells its controller's DidBecomeFocusedContainer handler when Focus is
 * called. It can be created from a native handle, from code with a frame and controller, or from a
 * nib through initWithCoder:, where the controller arrives as an outlet.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TabContainerView")]
    public class TabContainerView : Client.BaseView
    {
        public TabContainerView(nint handle) : base(handle) { }

        /// <summary>
        /// Used by the controller that builds its view in code.
        /// </summary>
        public TabContainerView(CGRect frame, TabContainerViewController controller) : base(frame)
        {
            this.controller = controller;
        }

        [Export("initWithCoder:")]
        public TabContainerView(NSCoder coder)
            : base(coder)
        {
        }

        public void Focus()
        {
            // With no handler attached, invoking it would throw.
            if (controller.DidBecomeFocusedContainer != null)
            {
                // The controller, not the view, is passed as the sender.
                controller.DidBecomeFocusedContainer(controller, new EventArgs());
            }
        }

        [Outlet]
        TabContainerViewController controller { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (controller != null)
            {
                // The view disposes the controller it references, then clears the field.
                controller.Dispose();
                controller = null;
            }
        }
    }
}
