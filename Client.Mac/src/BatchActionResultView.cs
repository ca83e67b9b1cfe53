/*
 * Managed wrapper for the native view registered as BatchActionResultView; the runtime builds it
 * either from an existing handle or from a nib.
 */
using System;
using Client;

using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("BatchActionResultView")]
    public class BatchActionResultView : BaseView
    {
        public BatchActionResultView(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BatchActionResultView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
