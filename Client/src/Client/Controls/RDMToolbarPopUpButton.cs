/*
 * Presents a segmented control as a single-segment toolbar pop-up button, with the menu and image
 * read and written on segment 0; every constructor runs Init to install the custom cell and set
 * the style.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Client.Controls
{
    [Register("RDMToolbarPopUpButton")]
    public class RDMToolbarPopUpButton : NSSegmentedControl
    {
        #region Constructors

        public RDMToolbarPopUpButton(IntPtr handle) : base(handle)
        {
            Init();
        }

        public RDMToolbarPopUpButton(CGRect frameRect) : base(frameRect)
        {
            Init();
        }

        public RDMToolbarPopUpButton()
        {
            Init();
        }

        public RDMToolbarPopUpButton(NSCoder coder) : base(coder)
        {
            Init();
        }

        #endregion

        #region Properties

        public override NSMenu Menu
        {
            get { return GetMenu(0); }
            set { SetMenu(value, 0); }
        }

        /// <summary>
        /// Always reports one segment and discards assignments, so callers cannot add segments.
        /// </summary>
        public override nint SegmentCount
        {
            get { return 1; }
            set { }
        }

        public NSImage Image
        {
            get { return GetImage(0); }
            set { SetImage(value, 0); }
        }

        #endregion

        #region Init

        void Init()
        {
            // The cell is installed first so the segment count and style set next apply to it.
            Cell = new RDMToolbarPopUpButtonCell();

            // Goes through base because this class's SegmentCount setter does nothing.
            base.SegmentCount = 1;
            SegmentStyle = NSSegmentStyle.TexturedRounded;
        }

        #endregion
    }
}
