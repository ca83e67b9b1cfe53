/*
 * Native view class for the door code edit sheet. It can be built from a handle or decoded from a
 * nib archive.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EditDoorCodeValueView")]
    public class EditDoorCodeValueView : BaseView
    {
        public EditDoorCodeValueView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EditDoorCodeValueView(NSCoder coder) : base(coder)
        {
        }
    }
}
