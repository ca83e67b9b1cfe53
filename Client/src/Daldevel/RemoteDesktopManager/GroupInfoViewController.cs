/*
 * Drives the group-information page of a dialog. It holds a GroupInfoEntityModel that bindings see
 * under the key model, and it sets the header image and title once the nib loads. When OK is
 * pressed it asks Client.BaseViewController first, then requires a non-empty group name and
 * rejects one that GroupInfoManager reports as a duplicate. Either rejection shows a validation
 * message and returns false.
 */
using System;

using Client.Core;
using Client.Scaffolds;
using Client.ViewControllers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

using MSTSCLib;

namespace Daldevel.RemoteDesktopManager
{
    [Register("GroupInfoViewController")]
    public class GroupInfoViewController : Client.BaseViewController
    {
        GroupInfoEntityModel modelHolder;
        Client.HeaderView headerViewHolder;

        #region Constructors
        public GroupInfoViewController(IntPtr handle) : base(handle)
        {
            
        }

        [Export("initWithCoder:")]
        public GroupInfoViewController(NSCoder coder) : base(coder)
        {
            
        }

        /// <summary>
        /// Only this constructor sets Model; after the handle or coder constructors it stays null,
        /// and ValidateGroupInfo would throw when it reads Model.Name.
        /// </summary>
        public GroupInfoViewController(GroupInfoEntityModel groupInfoModel) : base("GroupInfoViewController", NSBundle.MainBundle)
        {
            Model = groupInfoModel;
        }
        #endregion

        #region Properties

        [Export("model")]
        public GroupInfoEntityModel Model
        {
            get
            {
                return modelHolder;
            }
            set
            {
                modelHolder = value;
            }
        }

        #endregion
        public new GroupInfoView View
        {
            get
            {
                return (GroupInfoView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The nib connects the hvHeaderView outlet before AwakeFromNib runs, so this is the
            // earliest point where the header can be filled in.
            hvHeaderView.Image = ImageResources.DashboardSecurityGroupLarge;
            hvHeaderView.Title = UIResources.FrmGroupInfo_WizardTitle;
        }

        public override bool OnBeforeOKClick()
        {
            // Name validation, and its messages, happen only after the base check passes.
            if (base.OnBeforeOKClick())
            {
                return ValidateGroupInfo();
            }
            return false;
        }

        private bool ValidateGroupInfo()
        {
            // Null and empty both fail, but a name of only spaces passes this check.
            if (String.IsNullOrEmpty(Model.Name))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheGroupNameIsRequired);
                return false;
            }

            // Passes the edited group's own ID along with the name and the default security
            // manager; a true result blocks OK.
            if (GroupInfoManager.DuplicateExists(Model.Name, Model.GroupInfoEntity.ID, SecurityManager.DefaultManager))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheGroupAlreadyExists);
                return false;
            }

            return true;
        }

        [Outlet]
        Client.HeaderView hvHeaderView
        {
            get
            {
                return headerViewHolder;
            }
            set
            {
                headerViewHolder = value;
            }
        }

        void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }
    }
}
