/*
 * Native view for the RDP credential prompt, registered under its Objective-C name so a nib can
 * create it. Both constructors forward to BaseView without extra setup, and ReleaseDesignerOutlets
 * is empty because the view holds no outlets.
 */
using System;
using FreeRDP;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils.Mac;
using static Daldevel.RemoteDesktopManager.Kernel;
using WebKit;
using System.Windows.Forms;
using Client;
using CoreGraphics;
using System.Runtime.CompilerServices;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDPCredentialPromptView")]
    public class RDPCredentialPromptView : BaseView
    {
        public RDPCredentialPromptView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDPCredentialPromptView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
