using System;
using AppKit;
using Foundation;

namespace Client
{
	/// <summary>
	/// The attachment tiles of an entry: a collection view that tells of a double click (the list opens the attachment).
	/// </summary>
	[Register("AttachmentCollectionView")]
	public class AttachmentCollectionView : NSCollectionView
	{
		public AttachmentCollectionView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public AttachmentCollectionView(NSCoder coder) : base(coder)
		{
		}

		public event EventHandler OnDoubleClick;

		public override void MouseDown(NSEvent theEvent)
		{
			base.MouseDown(theEvent);

			if (theEvent.ClickCount == 2)
			{
				OnDoubleClick?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// The prototype tile of AttachmentCollectionView: one attachment's icon and name.
	/// </summary>
	[Register("AttachmentCollectionItem")]
	public class AttachmentCollectionItem : NSCollectionViewItem
	{
		public AttachmentCollectionItem(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public AttachmentCollectionItem(NSCoder coder) : base(coder)
		{
		}
	}
}
