/*
 * Registers AddKeywordView with the Objective-C runtime for nib loading; both constructors only
 * hand the native handle or the unarchiving coder to BaseView and add no state.
 */
using System;
using AppKit;
using Client;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Resources;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AddKeywordView")]
	public class AddKeywordView : BaseView
    {
        public AddKeywordView (nint handle) : base (handle)
        {
		}

		[Export ("initWithCoder:")]
		public AddKeywordView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
    }
}
