/*
 * A ribbon item shown as a momentary push button, with the large glyph above the caption.
 * LoadControl replaces the item's subviews with one BaseRibbonButton and forwards its clicks as
 * this item's Activated event. Clone makes a copy whose key properties are bound back to this
 * item.
 */
using System;

using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;

namespace Client.Controls
{
    public class BarButtonItem : BaseRibbonItem
	{
        #region Constructors

        public BarButtonItem(CGRect frameRect)
            : base(frameRect)
        {
        }


        public BarButtonItem() { }


        public BarButtonItem(NSCoder coder)
            : base(coder)
        {
        }


        public BarButtonItem(NSObjectFlag t)
            : base(t)
        {
        }


        public BarButtonItem(IntPtr handle)
            : base(handle)
        {
        }

        #endregion


        public override BaseRibbonItem Clone()
        {
			var menu = (ToolStripMenuItem)this.Tag;
            var clone = new BarButtonItem()
            {
                Name = this.Name,
                Caption = this.Caption,
                Glyph = this.Glyph,
				LargeGlyph = this.LargeGlyph,
                Tag = this.Tag,
				RibbonStyle = this.RibbonStyle
            };
            // Adds only the handlers attached right now. Delegates are immutable, so handlers
            // added to the original later do not reach the clone.
            clone.Activated += this.Activated;
            // Each binding makes the clone follow the original's value for that key, so
            // visibility, style, enablement and responsiveness changes on the original appear on
            // the clone.
            clone.Bind("ActionName", this, "ActionName");
            clone.Bind("Visible", this, "Visible");
            clone.Bind(RibbonConstants.ribbonStyleProperty, this, RibbonConstants.ribbonStyleProperty);
            clone.Bind(RibbonConstants.EnableAbstraction, this, RibbonConstants.EnableAbstraction);
            clone.Bind("isResponding", this, "isResponding");

            return clone;
        }

        public override void LoadControl()
        {
            base.LoadControl();

            var btn = new BaseRibbonButton(new CGRect(0, 0, this.Frame.Width, this.Frame.Height))
            {
                AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxYMargin | NSViewResizingMask.MinYMargin,
                Title = this.Caption,
                ToolTip = this.Caption,
				Image = this.LargeGlyph,
            };
            btn.SetButtonType(NSButtonType.MomentaryPushIn);


            // Re-raised with this item as sender, so listeners see the ribbon item rather than the
            // inner button.
            btn.Activated += (sender, e) => { this.Activated(this, EventArgs.Empty); };

            btn.ImagePosition = NSCellImagePosition.ImageAbove;
            btn.Bind("Visible", this, "Visible");
            btn.Bind("Enabled", this, RibbonConstants.EnableAbstraction);
            btn.Bind("isResponding", this, "isResponding");


            // Clearing old subviews first keeps a single button when LoadControl runs more than
            // once.
            Subviews.ForEach(view => view.RemoveFromSuperview());
            this.AddSubview(btn);
        }

	}
}
