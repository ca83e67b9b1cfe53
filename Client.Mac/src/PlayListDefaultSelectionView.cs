/*
 * Registers this view with the Objective-C runtime, with the constructors used to create it from a
 * handle or an archive.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PlayListDefaultSelectionView")]
	public class PlayListDefaultSelectionView : Client.BaseView
	{
		#region Constructors
		public PlayListDefaultSelectionView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PlayListDefaultSelectionView(NSCoder coder) : base(coder)
		{
		}

		
		#endregion
	}
}
