/*
 * Places the given views side by side in an NSSplitView subclass with vertical dividers, moving
 * the first divider to a chosen position on the first layout. With hideDivider the divider has
 * zero thickness, and the view ignores mouse-downs and skips cursor rects, so the views cannot be
 * resized by dragging.
 */
using System.Runtime.InteropServices;

using AppKit;
using CoreGraphics;
using ObjCRuntime;


namespace Daldevel.UIGrid
{
    public class UISplitCell : UICell
    {
        //======================================================================
        #region Variables

        readonly float height;
        #endregion
        //======================================================================
        #region Constructors

        public UISplitCell(NSView[] views, float height, float dividerPosition, bool hideDivider = false)
        {
            this.height = height;
            this.Initialize(views, dividerPosition, hideDivider: hideDivider);
        }
        #endregion
        //======================================================================
        #region Properties

        public override float Height
        {
            get
            {
                return this.height;
            }
        }
        #endregion
        //======================================================================
        #region Private Methods

        private void Initialize(NSView[] views, float dividerPosition, bool hideDivider)
        {
            this.NativeSplit = new CustomSplitView(dividerPosition, hideDivider);
            this.NativeSplit.TranslatesAutoresizingMaskIntoConstraints = false;
            this.NativeSplit.IsVertical = true;

            // The views become the split view's subviews in order, so the divider at index 0 sits
            // between the first two.
            this.NativeSplit.Subviews = views;
        }
        #endregion
        //======================================================================
        #region Inner Classes

        public class CustomSplitView : NSSplitView
        {
            readonly float dividerPosition;
            readonly bool hideDivider;
            /// <summary>
            /// False until the first layout; once set, later layouts leave the divider where it is.
            /// </summary>
            bool setPosition;

            public CustomSplitView(float dividerPosition, bool hideDivider)
            {
                this.dividerPosition = dividerPosition;
                this.hideDivider = hideDivider;
            }

            public override NFloat DividerThickness
            {
                get
                {
                    // Zero thickness hides the divider; otherwise it is one point wide.
                    return this.hideDivider ? (NFloat)0 : 1;
                }
            }
            public override void Layout()
            {
                // The base layout runs first so the subviews have frames before the divider is
                // moved.
                base.Layout();

                if (this.setPosition == false)
                {
                    this.setPosition = true;
                    // Done only once, so layouts after resizing or dragging do not snap the
                    // divider back to its starting position.
                    this.SetPositionOfDivider(this.dividerPosition, 0);
                }
            }

            public override void MouseDown(NSEvent theEvent)
            {
                // Swallowing mouse-downs when hidden stops the divider from being dragged.
                if (this.hideDivider == false)
                {
                    base.MouseDown(theEvent);
                }
            }
            public override void ResetCursorRects()
            {
                // Skipping cursor rects when hidden means no resize cursor appears over the
                // divider.
                if (this.hideDivider == false)
                {
                    base.ResetCursorRects();
                }
            }
        }
        #endregion
        //======================================================================
        #region NativeElements

        public CustomSplitView NativeSplit { get; private set; }
        public override NSView NativeView { get { return this.NativeSplit; } }
        #endregion
    }
}
