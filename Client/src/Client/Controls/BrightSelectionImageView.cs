/*
 * Image view for table cells that shows a recolored copy of its image while its row is selected in
 * a focused table inside the active key window. Setting ObjectValue stores the original image and
 * derives the alternate through ImageHelper.ChangeColorControls. DrawRect then picks which of the
 * two to show just before drawing.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Foundation;
using ObjCRuntime;

namespace Client.Controls
{
    [Register("BrightSelectionImageView")]
    public class BrightSelectionImageView : NSImageView
    {
        /// <summary>
        /// Objective-C setter, called on the superclass when the value is null instead of going
        /// through the managed base property.
        /// </summary>
        private static readonly Selector SetObjectValue = new Selector("setObjectValue:");
        private NSImage blueImage;
        private NSImage image;

        public BrightSelectionImageView()
        {
        }

        public BrightSelectionImageView(CGRect frameRect) : base(frameRect)
        {
        }

        public BrightSelectionImageView(NSCoder coder) : base(coder)
        {
        }

        public BrightSelectionImageView(NSObjectFlag t) : base(t)
        {
        }

        public BrightSelectionImageView(IntPtr handle) : base(handle)
        {
        }

        public override NSObject ObjectValue
        {
            get
            {
                return base.ObjectValue;
            }

            set
            {
                if (value == null)
                {
                    this.PerformSelectorSuper(SetObjectValue, null);
                }
                else
                {
                    base.ObjectValue = value;
                }

                // A non-image value leaves both cached images null, so DrawRect then clears the
                // displayed image inside a row.
                this.image = value as NSImage;
                this.blueImage = this.image != null ? ImageHelper.ChangeColorControls((NSImage)this.ObjectValue, null, 1f, null) : null;
            }
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            // When the view is not in a table cell inside a row view, the current image is left as
            // it is.
            var tableCellView = this.Superview as NSTableCellView;

            if (tableCellView != null)
            {
                if (tableCellView.Superview is NSTableRowView tableRowView)
                {
                    // All five conditions must hold: the row is selected, the row sits in a table,
                    // that table is first responder, the window is key and the app is active.
                    // Otherwise the original image is shown.
                    if (tableRowView.Selected
                        && tableRowView.Superview != null
                        && this.Window.FirstResponder == tableRowView.Superview
                        && this.Window.IsKeyWindow
                        && NSApplication.SharedApplication.Active)
                    {
                        this.Image = this.blueImage;
                    }
                    else
                    {
                        this.Image = this.image;
                    }
                }
            }

            base.DrawRect(dirtyRect);
        }
    }
}
