/*
 * A window for undocked tabs whose controller is an UndockedContainerWindowController. It hides
 * itself while its only tab is dragged away. Close requests go to the active tab container, and
 * the window closes only when no container has tabs left. Any mouse-down first focuses the
 * TabContainerView under the pointer, then dispatches normally.
 */
using AppKit;
using Client;
using CoreGraphics;
using Foundation;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    [Register("UndockedContainerWindow")]
    public class UndockedContainerWindow : TabWindow
    {
        public UndockedContainerWindow(System.IntPtr handle) : base(handle)
        {
            SetWindow();
        }

        [Export("initWithCoder:")]
        public UndockedContainerWindow(NSCoder coder) : base(coder)
        {
            SetWindow();
        }

        private void SetWindow()
        {
        }

		/// <summary>
		/// Only a drag of the sole remaining tab hides the window, which is ordered out rather than
		/// closed; with several tabs the window stays visible.
		/// </summary>
		[Export("orderOutForDrag:")]
        public void OrderOutForDrag(NSObject sender)
        {
            if (WindowController is UndockedContainerWindowController wc)
            {
                if (wc.SplitableTabContainer.TabViews.Count() == 1)
                {
                    OrderOut(sender);
                }
            }
        }

        public override void PerformClose(NSObject sender)
        {
            var wc = (WindowController as UndockedContainerWindowController);
            // Closes the active tab first; the loop below then stops at the first container that
            // still has items.
            wc.SplitableTabContainer.ActiveTabContainer.PerformClose(sender);
            var hasTabRemaining = false;

            foreach (var bottomTab in wc.SplitableTabContainer.GetAllTabContainers())
            {
                hasTabRemaining = bottomTab.TabBarView.TabView.Items.Any();
                if (hasTabRemaining)
                {
                    break;
                }
            }

            if (!hasTabRemaining)
                base.PerformClose(sender);
        }

        public override void SendEvent(NSEvent theEvent)
        {
            if (theEvent.Type == NSEventType.LeftMouseDown
                || theEvent.Type == NSEventType.RightMouseDown
                || theEvent.Type == NSEventType.OtherMouseDown)
            {
                // Focus is set before base.SendEvent, so the click is handled by an already
                // focused container.
                var view = ContentView.HitTest(theEvent.LocationInWindow);
                if (view != null)
                {
					NSView cur = view;
					// Walks up the superview chain to the nearest TabContainerView. If none is
					// found, cur ends as null and the event passes through unchanged.
					while (!(cur is TabContainerView) && cur != null)
						cur = cur.Superview;

                    if (cur != null)
                    {
                        ((TabContainerView)cur).Focus();
                    }
                }
            }

            base.SendEvent(theEvent);
        }
    }
}
