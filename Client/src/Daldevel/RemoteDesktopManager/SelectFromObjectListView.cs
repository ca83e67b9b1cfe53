/*
 * View for the object-picking dialog, created from a native handle or decoded from a nib through
 * initWithCoder.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class SelectFromObjectListView : BaseView
	{
		public SelectFromObjectListView(nint handle) : base(handle) { }

		[Export("initWithCoder:")]
		public SelectFromObjectListView(NSCoder coder) : base(coder) { }
	}
}
