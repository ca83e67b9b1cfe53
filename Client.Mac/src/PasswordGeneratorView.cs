/*
 * Native-backed view with no logic of its own; the runtime creates it from a handle or unarchives
 * it from a nib through the coder constructor.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PasswordGeneratorView")]
    public class PasswordGeneratorView : BaseView
    {
        public PasswordGeneratorView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public PasswordGeneratorView(NSCoder coder) : base (coder)
        {
        }

        void ReleaseDesignerOutlets ()
        {
        }
    }
}
