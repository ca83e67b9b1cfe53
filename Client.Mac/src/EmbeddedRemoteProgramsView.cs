/*
 * Registers an AppKit view with the Objective-C runtime, supplying the handle and initWithCoder
 * constructors used when it is wrapped or loaded from a nib; ClearBinding releases nothing.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register(nameof(EmbeddedRemoteProgramsView))]
	public class EmbeddedRemoteProgramsView : BaseView
	{

		public EmbeddedRemoteProgramsView(IntPtr handle) : base (handle) { }

		[Export("initWithCoder:")]
		public EmbeddedRemoteProgramsView(NSCoder coder) : base (coder) { }

        #region clear_binding

        void ClearBinding()
        { }

        #endregion

    }

}
