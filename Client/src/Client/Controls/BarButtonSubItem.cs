using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;

namespace Client.Controls
{
	/// <summary>
	/// A ribbon button with a drop-down part: the button runs the item's command through Activated,
	/// and the narrow arrow beside it opens the menu of DropDownItems.
	/// </summary>
	public class BarButtonSubItem : BarSubItem
	{
		private const float ArrowWidth = 14f;

		public BarButtonSubItem() { }

		public BarButtonSubItem(IntPtr handle) : base(handle) { }

		public override BaseRibbonItem Clone()
		{
			var clone = new BarButtonSubItem { Name = Name, Caption = Caption, Glyph = Glyph, LargeGlyph = LargeGlyph, Tag = Tag, RibbonStyle = RibbonStyle, GetDropDownItems = GetDropDownItems };
			clone.Activated += Activated;
			clone.Bind("enabled", this, "enabled", ObjectHelper.NSDictionaryEmpty);
			clone.Bind("isResponding", this, "isResponding", ObjectHelper.NSDictionaryEmpty);
			return clone;
		}

		public override void LoadControl()
		{
			var btn = CreateButton();
			btn.Frame = new CGRect(0, 0, Math.Max(0, Frame.Width - ArrowWidth), Frame.Height);
			btn.Activated += (sender, e) => Activated?.Invoke(this, EventArgs.Empty);

			var arrow = new BaseRibbonButton(new CGRect(btn.Frame.Width, 0, ArrowWidth, Frame.Height))
			{
				AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.MinXMargin,
				Title = "▾"
			};
			arrow.SetButtonType(NSButtonType.MomentaryPushIn);
			arrow.Bind("Enabled", this, "enabled", ObjectHelper.NSDictionaryEmpty);
			arrow.Activated += (sender, e) => ShowDropDown(arrow);

			foreach (var view in Subviews)
				view.RemoveFromSuperview();
			AddSubview(btn);
			AddSubview(arrow);
		}
	}
}
