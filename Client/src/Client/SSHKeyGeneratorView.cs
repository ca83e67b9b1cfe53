/*
 * Declares an AppKit view registered with the Objective-C runtime, with only the two base
 * constructors AppKit uses when it creates the view from native code or unarchives it from a
 * coder.
 */
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using System;
using Daldevel.ResourcesManagement;

namespace Client
{
	[Register ("SSHKeyGeneratorView")]
	public class SSHKeyGeneratorView : BaseView
    {
        public SSHKeyGeneratorView(IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public SSHKeyGeneratorView (NSCoder coder) : base (coder)
        {
        }
    }
}
