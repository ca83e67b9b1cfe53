/*
 * A ribbon item shown as an on/off toggle button, with its Checked flag stored in the item's
 * State. LoadControl builds one BaseRibbonButton filling the item and binds its checked, visible,
 * enabled and responding values to this item. It also forwards the button's clicks as this item's
 * Activated event. Clone copies the display properties and binds the copy's keys, Checked
 * included, to this item so the copy stays in step.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using Foundation;
using System;
using Extensions = Foundation.StringExtensions;

namespace Client.Controls
{
    public class BarCheckItem : BaseRibbonItem
	{
        #region Constructors

        public BarCheckItem(CGRect frameRect)
            : base(frameRect)
        {
        }


        public BarCheckItem() : base()
        {
        }


        public BarCheckItem(NSCoder coder)
            : base(coder)
        {
        }


        public BarCheckItem(NSObjectFlag t)
            : base(t)
        {
        }


        public BarCheckItem(IntPtr handle)
            : base(handle)
        {
        }

        #endregion

        /// <summary>
        /// Exported so the Checked key path used by the bindings resolves. Reading gives true only
        /// for On, so a Mixed state reads as false; writing false sets Off.
        /// </summary>
        [Export("Checked")]
        public bool Checked { get => State == NSCellStateValue.On; set => State = value ? NSCellStateValue.On : NSCellStateValue.Off; }

        public override BaseRibbonItem Clone()
        {
			var menu = (ToolStripMenuItem)this.Tag;
            var clone = new BarCheckItem()
            {
                Name = this.Name,
                Caption = this.Caption,
                Glyph = this.Glyph,
                LargeGlyph = this.LargeGlyph,
                Tag = this.Tag
            };
            // Shares only the handlers attached at the moment of cloning; later ones stay on the
            // original.
            clone.Activated += this.Activated;
			clone.RibbonStyle = RibbonStyle;

            // Binding Checked makes the copy's toggle state track the original's, alongside the
            // visibility, style, enablement and responsiveness keys below.
            clone.Bind(Extensions.ToNSString("Checked"), this, "Checked", ObjectHelper.NSDictionaryEmpty);
            clone.Bind(Extensions.ToNSString("ActionName"), this, "ActionName", ObjectHelper.NSDictionaryEmpty);
            clone.Bind(Extensions.ToNSString("Visible"), this, "Visible", ObjectHelper.NSDictionaryEmpty);
            clone.Bind(Extensions.ToNSString(RibbonConstants.ribbonStyleProperty), this, RibbonConstants.ribbonStyleProperty, ObjectHelper.NSDictionaryEmpty);
            clone.Bind(Extensions.ToNSString(RibbonConstants.EnableAbstraction), this, RibbonConstants.EnableAbstraction, ObjectHelper.NSDictionaryEmpty);
            clone.Bind(Extensions.ToNSString("isResponding"), this, "isResponding", ObjectHelper.NSDictionaryEmpty);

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
				Image = this.LargeGlyph
            };

			// OnOff together with IsToggleButton makes BaseRibbonButton.DrawRect paint the toggled
			// background whenever State is On.
			btn.SetButtonType(NSButtonType.OnOff);

            btn.Activated += (sender, e) => { this.Activated(this, EventArgs.Empty); };

            btn.IsToggleButton = true;
            btn.ImagePosition = NSCellImagePosition.ImageAbove;

            btn.Bind(Extensions.ToNSString("Checked"), this, "Checked", ObjectHelper.NSDictionaryEmpty);
            btn.Bind(Extensions.ToNSString("Visible"), this, "Visible", ObjectHelper.NSDictionaryEmpty);
            btn.Bind(Extensions.ToNSString("Enabled"), this, RibbonConstants.EnableAbstraction, ObjectHelper.NSDictionaryEmpty);
            btn.Bind(Extensions.ToNSString("isResponding"), this, "isResponding", ObjectHelper.NSDictionaryEmpty);

            // Removing old subviews first leaves exactly one button after repeated loads.
            Subviews.ForEach(view => view.RemoveFromSuperview());
            this.AddSubview(btn);
        }
	}
}
