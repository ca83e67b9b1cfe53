/*
 * Highlights the action button under the mouse pointer in the hosted collection view by toggling
 * the hover flag on the button's cell. A tracking area set up in Initialize delivers move and exit
 * events. MouseMoved hit-tests each item's button and hands the match, or null, to
 * ButtonToHighlight. That property's setter is the single place that clears the old hover state
 * and sets the new one.
 */
using System;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using CoreAnimation;
using CoreText;
using Client;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ActionPanelView")]
    public class ActionPanelView : BaseView
    {

        public override void MouseExited(NSEvent theEvent)
        {
            base.MouseExited(theEvent);
            ButtonToHighlight = null;
        }

        public override void MouseMoved(NSEvent theEvent)
        {
            base.MouseMoved(theEvent);
            CGPoint p = theEvent.LocationInWindow;
            bool found = false;
            // Uses the first subview of each collection item as its button. Converting the
            // button's bounds to the window (null target view) puts them in the same coordinates
            // as LocationInWindow. The loop stops at the first hit.
            for (int i = 0; !found && i < cvActions.Subviews.Length; i++)
            {
                var button = cvActions.Subviews[i].Subviews[0] as NSButton;
                if (button.ConvertRectToView(button.Bounds, null).Contains(p))
                {
                    ButtonToHighlight = button;
                    found = true;
                }
            }
            if (!found) { ButtonToHighlight = null; }
        }

        private NSButton ButtonToHighlight
        {
            get { return btnToHighlight; }
            set
            {
                // Acts only on a real change, so moving within one button does not redraw it.
                // Buttons whose cell is not an ActionButtonCell are remembered but get no hover
                // change.
                if (value != btnToHighlight)
                {
                    if (btnToHighlight != null)
                    {
                        var cell = btnToHighlight.Cell as Client.Controls.ActionButtonCell;
                        if (cell != null)
                        {
                            cell.Hover = false;
                            btnToHighlight.NeedsDisplay = true;
                        }
                    }

                    btnToHighlight = value;
                    if (btnToHighlight != null)
                    {
                        var cell = btnToHighlight.Cell as Client.Controls.ActionButtonCell;
                        if (cell != null)
                        {
                            cell.Hover = true;
                            btnToHighlight.NeedsDisplay = true;
                        }
                    }
                }
            }
        }

        public ActionPanelView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ActionPanelView(NSCoder coder) : base(coder)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // InVisibleRect makes the tracking area follow the visible rectangle, so the initial
            // Frame does not limit it. MouseMoved is required for MouseMoved calls to arrive at
            // all.
            AddTrackingArea(new NSTrackingArea(this.Frame, NSTrackingAreaOptions.InVisibleRect | NSTrackingAreaOptions.ActiveInActiveApp | NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved, this, new NSDictionary()));

        }

        [Outlet]
        NSCollectionView cvActions { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (cvActions != null)
            {
                cvActions.Dispose();
                cvActions = null;
            }
        }

        private NSButton btnToHighlight;
    }

}
