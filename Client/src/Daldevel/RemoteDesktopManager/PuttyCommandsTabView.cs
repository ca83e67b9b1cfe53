using System;

using Foundation;
using AppKit;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	// Register a view in the nib so that it can be instantiated in code

	[Register ("PuttyCommandsTabView")]
	public class PuttyCommandsTabView : global::Client.BaseView
	{
		// System
		public PuttyCommandsTabView (IntPtr handle) : base (handle)
		{
		}
		
		/// <summary>
		/// Required so that the view can be loaded from the nib archive through initWithCoder.
		/// </summary>
		[Export ("initWithCoder:")]
		public PuttyCommandsTabView (NSCoder coder) : base(coder)
		{
		}

	}
}
