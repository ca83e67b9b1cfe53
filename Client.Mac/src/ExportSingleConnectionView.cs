/*
 * Registers an otherwise empty view type for single-connection export, with the handle and
 * nib-decoding constructors and a dispose hook that does nothing.
 */
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ExportSingleConnectionView")]
    public class ExportSingleConnectionView : BaseView
    {
        public ExportSingleConnectionView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ExportSingleConnectionView(NSCoder coder) : base(coder)
        {
        }

        private void InternalDispose()
        {
        }
    }
}
