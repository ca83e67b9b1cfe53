/*
 * Lays out one ribbon page as a left-to-right row of RibbonPageGroup subviews and tracks which
 * item and which small button the pointer is over. RibbonView.AddTabPage sets RibbonView and calls
 * InitializeContent, which rebuilds the subviews from Groups. When the page is shown,
 * SetContentVisibility places the groups and gives the true flag to groups from the right end
 * until the summed GetWidth values fit the ribbon's width. Mouse-move events hit-test the groups'
 * children in window coordinates and pass the Hover flag through two private properties, each
 * holding one view at a time.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Client.Controls
{
    public class RibbonPage : NSView
    {
        /// <summary>
        /// Button under the pointer, found either inside a hovered item or directly among a group's
        /// subviews.
        /// </summary>
        private BaseRibbonButton _mouseInSmallButton;
        /// <summary>
        /// Item under the pointer; null while the pointer is over no item or directly over a
        /// button.
        /// </summary>
        private BaseRibbonItem _mouseInButton;

        /// <summary>
        /// Sum of the visible groups' widths from the last SetContentVisibility; InitializeContent
        /// resets it to 0.
        /// </summary>
        private float _contentWidth;
        private string _name;
        private RibbonView _ribbonView;
        private string _title;

        /// <summary>
        /// Order here is the left-to-right order. InitializeContent adds subviews in this order,
        /// which SetContentVisibility relies on when it pairs a Subviews index with the Groups
        /// index CalculateMaxWidthPosition used.
        /// </summary>
        private readonly List<RibbonPageGroup> _groups = new List<RibbonPageGroup>();
        private bool _visible = true;

        public RibbonPage(CGRect frameRect)
            : base(frameRect)
        {
            // With InVisibleRect the tracking area follows the visible rect, so Frame at
            // construction doesn't limit it. MouseMoved keeps hover current as the pointer moves,
            // and MouseEnteredAndExited delivers the MouseExited that clears it. Every constructor
            // repeats this setup.
            AddTrackingArea(new NSTrackingArea(Frame, (NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveInActiveApp | NSTrackingAreaOptions.InVisibleRect | NSTrackingAreaOptions.MouseMoved), this, new NSDictionary()));
        }

        public RibbonPage()
        {
            AddTrackingArea(new NSTrackingArea(Frame, (NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveInActiveApp | NSTrackingAreaOptions.InVisibleRect | NSTrackingAreaOptions.MouseMoved), this, new NSDictionary()));
        }

        public RibbonPage(NSCoder coder) : base(coder)
        {
            AddTrackingArea(new NSTrackingArea(Frame, (NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveInActiveApp | NSTrackingAreaOptions.InVisibleRect | NSTrackingAreaOptions.MouseMoved), this, new NSDictionary()));
        }

        public RibbonPage(NSObjectFlag t) : base(t)
        {
            AddTrackingArea(new NSTrackingArea(Frame, (NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveInActiveApp | NSTrackingAreaOptions.InVisibleRect | NSTrackingAreaOptions.MouseMoved), this, new NSDictionary()));
        }

        public RibbonPage(IntPtr handle) : base(handle)
        {
            AddTrackingArea(new NSTrackingArea(Frame, (NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveInActiveApp | NSTrackingAreaOptions.InVisibleRect | NSTrackingAreaOptions.MouseMoved), this, new NSDictionary()));
        }

        public float ContentWidth
        {
            get { return _contentWidth; }
            private set { _contentWidth = value; }
        }

        public List<RibbonPageGroup> Groups
        {
            get { return _groups; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public RibbonView RibbonView
        {
            get { return _ribbonView; }
            set { _ribbonView = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        /// <summary>
        /// A new value clears Hover on the old button and sets it on the new one, marking both for
        /// redraw; assigning the current value does nothing, so repeated mouse moves over one
        /// button cause no redraw.
        /// </summary>
        private BaseRibbonButton MouseInSmallButton
        {
            get { return _mouseInSmallButton; }
            set
            {
                if (value == _mouseInSmallButton)
                    return;

                if (_mouseInSmallButton != null)
                {
                    _mouseInSmallButton.Hover = false;
                    _mouseInSmallButton.NeedsDisplay = true;
                }

                _mouseInSmallButton = value;

                if (_mouseInSmallButton != null)
                {
                    _mouseInSmallButton.Hover = true;
                    _mouseInSmallButton.NeedsDisplay = true;
                }
            }
        }

        /// <summary>
        /// Same hover handoff as MouseInSmallButton, applied to items.
        /// </summary>
        private BaseRibbonItem MouseInButton
        {
            get { return _mouseInButton; }
            set
            {
                if (value == _mouseInButton) return;
                if (_mouseInButton != null)
                {
                    _mouseInButton.Hover = false;
                    _mouseInButton.NeedsDisplay = true;
                }

                _mouseInButton = value;
                if (_mouseInButton != null)
                {
                    _mouseInButton.Hover = true;
                    _mouseInButton.NeedsDisplay = true;
                }
            }
        }

        /// <summary>
        /// Returns true at the first visible group that reports a visible item; an empty Groups
        /// list gives false. RibbonView uses this to leave the page's tab off the bar.
        /// </summary>
        public bool HasVisibleGroup()
        {
            foreach (var ribbonPageGroup in _groups)
            {
                if (!ribbonPageGroup.Visible)
                    continue;

                if (ribbonPageGroup.HasVisibleItem())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Removes every current subview, has each group build its own content, then adds the
        /// group. It must run before SetContentVisibility and MouseMoved, which cast every subview
        /// to RibbonPageGroup.
        /// </summary>
        public void InitializeContent()
        {
            foreach (var view in Subviews)
                view.RemoveFromSuperview();

            var tempGroups = new List<RibbonPageGroup>();

            ContentWidth = 0;
            for (int i = 0; i < _groups.Count; i++)
            {
                _groups[i].InitializeContent();
                // Flexible right and bottom margins keep the group fixed at the left and top when
                // the page resizes, since AppKit's y axis points up.
                _groups[i].AutoresizingMask = NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin;
                tempGroups.Add(_groups[i]);
                AddSubview(_groups[i]);
            }
        }

        /// <summary>
        /// Clears both highlights when the pointer leaves the page.
        /// </summary>
        public override void MouseExited(NSEvent theEvent)
        {
            base.MouseExited(theEvent);
            MouseInButton = null;
            MouseInSmallButton = null;
        }

        /// <summary>
        /// Walks groups and their subviews in order and stops at the first hit. Rectangles are
        /// converted to window coordinates (a null target view) so they compare with
        /// LocationInWindow.
        /// </summary>
        public override void MouseMoved(NSEvent theEvent)
        {
            base.MouseMoved(theEvent);

            var loc = theEvent.LocationInWindow;

            bool mouseInside = false;
            bool mouseInsideButton = false;
            int counter = 0;

            while (!mouseInside && counter < Subviews.Length)
            {
                var group = Subviews[counter] as RibbonPageGroup;

                int counter2 = 0;

                // Hidden groups and groups with no visible items are skipped.
                while (!mouseInside && counter2 < group.Subviews.Length && group.Visible && group.VisibleItemsNumber > 0)
                {
                    var ribbonPageButton = group.Subviews[counter2] as BaseRibbonItem;
                    var ribbonSmallButton = group.Subviews[counter2] as BaseRibbonButton;

                    if (ribbonPageButton != null)
                    {
                        if (!ribbonPageButton.Hidden)
                        {
                            var ribRect = ribbonPageButton.ConvertRectToView(ribbonPageButton.Bounds, null);

                            // Once an item is hit, its own subviews are searched for a small
                            // button under the pointer. If none is found, mouseInsideButton stays
                            // false and the small-button hover is cleared below.
                            if (ribRect.Contains(loc))
                            {
                                MouseInButton = ribbonPageButton;
                                mouseInside = true;
                                mouseInsideButton = false;

                                for (int i = 0; !mouseInsideButton && i < ribbonPageButton.Subviews.Length; i++)
                                {
                                    var but = ribbonPageButton.Subviews[i] as BaseRibbonButton;

                                    if (but != null)
                                    {
                                        var butRect = but.ConvertRectToView(but.Bounds, null);

                                        if (butRect.Contains(loc))
                                        {
                                            MouseInSmallButton = but;
                                            mouseInsideButton = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // This check runs after the item check for the same subview. A button hit
                    // directly takes the button hover and clears the item hover.
                    if (ribbonSmallButton != null)
                    {
                        var butRect = ribbonSmallButton.ConvertRectToView(ribbonSmallButton.Bounds, null);

                        if (butRect.Contains(loc))
                        {
                            MouseInButton = null;
                            mouseInside = true;
                            MouseInSmallButton = ribbonSmallButton;
                            mouseInsideButton = true;
                        }
                    }

                    counter2++;
                }

                counter++;
            }
            // Anything not hit on this move loses its hover.
            if (!mouseInside)
                MouseInButton = null;

            if (!mouseInsideButton)
                MouseInSmallButton = null;
        }

        /// <summary>
        /// Places the groups left to right from x 0 at height 70, then resizes the superview (the
        /// page container in RibbonView.ShowPage) to the total width. Superview and RibbonView must
        /// be set first.
        /// </summary>
        public void SetContentVisibility()
        {
            ContentWidth = 0;

            int pos = CalculateMaxWidthPosition();

            for (int i = 0; i < Subviews.Length; i++)
            {
                var group = Subviews[i] as RibbonPageGroup;

                // Hidden or empty groups get zero width at the current x, so they take no space.
                if (group.Visible == false || group.VisibleItemsNumber == 0)
                {
                    group.Frame = new CGRect(ContentWidth, 0, 0, 70);
                    continue;
                }

                // Groups at or right of pos that have more than one visible item get true. pos is
                // a Groups index applied here as a Subviews index, and the two match after
                // InitializeContent.
                group.SetContentVisibility(i >= pos && group.VisibleItemsNumber > 1); 
                group.Frame = new CGRect(ContentWidth, 0, group.ContentWidth, 70);
                ContentWidth += group.ContentWidth;
            }

            Superview.Frame = new CGRect(0, 0, ContentWidth, Superview.Frame.Height);
            RibbonView.NeedsDisplay = true;
        }

        /// <summary>
        /// Finds the lowest start index from which giving groups the true flag makes the summed
        /// GetWidth fit RibbonView's width. Example: widths 300, 200 and 200 with false, 120 with
        /// true for the last two, ribbon width 600: pos 3 sums 700, pos 2 sums 620, pos 1 sums 540
        /// and returns 1.
        /// </summary>
        private int CalculateMaxWidthPosition()
        {
            // Starts one point wider than the ribbon so the loop body runs at least once.
            nfloat width = RibbonView.Frame.Width + 1;
            var pos = _groups.Count;

            while (width > RibbonView.Frame.Width && pos >= 0)
            {
                width = 0f;
                for (int i = 0; i < _groups.Count; i++)
                    width += _groups[i].GetWidth(i >= pos && _groups[i].VisibleItemsNumber > 1);

                if (width <= RibbonView.Frame.Width)
                    return pos;
                
                pos--;
            }

            // Reached only when even pos 0 doesn't fit. pos is then -1, which SetContentVisibility
            // treats like 0 because every index is at least -1.
            return pos;
        }
    }
}
