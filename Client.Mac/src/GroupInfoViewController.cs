/*
 * Controller for the group details page. It loads the GroupInfoView nib and sets the header image
 * and title on wake. On OK it runs the base check first, then checks that the group name is filled
 * in and not already taken.
 */
using System;
using Client;
using Client.Scaffolds;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("GroupInfoViewController")]
	public class GroupInfoViewController : BaseViewController
	{
		public GroupInfoViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public GroupInfoViewController(NSCoder coder) : base(coder)
		{
		}

		public GroupInfoViewController(GroupInfoEntityModel groupInfoModel) : base("GroupInfoView", NSBundle.MainBundle)
		{
			Model = groupInfoModel;
		}

		#region Properties
		[Outlet]
		HeaderView hvHeaderView { get; set; }
		#endregion

		void DisposeViews()
		{
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}

		#region Properties
		[Export("model")]
		public GroupInfoEntityModel Model { get; set; }

		public new GroupInfoView View { get { return (GroupInfoView)base.View; } }
		#endregion

		#region NSView Methods
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			hvHeaderView.Image = ImageResources.DashboardSecurityGroupLarge;
			hvHeaderView.Title = UIResources.FrmGroupInfo_WizardTitle;
		}
		#endregion  

		#region Base Methods
		public override bool OnBeforeOKClick()
		{
			// The base check runs first; the name checks run only if it passes.
			if (base.OnBeforeOKClick())
			{
	            return MandatoryFieldsValid();
			}

			return false;
		}
		#endregion
        
        /// <summary>
        /// Checks in order and stops at the first failure, showing its message. A null or empty
        /// name fails before DuplicateExists is called, so that check always receives a non-empty
        /// name. DuplicateExists also receives the group's own ID.
        /// </summary>
        bool MandatoryFieldsValid()
        {
            if (string.IsNullOrEmpty(Model.Name))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheGroupNameIsRequired);
                return false;
            }
            
            if (GroupInfoManager.DuplicateExists(Model.Name, Model.GroupInfoEntity.ID, SecurityManager.DefaultManager))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheGroupAlreadyExists);
                return false;
            }

            return true;
        }
	}
}
