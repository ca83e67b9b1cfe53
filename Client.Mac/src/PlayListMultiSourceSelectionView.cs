/*
 * Registers a BaseView subclass with the Objective-C runtime; it adds no state or behaviour beyond
 * its base.
 */
using System;
using AppKit;
using Client;
using Core.Console.MultiSession;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PlayListMultiSourceSelectionView")]
	public partial class PlayListMultiSourceSelectionView : BaseView
	{

		public PlayListMultiSourceSelectionView(nint handle) : base(handle)
		{
		}


		/// <summary>
		/// Used when AppKit unarchives the view from a nib.
		/// </summary>
		[Export("initWithCoder:")]
		public PlayListMultiSourceSelectionView(NSCoder coder) : base (coder)
		{
		}

	}
}
