/*
 * Registers a view under the Objective-C name LastPassPassphraseView so a nib can create it; it
 * only forwards its constructors to BaseView.
 */
using System;

using CoreGraphics;

using AppKit;
using Foundation;
using Core.Graphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("LastPassPassphraseView")]
    public class LastPassPassphraseView : BaseView
    {
        public LastPassPassphraseView(IntPtr handle) : base(handle) {}

        [Export("initWithCoder:")]
        public LastPassPassphraseView(NSCoder coder) : base(coder) {}

        void ReleaseDesignerOutlets() { }
    }
}
