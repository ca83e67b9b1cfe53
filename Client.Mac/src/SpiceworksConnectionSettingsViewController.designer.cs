using System;
using AppKit;
using Foundation;
using CoreGraphics;

using Client;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SpiceworksConnectionSettingsViewController")]
	[EditorForTypeDescriptor(typeof(SpiceworksConnectionTypeDescriptor))]
	public partial class SpiceworksConnectionSettingsViewController : BaseSettingsViewController
	{
		public SpiceworksConnectionSettingsViewController (IntPtr handle) : base (handle)
		{
		    
        }
        
        [Export ("initWithCoder:")]
        public SpiceworksConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }
        
        public SpiceworksConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "SpiceworksConnectionSettingsView", NSBundle.MainBundle)
        {
        }
	    
	    public new SpiceworksConnectionSettingsView View 
	    {
            get { return (SpiceworksConnectionSettingsView)base.View; }
	    }

        public override void AwakeFromNib() 
        {
            base.AwakeFromNib();
            
			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;
			
            pvPassword.TextField.Bind("value", ConnectionModel.Spiceworks, "Password", ObjectHelper.NSDictionaryEmpty);            
			SetSpiceworksView();
        }
        
        private void SetSpiceworksView()
        {
            switch (ConnectionModel.Spiceworks.Mode)
            {
				case SpiceworksMode.Dashboard:
				default:
					rbDashboard.State = NSCellStateValue.On;
					rbGroup.State = NSCellStateValue.Off;
					rbDevice.State = NSCellStateValue.Off;
					rbHelpDesk.State = NSCellStateValue.Off;
					butGroupLink.Enabled = false;
					butDeviceLink.Enabled = false;
					break;
				case SpiceworksMode.Group:
					rbDashboard.State = NSCellStateValue.Off;
					rbGroup.State = NSCellStateValue.On;
					rbDevice.State = NSCellStateValue.Off;
					rbHelpDesk.State = NSCellStateValue.Off;
					butGroupLink.Enabled = true;
					butDeviceLink.Enabled = false;
					break;
				case SpiceworksMode.Device:
					rbDashboard.State = NSCellStateValue.Off;
					rbGroup.State = NSCellStateValue.Off;
					rbDevice.State = NSCellStateValue.On;
					rbHelpDesk.State = NSCellStateValue.Off;
					butGroupLink.Enabled = false;
					butDeviceLink.Enabled = true;
					break;
				case SpiceworksMode.HelpDesk:
					rbDashboard.State = NSCellStateValue.Off;
					rbGroup.State = NSCellStateValue.Off;
					rbDevice.State = NSCellStateValue.Off;
					rbHelpDesk.State = NSCellStateValue.On;
					butGroupLink.Enabled = false;
					butDeviceLink.Enabled = false;
					break;
            }            
        }
        
        private bool ValidateHost(ref string validHost)
        {
            if (txtHost.StringValue.ToLower().StartsWith("http://") || txtHost.StringValue.ToLower().StartsWith("https://"))
            {
                validHost = txtHost.StringValue.EndsWith("/") ? txtHost.StringValue : txtHost.StringValue + "/";
                return true;
            }
            Kernel.UIService.ShowErrorMessage(MsgResources.TheHostRequiresAValidHttpOrHttpsUrl);
            return false;
        }
        
        partial void butDeviceLink_Click(NSObject obj)
        {
            string host = txtHost.StringValue;
            if (!ValidateHost(ref host))
                return;
            string username = txtUsername.StringValue;
            string password = pvPassword.TextField.StringValue;
            SpiceworksSelectDeviceViewController vcDevice = new SpiceworksSelectDeviceViewController(host, username, password);
            var res = DialogHelper.RunSheetForController(vcDevice);
            if (res == System.Windows.Forms.DialogResult.OK)
            {
                var selectedDevice = vcDevice.SelectedObject;
                txtDevice.StringValue = selectedDevice;
                txtGroup.StringValue = vcDevice.SelectedGroup.Name;
                ConnectionModel.Spiceworks.GroupName = vcDevice.SelectedGroup.Name;
                ConnectionModel.Spiceworks.GroupId = vcDevice.SelectedGroup.Id;
                ConnectionModel.Spiceworks.DeviceName = selectedDevice;
                ConnectionModel.Spiceworks.DeviceId = vcDevice.SelectedDevice.Id;
            }
        }
        
        partial void butGroupLink_Click(NSObject obj)
        {
            string validHost = txtHost.StringValue;
            if (!ValidateHost(ref validHost))
                return;
            string username = txtUsername.StringValue;
            string password = pvPassword.TextField.StringValue;
            SpiceworksSelectGroupController vcGroup = new SpiceworksSelectGroupController(validHost, username, password);
            var res = DialogHelper.RunSheetForController(vcGroup);
            if (res == System.Windows.Forms.DialogResult.OK)
            {
                var selectedGroup = vcGroup.SelectedObject;
                txtGroup.StringValue = selectedGroup;
				ConnectionModel.Spiceworks.GroupName = selectedGroup;
                ConnectionModel.Spiceworks.GroupId = vcGroup.SelectedGroup.Id;
            }
		}
		
        partial void rbType_Click(NSObject obj)
        {
			var tag = (long)((NSButton)obj).Tag;
            switch (tag)
            {
				case 1:
					ConnectionModel.Spiceworks.Mode = SpiceworksMode.Group;
					break;
				case 2:
					ConnectionModel.Spiceworks.Mode = SpiceworksMode.Device;
					break;
				case 3:
					ConnectionModel.Spiceworks.Mode = SpiceworksMode.HelpDesk;
					break;
	            default:
					ConnectionModel.Spiceworks.Mode = SpiceworksMode.Dashboard;
					break;
            }
			SetSpiceworksView();
        }

        [Outlet]
        NSButton butDeviceLink { get; set; }

        [Outlet]
        NSButton butGroupLink { get; set; }

        [Outlet]
        RDMPasswordView pvPassword { get; set; }

        [Outlet]
        NSButton rbDashboard { get; set; }

        [Outlet]
        NSButton rbDevice { get; set; }

        [Outlet]
        NSButton rbGroup { get; set; }

        [Outlet]
        NSButton rbHelpDesk { get; set; }

        [Outlet]
        NSTextField txtDevice { get; set; }

        [Outlet]
        NSTextField txtGroup { get; set; }

        [Outlet]
        NSTextField txtHost { get; set; }

        [Outlet]
        NSTextField txtUsername { get; set; }

        [Action("butDeviceLink_Click:")]
        partial void butDeviceLink_Click(NSObject obj);

        [Action("butGroupLink_Click:")]
        partial void butGroupLink_Click(NSObject obj);

        [Action("rbType_Click:")]
        partial void rbType_Click(NSObject obj);

        void ReleaseDesignerOutlets()
        {
            if (butDeviceLink != null)
            {
                butDeviceLink.Dispose();
                butDeviceLink = null;
            }

            if (butGroupLink != null)
            {
                butGroupLink.Dispose();
                butGroupLink = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (rbDashboard != null)
            {
                rbDashboard.Dispose();
                rbDashboard = null;
            }

            if (rbDevice != null)
            {
                rbDevice.Dispose();
                rbDevice = null;
            }

            if (rbGroup != null)
            {
                rbGroup.Dispose();
                rbGroup = null;
            }

            if (rbHelpDesk != null)
            {
                rbHelpDesk.Dispose();
                rbHelpDesk = null;
            }

            if (txtDevice != null)
            {
                txtDevice.Dispose();
                txtDevice = null;
            }

            if (txtGroup != null)
            {
                txtGroup.Dispose();
                txtGroup = null;
            }

            if (txtHost != null)
            {
                txtHost.Dispose();
                txtHost = null;
            }

            if (txtUsername != null)
            {
                txtUsername.Dispose();
                txtUsername = null;
            }
        }
	}

    [Register("SpiceworksConnectionSettingsView")]
    public class SpiceworksConnectionSettingsView : BaseView
    {
        public SpiceworksConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }
        
        [Export("initWithCoder:")]
        public SpiceworksConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
    
}
