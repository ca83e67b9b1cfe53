/*
 * A registered AppKit view with no behaviour of its own beyond BaseView, offering the
 * native-handle and initWithCoder: constructors and no outlets.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedHtmlEditorView")]
    public class EmbeddedHtmlEditorView : BaseView
    {
        public EmbeddedHtmlEditorView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmbeddedHtmlEditorView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
