/*
 * Lays out a ribbon group made of a row of ribbon items, a caption button and a one-point
 * separator, plus a popover that holds clones of the items for the collapsed mode. Items are
 * queued with AddItem. InitializeContent then rebuilds the subviews and the popover content,
 * placing each item of five chosen styles from left to right. SetContentVisibility then
 * repositions everything, either for full display or for collapsed mode, where only the caption
 * button has width and clicking it opens the popover. GetWidth estimates the width each mode
 * needs, and every width comes from GetTextWidth measuring captions in a 10-point system font.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Foundation;

namespace Client.Controls
{
    public class RibbonPageGroup : NSView
    {
        /// <summary>
        /// Width of the group's laid-out content. Only SetContentVisibility sets it, starting from
        /// 6.
        /// </summary>
        private float _contentWidth;
        private string _caption;
        /// <summary>
        /// Running width of the popover content, also recomputed by SetContentVisibility; it stays
        /// at 6 when that method runs in full mode.
        /// </summary>
        private float _width;
        private string _name;
        private readonly NSPopover _popover = new NSPopover();
        private readonly NSViewController _popoverController = new NSViewController(null, NSBundle.MainBundle);
        /// <summary>
        /// Items in insertion order, which is also their left-to-right order in the layout.
        /// </summary>
        private readonly List<BaseRibbonItem> _items = new List<BaseRibbonItem>();
        private bool _visible = true;


        public RibbonPageGroup(CGRect frameRect) : base(frameRect)
        {
        }

        public RibbonPageGroup()
        {
        }

        public RibbonPageGroup(NSCoder coder) : base(coder)
        {
        }

        public RibbonPageGroup(NSObjectFlag t) : base(t)
        {
        }

        public RibbonPageGroup(IntPtr handle) : base(handle)
        {
        }
        
        public string Caption { get => _caption; set => _caption = value; }

        public float ContentWidth { get => _contentWidth; private set => _contentWidth = value; }

        public string Name { get => _name; set => _name = value; }

        /// <summary>
        /// A stored flag only: unlike BaseRibbonItem.Visible, it does not change Hidden.
        /// </summary>
        public bool Visible { get => _visible; set => _visible = value; }

        /// <summary>
        /// Counts every item that is not hidden, whatever its style, whereas GetWidth counts only
        /// the five laid-out styles.
        /// </summary>
        public int VisibleItemsNumber
        {
            get
            {
                var number = 0;
                foreach (var item in _items)
                {
                    if (item.Hidden == false)
                    {
                        number++;
                    }
                }
                return number;
            }
        }

        public void AddItem(BaseRibbonItem item)
        {
            _items.Add(item);
        }

        /// <summary>
        /// Empties the list only. Views already added by InitializeContent stay in place until it
        /// runs again.
        /// </summary>
        public void Clear()
        {
            _items.Clear();
        }

        public float GetWidth(bool shrunk = false)
        {
            var number = 0;
            float width = 0;
            // Hidden items and items of other styles add nothing. Each counted item adds a 5-point
            // gap plus its caption width, so one visible LargeButton whose caption fits at 60
            // gives 5 + 60 = 65, and 71 after the 6-point margin below.
            for (var i = 0; i < _items.Count;)
            {
                if (_items[i].Hidden)
                {
                    i++;
                    continue;
                }

                var item = _items[i];
                if (item.RibbonStyle != RibbonItemStyles.CheckButton && item.RibbonStyle != RibbonItemStyles.SplitButton && item.RibbonStyle != RibbonItemStyles.SmallText && item.RibbonStyle != RibbonItemStyles.SmallCheckText && item.RibbonStyle != RibbonItemStyles.LargeButton)
                {
                    i++;
                    continue;
                }

                width += 5f + GetTextWidth(item.Caption, 60);
                i++;
                number++;
            }

            float x;
            // The collapsed width applies only with more than one counted item, so a single item
            // keeps its full width. It is 10 plus the caption measured the same way as the caption
            // button's title, widening in steps of 10 instead of 30.
            if (shrunk == true && number > 1)
            {
                x = 10f + GetTextWidth(Caption + "\r\n", 60, 10);
            }
            else
            {
                // With no counted items the result is 0 rather than the 6-point margin alone.
                x = width > 0 ? width + 6f : 0;
            }

            return x;
        }

        public bool HasVisibleItem()
        {
            foreach (var item in _items)
            {
                if (item.Hidden == false)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Must run after all AddItem calls and after this view has its frame, because the
        /// separator is placed from Frame.Width. It first removes every subview, so a repeat call
        /// rebuilds the layout rather than duplicating it.
        /// </summary>
        public void InitializeContent()
        {
            foreach (var subview in this.Subviews)
            {
                subview.RemoveFromSuperview();
            }

            var vertitem = new List<BaseRibbonItem>();

            _popover.ContentViewController = _popoverController;
            // A new ShrunkView replaces the popover content on each call, dropping earlier clones.
            _popoverController.View = new ShrunkView();

            var button = new BaseRibbonButton { VerticallyCenteredText = true, AutoresizingMask = NSViewResizingMask.MaxYMargin };
            button.Title = Caption + "\r\n";
            button.ToolTip = Caption;
            button.SetButtonType(NSButtonType.MomentaryPushIn);
            button.Enabled = true;

            // The caption button's isResponding is bound to the first item only; with no items it
            // stays unbound.
            if (_items.Count > 0)
            {
                button.Bind(new NSString("isResponding"), _items[0], "isResponding", ObjectHelper.NSDictionaryEmpty);
            }

            // Toggles the popover, so a second click closes it. On opening, the popover takes the
            // current size of its content view, which SetContentVisibility sets.
            button.Activated += (sender, args) =>
            {
                if (_popover.Shown)
                {
                    _popover.Close();
                }
                else
                {
                    _popover.ContentSize = _popover.ContentViewController.View.Frame.Size;
                    _popover.Animates = true;
                    _popover.Behavior = NSPopoverBehavior.Semitransient;
                    _popover.Show(button.Bounds, button, NSRectEdge.MaxYEdge);
                }
            };
            AddSubview(button);

            // Only the five styles that GetWidth also counts are placed. vertitem holds the items
            // already placed, so UpdateItemFrame can start after the last one.
            for (var i = 0; i < _items.Count; ++i)
            {

                var item = _items[i];
                if (item.RibbonStyle == RibbonItemStyles.CheckButton || item.RibbonStyle == RibbonItemStyles.SplitButton || item.RibbonStyle == RibbonItemStyles.SmallText || item.RibbonStyle == RibbonItemStyles.SmallCheckText || item.RibbonStyle == RibbonItemStyles.LargeButton)
                {
                    UpdateItemFrame(i, vertitem);
                    vertitem.Add(item);
                }
            }

            // The separator starts at the right edge of the current frame. Because it is added
            // after the items, the subview pass in SetContentVisibility reaches it last and moves
            // it to the end of the laid-out content.
            var line = new NSBox(new CGRect(Frame.Width - 1, 5f, 1f, 60))
            {
                BoxType = NSBoxType.NSBoxCustom,
                BorderColor = NSColor.Grid,
                AutoresizingMask = NSViewResizingMask.MaxYMargin
            };
            AddSubview(line);

            this.AutoresizingMask = NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin;

            _popoverController.View.SetFrameSize(new CGSize(_width, 70));
            _popoverController.View.AutoresizingMask = NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin;
            _popover.ContentSize = _popoverController.View.Frame.Size;
        }

        /// <summary>
        /// Must run after InitializeContent, since it works on the subviews that method created.
        /// With popOver false, the caption button collapses to zero width and visible items are
        /// laid out from x 6 with 5-point gaps. With popOver true, the items collapse to zero
        /// width, the caption button takes its measured width and the popover clones are laid out
        /// instead.
        /// </summary>
        public void SetContentVisibility(bool popOver = false)
        {
            ContentWidth = 6;
            _width = 6;

            foreach (var subItem in this.Subviews)
            {
                var baseItem = subItem as BaseRibbonButton;
                var menuItem = subItem as BaseRibbonItem;
                var box = subItem as NSBox;

                if (baseItem != null)
                {
                    if (popOver == false)
                    {
                        baseItem.Frame = new CGRect(0, 0, 0, 60);
                        continue;
                    }
                    var textWidth = GetTextWidth(Caption + "\r\n", 60, 10);
                    baseItem.Frame = new CGRect(5, 5, textWidth, 60);
                    ContentWidth += textWidth + 5;
                };
                if (menuItem != null)
                {
                    // A hidden item keeps its slot at zero width and leaves ContentWidth
                    // unchanged, so the items after it close the gap.
                    if (menuItem.Hidden || popOver)
                    {
                        menuItem.Frame = new CGRect(ContentWidth, 5, 0, 60);
                        continue;
                    }
                    var textWidth = GetTextWidth(menuItem.Caption, 60);
                    menuItem.Frame = new CGRect(ContentWidth, 5, textWidth, 60);
                    // Children are stretched to the new width and keep their vertical position and
                    // height.
                    menuItem.Subviews.ForEach(x =>
                    {
                        x.Frame = new CGRect(0, x.Frame.Y, textWidth, x.Frame.Height);
                    });
                    ContentWidth += textWidth + 5;
                }

                if (box != null)
                {
                    // Placed one point left of the running width, so its position depends on the
                    // items that come before it in subview order.
                    box.SetFrameOrigin(new CGPoint(ContentWidth - 1, box.Frame.Y));
                }
            }

            if (popOver)
            {
                // The cast requires every popover subview to be a BaseRibbonItem; UpdateItemFrame
                // adds only item clones there.
                foreach (BaseRibbonItem item in _popoverController.View.Subviews)
                {
                    if (item.Hidden == true)
                    {
                        item.Frame = new CGRect(_width, 5, 0, 60);
                    }
                    else
                    {
                        var textWidth = GetTextWidth(item.Caption, 60);

                        item.Frame = new CGRect(_width, 5, textWidth, 60);

                        _width += textWidth + 5;
                    }
                }
            }

            // In full mode _width is still 6, so the popover content shrinks to 6 by 70.
            _popoverController.View.SetFrameSize(new CGSize(_width, 70));
        }

        /// <summary>
        /// An open popover is closed when a live resize begins, before the base handling runs.
        /// </summary>
        public override void ViewWillStartLiveResize()
        {
            if (this._popover != null)
            {
                if (this._popover.Shown)
                {
                    this._popover.Close();
                }
            }

            base.ViewWillStartLiveResize();
        }

        /// <summary>
        /// maxHeight serves as the starting width. If any space-separated word measures taller than
        /// 13 at that width less a 4-point inset, the width grows once by maxWith; after that it
        /// grows by maxWith until the whole text is at most 26 high. With the defaults it starts at
        /// 60 and measures at 56; a long word makes it 90, and a caption still taller than 26 at 86
        /// makes it 120.
        /// </summary>
        private float GetTextWidth(string text, float maxHeight, float maxWith = 30)
        {
            var width = maxHeight;
            var fits = true;

            NSStringAttributes strAttr = new NSStringAttributes { Font = NSFont.SystemFontOfSize(10) };

            foreach (var word in text.Split(" ".ToCharArray()))
            {
                var size = new NSAttributedString(word, strAttr).BoundingRectWithSize(new CGSize(width - 4, float.MaxValue), NSStringDrawingOptions.UsesLineFragmentOrigin | NSStringDrawingOptions.UsesFontLeading);

                if (size.Height > 13)
                {
                    width += maxWith;
                    break;
                }
            }

            var sectionText = new NSAttributedString(text, strAttr);
            while (fits)
            {
                var size = sectionText.BoundingRectWithSize(new CGSize(width - 4, float.MaxValue), NSStringDrawingOptions.UsesLineFragmentOrigin | NSStringDrawingOptions.UsesFontLeading);

                if (size.Height > 26)
                {
                    width += maxWith;
                }
                else
                {
                    fits = false;
                }
            }

            return width;
        }

        /// <summary>
        /// Places the item just right of the last placed one, or at x 5 if none is placed yet; a
        /// first item of width 60 spans 5 to 65, so the next starts at 70. The item goes into this
        /// view and a clone with the same frame into the popover content. Clone must return an item
        /// here, and LoadControl runs on both only after they are placed.
        /// </summary>
        private void UpdateItemFrame(int itemIndex, List<BaseRibbonItem> items)
        {
            nfloat start = 5;
            if (items.Count > 0)
            {
                start = items[items.Count - 1].Frame.X + items[items.Count - 1].Frame.Width + 5;
            }

            var width = GetTextWidth(this._items[itemIndex].Caption, 60);

            this._items[itemIndex].Frame = new CGRect(start, 5, width, 60);
            this._items[itemIndex].AutoresizingMask = NSViewResizingMask.MaxYMargin;
            this.AddSubview(_items[itemIndex]);
            var newitem = _items[itemIndex].Clone();
            newitem.Frame = new CGRect(start, 5, width, 60);
            newitem.AutoresizingMask = NSViewResizingMask.MaxYMargin;
            this._popoverController.View.AddSubview(newitem);

            this._items[itemIndex].LoadControl();
            newitem.LoadControl();
        }
    }
}
