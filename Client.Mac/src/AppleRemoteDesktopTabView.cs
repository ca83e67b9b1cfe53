/*
 * A view subclass for the Apple Remote Desktop tab; both constructors only pass the native handle
 * or archive coder on to BaseView.
 */
using AppKit;
using Foundation;
using System;
using System.CodeDom.Compiler;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    public class AppleRemoteDesktopTabView : BaseView
    {
        public AppleRemoteDesktopTabView(IntPtr handle): base(handle)
        {
        }
        
        [Export("initWithCoder:")]
        public AppleRemoteDesktopTabView(NSCoder coder) : base(coder)
        {
        }
    }
}
