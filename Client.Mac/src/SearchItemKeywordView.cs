/*
 * Registers SearchItemKeywordView under that Objective-C name and supplies the handle and coder
 * constructors the runtime needs to create it from a nib.
 */
using System;
using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SearchItemKeywordView")]
	public class SearchItemKeywordView : BaseView
	{
		public SearchItemKeywordView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SearchItemKeywordView (NSCoder coder) : base (coder)
		{
		}
    }
}
