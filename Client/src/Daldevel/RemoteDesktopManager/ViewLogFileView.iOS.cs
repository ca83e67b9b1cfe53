/*
 * Registers a BaseView subclass as ViewLogFileView so nib loading can build it;
 * ViewLogFileViewController casts its root view to this type.
 */
using AppKit;
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ViewLogFileView")]
    public class ViewLogFileView : BaseView
    {
        public ViewLogFileView(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ViewLogFileView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
