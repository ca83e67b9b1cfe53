/*
 * Registers an empty SelectGroup view class so it can be created from a nib or a handle.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectGroup")]
	public class SelectGroup : BaseView
	{
		public SelectGroup (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SelectGroup (NSCoder coder) : base (coder)
		{
		}

		private void ReleaseDesignerOutlets ()
		{
		}
	}
}
