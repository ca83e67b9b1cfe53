/*
 * Registers the variable editor's view class with the Objective-C runtime so a nib can create it;
 * it adds nothing to Client.BaseView.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EditDataSourceVariableView")]
    public class EditDataSourceVariableView : Client.BaseView
    {
        public EditDataSourceVariableView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EditDataSourceVariableView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
