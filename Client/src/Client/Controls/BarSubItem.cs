using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Foundation;

namespace Client.Controls
{
	/// <summary>
	/// A ribbon item that only opens a menu: clicking it pops up its Menu, which BaseRibbonItem fills
	/// from DropDownItems each time it opens. It runs no command of its own.
	/// </summary>
	public class BarSubItem : BaseRibbonItem
	{
		public BarSubItem() { }

		public BarSubItem(IntPtr handle) : base(handle) { }

		public override BaseRibbonItem Clone()
		{
			var clone = new BarSubItem { Name = Name, Caption = Caption, Glyph = Glyph, LargeGlyph = LargeGlyph, Tag = Tag, RibbonStyle = RibbonStyle, GetDropDownItems = GetDropDownItems };
			clone.Bind("enabled", this, "enabled", ObjectHelper.NSDictionaryEmpty);
			clone.Bind("isResponding", this, "isResponding", ObjectHelper.NSDictionaryEmpty);
			return clone;
		}

		public override void LoadControl()
		{
			base.LoadControl();
			var btn = CreateButton();
			btn.Activated += (sender, e) => ShowDropDown(btn);
			foreach (var view in Subviews)
				view.RemoveFromSuperview();
			AddSubview(btn);
		}

		protected BaseRibbonButton CreateButton()
		{
			var btn = new BaseRibbonButton(new CGRect(0, 0, Frame.Width, Frame.Height))
			{
				AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable,
				Title = Caption,
				ToolTip = Caption,
				Image = LargeGlyph,
				ImagePosition = NSCellImagePosition.ImageAbove
			};
			btn.SetButtonType(NSButtonType.MomentaryPushIn);
			btn.Bind("Enabled", this, "enabled", ObjectHelper.NSDictionaryEmpty);
			btn.Bind("isResponding", this, "isResponding", ObjectHelper.NSDictionaryEmpty);
			return btn;
		}

		/// <summary>
		/// Opens the menu under the given view.
		/// </summary>
		protected void ShowDropDown(NSView below)
		{
			Menu.PopUpMenu(null, new CGPoint(0, below.Frame.Height), below);
		}
	}
}
