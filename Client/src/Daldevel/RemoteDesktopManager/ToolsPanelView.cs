using AppKit;
using Client;
using Client.Controls;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using System;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Represents the view for the Tools panel in the application.
    /// </summary>
    [Register("ToolsPanelView")]
    public class ToolsPanelView : BaseView
    {
        /// <summary>
        /// Only one button is highlighted at a time; the setter clears the previous one.
        /// </summary>
        private NSButton hoveredButton = null;

        public ToolsPanelView(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ToolsPanelView(NSCoder coder) : base(coder)
        {
        }

        // Hovered button accessor
        private NSButton HoveredButton
        {
            get
            {
                return hoveredButton;
            }
            set
            {
                // Repeated assignment of the same button is ignored, so mouse moves inside one
                // button cause no redraws.
                if (value != hoveredButton)
                {
                    // Restore previous hover state.
                    if (hoveredButton != null)
                    {
                        // Only ActionButtonCell buttons carry a hover flag; other buttons are left
                        // unchanged.
                        if (hoveredButton.Cell is ActionButtonCell cell)
                        {
                            cell.Hover = false;
                            hoveredButton.NeedsDisplay = true;
                        }
                    }

                    // Store new hovered button and ajust it state
                    hoveredButton = value;

                    if (hoveredButton != null)
                    {
                        if (hoveredButton.Cell is ActionButtonCell cell)
                        {
                            cell.Hover = true;
                            hoveredButton.NeedsDisplay = true;
                        }
                    }
                }
            }
        }

        public override void MouseExited(NSEvent theEvent)
        {
            base.MouseExited(theEvent);

            // Leaving the panel clears the highlight, since MouseMoved no longer arrives.
            HoveredButton = null;
        }

        public override void MouseMoved(NSEvent theEvent)
        {
            base.MouseMoved(theEvent);

            // Window coordinates, compared against each button's frame converted to the window via
            // a null target view.
            CGPoint mousePosition = theEvent.LocationInWindow;
            bool found = false;

            // Find the button that contains the mouse
            int i = 0;
            while (found == false && i < cvActions.Subviews.Length)
            {
                // Ignore the header
                var subview = cvActions.Subviews[i] as CollectionViewHeaderView;
                // Header views hold no action button and are skipped.
                if (subview != null)
                {
                    i++;
                    continue;
                }

                // Find the action button of the item view
                AppKit.NSButton action = cvActions.Subviews[i].Subviews[0] as AppKit.NSButton;

                // The mouse is in the button frame
                CoreGraphics.CGRect rect = action.ConvertRectToView(action.Bounds, null);
                if (rect.Contains(mousePosition) == true)
                {
                    // Set the hover state
                    HoveredButton = action;
                    found = true;
                    break;
                }

                // Next item
                i++;
            }

            // No button under the mouse, so any highlight is removed.
            if (found == false)
            {
                // Make sure that the hover button is not highlighted anymore
                HoveredButton = null;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Track the mouse to update the hovered button
            AddTrackingArea(new NSTrackingArea(Frame, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.ActiveInActiveApp | NSTrackingAreaOptions.InVisibleRect, this, new NSDictionary()));
        }

        [Outlet]
        private NSCollectionView cvActions { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (cvActions != null)
            {
                cvActions.Dispose();
                cvActions = null;
            }
        }
    }
}
