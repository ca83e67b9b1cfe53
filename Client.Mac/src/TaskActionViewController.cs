/*
 * Runs the sheet for a single task action. The parameterless constructor starts a new action. The
 * other constructor works on a copy of an existing action, so the caller's instance changes only
 * if it takes the result. Both are exposed through the lazily built ActionModel. OK needs a
 * non-empty program or script path, which is enforced by a binding on the OK button and again by
 * CheckConditions.
 */
using System;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils.Mac;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TaskActionViewController")]
    public class TaskActionViewController : BaseViewController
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

        [Export("actionModel")]
        public RemoteTaskActionModel ActionModel => localActionModel ?? (localActionModel = new RemoteTaskActionModel(_localAction));
        RemoteTaskActionModel localActionModel;
        readonly RemoteTaskAction _localAction;

        public TaskActionView View => (TaskActionView)base.View;

        #endregion

        #region Constructors

        public TaskActionViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TaskActionViewController(NSCoder coder)
            : base(coder)
        {
        }

        public TaskActionViewController() : base("TaskActionViewController", NSBundle.MainBundle)
        {
            _localAction = new RemoteTaskAction();
        }

        public TaskActionViewController(RemoteTaskAction action) : base("TaskActionViewController", NSBundle.MainBundle)
        {
            // Copying means a cancelled sheet leaves the passed action untouched.
            _localAction = action.Copy();
        }

        #endregion

        #region BaseViewController

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.RibbonTaskSchedulerLarge;
            hvHeaderView.Title = UIResources.FrmTaskAction_WizardTitle;

            // The OK button is enabled only while ActionModel.Path passes
            // IsNotNullNorEmptyTransformer. The binding is made only when the controller runs
            // inside a dialog host.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Bind("enabled".ToNSString(), ActionModel, "Path", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            return CheckConditions();
        }

        #endregion

        /// <summary>
        /// Shows an error and blocks OK when the path is null or empty.
        /// </summary>
        bool CheckConditions()
        {
            if (string.IsNullOrEmpty(ActionModel.Path))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.YouMustSpecifyThePathToAProgramOrScript, false);
                return false;
            }
            return true;
        }
    }
}
