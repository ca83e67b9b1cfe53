/*
 * Declares the view class registered as "TaskTriggerView". It has no outlets and only forwards its
 * handle and coder constructors to BaseView.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TaskTriggerView")]
    public class TaskTriggerView : BaseView
    {
        #region Properties

        void ReleaseDesignerOutlets()
        {
        }

        #endregion

        #region Constructors

        public TaskTriggerView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TaskTriggerView(NSCoder coder)
            : base(coder)
        {
        }

        #endregion
    }
}
