using System;
using AppKit;
using Foundation;
using CoreGraphics;

using Client;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Dropbox.Api.Users;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DropBoxConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(DropBoxExplorerConnectionTypeDescriptor))]
    public partial class DropBoxConnectionSettingsViewController : BaseSettingsViewController
    {
        public DropBoxConnectionSettingsViewController (IntPtr handle) : base (handle)
        {
            
        }
        
        [Export ("initWithCoder:")]
        public DropBoxConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }
        
        public DropBoxConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "DropBoxConnectionSettingsView", NSBundle.MainBundle)
        {
        }

		public string UserToken { get; set; }

		
		string _userToken = string.Empty;
		public new DropBoxConnectionSettingsView View 
		{
			get { return (DropBoxConnectionSettingsView)base.View; }
		}
        
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
	
            
			LoadValues();
            			
			if (string.IsNullOrEmpty(UserToken))
				this.lblAccountStatus.StringValue = MsgResources.TheAccountNotValidatedYet;
			else
				this.lblAccountStatus.StringValue = string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, this.txtEmail.StringValue);
		}
      
		public override bool OnBeforeOKClick()
		{
			if (ConnectionEditMode == ConnectionEditMode.New)
			{
				if (string.IsNullOrEmpty(this.txtEmail.StringValue))
				{
					ModernMessageBox.ShowMessage(MsgResources.YourDropboxAccountEmailIsRequired, null, MessageBoxIcon.Warning);
					return false;
				}
			}
			return true;
		}
        
        void ValidateDropBoxMembership(object[] objs)
        {
            ConnectionModel.DropBox.LocalPath = objs[0].ToString();
            txtLocalPath.StringValue = objs[0].ToString();
        }  

        void LoadValues()
        {
            UserToken = _userToken = ConnectionModel.DropBox.UserToken;
            txtEmail.StringValue = ConnectionModel.DropBox.Email;
        }

        void Validate()
        {
            if (!DropBoxConnectionDataSource.ValidateAccessToken(_userToken))
            {
                _userToken = DropBoxManager.GetAccessToken();
            }
            
            if (string.IsNullOrEmpty(_userToken))
                return;
            
            try
            {
                FullAccount fullAccount = DropBoxManager.GetDropBoxClient(_userToken).Users.GetCurrentAccountAsync().Result;
                
                txtEmail.StringValue = fullAccount.Email;
	            ConnectionModel.DropBox.Email = fullAccount.Email;
	            ConnectionModel.DropBox.UserToken = _userToken;
                this.lblAccountStatus.StringValue = string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, this.txtEmail.StringValue);
            }
            catch (Exception ex)
            {
                this.lblAccountStatus.StringValue = MsgResources.TheAccountNotValidatedYet;
                ModernMessageBox.ShowMessage(ex.GetBaseException().Message, null, MessageBoxIcon.Warning);
            }
        }

        partial void butValidate_Click(NSObject obj)
        {
            Validate();
        }

        void OnLocalPathSelected(string[] paths)
        {
            ValidateDropBoxMembership(paths);
        }

        [Outlet]
        NSTextField lblAccountStatus { get; set; }

        [Outlet]
        NSTextField txtEmail { get; set; }

        [Outlet]
        NSTextField txtLocalPath { get; set; }

        [Action("butValidate_Click:")]
        partial void butValidate_Click(NSObject obj);

        void ReleaseDesignerOutlets()
        {
            if (lblAccountStatus != null)
            {
                lblAccountStatus.Dispose();
                lblAccountStatus = null;
            }

            if (txtLocalPath != null)
            {
                txtLocalPath.Dispose();
                txtLocalPath = null;
            }

            if (txtEmail != null)
            {
                txtEmail.Dispose();
                txtEmail = null;
            }
        }
    }

    [Register("DropBoxConnectionSettingsView")]
    public class DropBoxConnectionSettingsView : BaseView
    {
        public DropBoxConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }
        
        [Export("initWithCoder:")]
        public DropBoxConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
