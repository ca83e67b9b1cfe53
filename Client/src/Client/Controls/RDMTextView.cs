/*
 * A text view whose editing and selection can be turned off through two extra flags without
 * changing the AppKit settings underneath. It uses a 13-point system font when loaded from a nib.
 */
using Foundation;
using AppKit;

using CoreGraphics;

namespace Client.Controls
{
	[Register ("RDMTextView")]
	public class RDMTextView : NSTextView
	{
		private bool isEditable = true;
		private bool isSelectable = true;

		[Export ("initWithFrame:")]
		public RDMTextView (CGRect frameRect)  : base (frameRect)
		{
		}

		[Export ("initWithCoder:")]
		public RDMTextView (NSCoder coder) : base (coder)
		{
		}

		public RDMTextView (NSObjectFlag t) : base (t)
		{
		}

		public RDMTextView (System.IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithFrame:textContainer:")]
		public RDMTextView (CGRect frameRect, NSTextContainer container) : base (frameRect, container)
		{
		}

		[Export ("init")]
		public RDMTextView () : base (NSObjectFlag.Empty)
		{
		}
			
		public override bool Editable
		{
			get
			{
				// Reads give the base value only while IsEditable is true. The base setting itself
				// is kept, so turning the flag back on restores it.
				if (IsEditable)
					return base.Editable;
				return false;
			}
		}

		public bool IsEditable
		{
			get { return this.isEditable; }
			set { this.isEditable = value; }
		}

		public bool IsSelectable
		{
			get { return this.isSelectable; }
			set { this.isSelectable = value; }
		}

		public override bool Selectable
		{
			get
			{
				return IsSelectable && base.Selectable;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			this.Font = NSFont.SystemFontOfSize (13);
		}
	}
}
