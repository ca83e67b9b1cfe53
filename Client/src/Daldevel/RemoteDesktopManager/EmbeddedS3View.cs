/*
 * An AppKit view registered under the name "EmbeddedS3View" for the Objective-C runtime. It can be
 * created from a native handle or decoded from a coder, as when loaded from a nib.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using MarkdownSharp;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedS3View")]
	public class EmbeddedS3View : BaseView
	{
		#region Constructors
		public EmbeddedS3View(nint handle) : base(handle) { }

		[Export("initWithCoder:")]
		public EmbeddedS3View(NSCoder coder) : base(coder) { }

        #endregion
  
        private void CleanupUI()
        {

        }

    }
}
