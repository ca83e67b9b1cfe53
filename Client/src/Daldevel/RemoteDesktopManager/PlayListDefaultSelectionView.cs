/*
 * Declares a view registered with the Objective-C runtime that adds nothing to BaseView; its two
 * constructors let native code and nib loading create it.
 */
using System;
using Foundation;
using AppKit;
using Core.Interop;

namespace Daldevel.RemoteDesktopManager
{
	#region PlayListDefaultSelectionView
	[Register(nameof(PlayListDefaultSelectionView))]
	public class PlayListDefaultSelectionView : BaseView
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
	#endregion
}
