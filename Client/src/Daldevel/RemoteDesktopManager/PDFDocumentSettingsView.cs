/*
 * Code-side class for the PDF document settings view, registered under that name for nib loading;
 * it adds nothing to BaseView.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register("PDFDocumentSettingsView")]
    public class PDFDocumentSettingsView : Client.BaseView
    {
        public PDFDocumentSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        public PDFDocumentSettingsView(Foundation.NSCoder coder) : base(coder)
        {
        }

        private void UnglueOutlet()
        {
        }
    }
}
