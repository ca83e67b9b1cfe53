/*
 * Native-backed view class for the RSA SecurID credential prompt, registered under its own name so
 * nib loading can create it.
 */
using System;
using AppKit;
using Client;
using Foundation;
using static Client.Resources;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RSASecurIDCredentialPromptView")]
    public class RSASecurIDCredentialPromptView : BaseView
    {
        public RSASecurIDCredentialPromptView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RSASecurIDCredentialPromptView(NSCoder coder) : base(coder)
        {
        }
    }
}
