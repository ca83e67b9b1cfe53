/*
 * A registered AppKit view adding nothing to BaseView but the native-handle and initWithCoder:
 * constructors; there are no outlets to release.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("HtmlEditorDocumentSettingsView")]
    public class HtmlEditorDocumentSettingsView : BaseView
    {
        public HtmlEditorDocumentSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HtmlEditorDocumentSettingsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
