/*
 * Registers this view with the Objective-C runtime and provides the handle and coder constructors
 * that nib loading needs; it adds nothing to Client.BaseView.
 */
using System;
using AppKit;
using Foundation;
using Client.Controls.Graphics;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RSASecurIDCredentialPromptView")]
    public partial class RSASecurIDCredentialPromptView : Client.BaseView
    {
        public RSASecurIDCredentialPromptView(nint handle) : base(handle)
        {
        }
        [Export ("initWithCoder:")]
        public RSASecurIDCredentialPromptView(NSCoder coder) : base(coder)
        {
        }
    }
}
