/*
 * Supplies an empty, overridable base for tab-selection callbacks and a button cell that paints a
 * bezel only for the selected tab. That bezel is a shared gradient drawn three times, the last two
 * with a dark gray shadow cast left, then right.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;

namespace Client.Controls
{
	/// <summary>
	/// Every member is an empty virtual, so subclasses override only the callbacks they need.
	/// </summary>
	public class RDMTabBarDelegate : IDisposable
	{
		/// <summary>
		/// Will select tab
		/// </summary>
		public virtual void WillSelectTab (int index)
		{
		}

		/// <summary>
		/// Did select tab
		/// </summary>
		public virtual void DidSelectTab (int index)
		{
		}

		public virtual void Dispose ()
        {
        }
	}

	public class RDMTabBarButtonCell : NSButtonCell
	{
		public RDMTabBarButtonCell ()
		{
			BezelStyle = NSBezelStyle.TexturedRounded;
		}

		/// <summary>
		/// Returning the current state means a click never toggles the cell, so its state must be
		/// set elsewhere.
		/// </summary>
		public override nint NextState => (nint)(int)State;

		public override void DrawBezelWithFrame (CGRect frame, NSView controlView)
		{
			if (State == NSCellStateValue.On) {

				// Saving and restoring stops the shadow set below from affecting later drawing.
				NSGraphicsContext.CurrentContext.SaveGraphicsState ();

				// Draw gradient
				RDMTabBarView.TabBarItemGradient.DrawInRect (frame, -90);

				// Draw left edge (highlight)
				var shadow = new NSShadow () { ShadowOffset = new CGSize (1, 0) };
				shadow.ShadowBlurRadius = 2;
				shadow.ShadowColor = NSColor.DarkGray;
				shadow.Set ();
				RDMTabBarView.TabBarItemGradient.DrawInRect (frame, -90);

				// Draw right edge (shadow)
				shadow.ShadowOffset = new CGSize (-1, 0);
				shadow.Set ();
				RDMTabBarView.TabBarItemGradient.DrawInRect (frame, -90);

				NSGraphicsContext.CurrentContext.RestoreGraphicsState ();
			}
		}
	}
}
