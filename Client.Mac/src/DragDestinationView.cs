using System;
using AppKit;
using Foundation;

namespace Client
{
	/// <summary>
	/// The area files are dropped on (the TFTP view's download and upload targets): its owner
	/// registers the drag types it takes, tells what a drag would do and takes the drop.
	/// </summary>
	[Register("DragDestinationView")]
	public class DragDestinationView : NSView
	{
		public DragDestinationView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DragDestinationView(NSCoder coder) : base(coder)
		{
		}

		/// <summary>Tells which operation a drag entering the area would get.</summary>
		public event Func<NSDraggingInfo, NSDragOperation> ValidateDragContent;

		/// <summary>Takes the dropped content; false when it was not taken.</summary>
		public event Func<NSDraggingInfo, bool> Drop;

		public override NSDragOperation DraggingEntered(NSDraggingInfo sender) => ValidateDragContent?.Invoke(sender) ?? NSDragOperation.None;

		public override NSDragOperation DraggingUpdated(NSDraggingInfo sender) => DraggingEntered(sender);

		public override bool PerformDragOperation(NSDraggingInfo sender) => Drop?.Invoke(sender) ?? false;
	}
}
