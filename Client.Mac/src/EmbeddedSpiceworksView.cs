/*
 * Registers a Cocoa view class under the name EmbeddedSpiceworksView, with the handle and
 * initWithCoder constructors the runtime uses to create it.
 */
using System;

using Foundation;
using AppKit;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("EmbeddedSpiceworksView")]
	public class EmbeddedSpiceworksView : Client.BaseView
	{
	    public EmbeddedSpiceworksView (nint handle) : base (handle)
	    {
	    }

	    [Export ("initWithCoder:")]
	    public EmbeddedSpiceworksView (NSCoder coder) : base (coder)
	    {
	    }

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
