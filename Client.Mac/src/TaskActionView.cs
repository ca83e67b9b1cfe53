/*
 * Declares the view class that the TaskActionViewController nib creates. It only forwards its two
 * construction paths to BaseView.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TaskActionView")]
    public class TaskActionView : BaseView
    {
        #region Properties

        void ReleaseDesignerOutlets()
        {
        }

        #endregion

        #region Constructors

        public TaskActionView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TaskActionView(NSCoder coder)
            : base(coder)
        {
        }

        #endregion
    }
}
