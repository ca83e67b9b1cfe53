using System;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Sheet for adding or editing one trigger of a registered task, as TaskActionViewController does for an action.
    /// </summary>
    [Register("TaskTriggerViewController")]
    public class TaskTriggerViewController : BaseViewController
    {
        #region Outlets

        [Outlet]
        HeaderView hvHeaderView { get; set; }

        #endregion

        #region Properties

        void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        /// <summary>
        /// The model is created lazily around _localTrigger, which the constructor already set.
        /// </summary>
        [Export("triggerModel")]
        public RemoteTaskTriggerModel TriggerModel => localTriggerModel ?? (localTriggerModel = new RemoteTaskTriggerModel(_localTrigger));
        RemoteTaskTriggerModel localTriggerModel;
        readonly RemoteTaskTrigger _localTrigger;

        public TaskTriggerView View => (TaskTriggerView)base.View;

        #endregion

        #region Constructors

        public TaskTriggerViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TaskTriggerViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Add mode starts from a blank trigger.
        /// </summary>
        public TaskTriggerViewController() : base("TaskTriggerViewController", NSBundle.MainBundle)
        {
            _localTrigger = new RemoteTaskTrigger();
        }

        public TaskTriggerViewController(RemoteTaskTrigger trigger) : base("TaskTriggerViewController", NSBundle.MainBundle)
        {
            // Edit mode works on a copy; the caller swaps it in only after OK.
            _localTrigger = trigger.Copy();
        }

        #endregion

        #region BaseViewController

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.RibbonTaskSchedulerLarge;
            hvHeaderView.Title = UIResources.lblTriggers;
        }

        #endregion
    }
}
