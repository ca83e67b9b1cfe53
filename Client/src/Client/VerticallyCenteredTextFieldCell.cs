/*
 * Shrinks the area a text field cell draws into to the height its content needs, then moves that
 * area down by half the spare height so the text sits vertically centered.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Security;
using Foundation;
using AppKit;
using ObjCRuntime;
using CoreGraphics;

namespace Client
{
	[Register("VerticallyCenteredTextFieldCell")]
	public class VerticallyCenteredTextFieldCell : NSTextFieldCell
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public VerticallyCenteredTextFieldCell(IntPtr handle) : base(handle)
		{
		}

		public VerticallyCenteredTextFieldCell(string aString) : base(aString)
		{
		}

		public VerticallyCenteredTextFieldCell(NSImage image) : base(image)
		{
		}

		public VerticallyCenteredTextFieldCell()
		{
		}

		public VerticallyCenteredTextFieldCell(NSCoder coder) : base(coder)
		{
		}

		public VerticallyCenteredTextFieldCell(NSObjectFlag t) : base(t)
		{
		}
		
		/// <summary>
		/// If the content is as tall as the default drawing rectangle or taller, the rectangle is
		/// returned unchanged. Otherwise, with a height of 30 and text needing 18, the 12 points to
		/// spare give a height of 18 with Y moved by 6.
		/// </summary>
		public override CGRect DrawingRectForBounds(CGRect theRect)
		{
			CGRect retValue = base.DrawingRectForBounds(theRect);

			CGRect newRect = new CGRect();
			CGSize textSize = this.CellSizeForBounds(theRect);

			nfloat heightDelta = retValue.Size.Height - textSize.Height;

			newRect.Height = retValue.Height;
			newRect.Y = retValue.Y;

			if (heightDelta > (nfloat)0)
			{
				newRect.Height -= heightDelta;
				newRect.Y += heightDelta / (nfloat)2;
			}

			// X and width come from the default rectangle, so horizontal layout is left as it was.
			return new CGRect(retValue.X, newRect.Y, retValue.Width, newRect.Height);
		}
	}
}
