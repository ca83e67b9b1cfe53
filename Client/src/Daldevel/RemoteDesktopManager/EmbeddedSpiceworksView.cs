/*
 * A registered AppKit view that only passes its native-handle and initWithCoder: constructors to
 * BaseView and has no outlets.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedSpiceworksView")]
    public class EmbeddedSpiceworksView : BaseView
    {
        public EmbeddedSpiceworksView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmbeddedSpiceworksView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
