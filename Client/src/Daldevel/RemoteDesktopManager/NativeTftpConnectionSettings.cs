/*
 * Connection settings editor: the controller binds a port selector to the FTP part of the
 * connection model, fills host, local path and log path from pickers, and refuses OK when the host
 * is missing. The port bindings are made in AwakeFromNib, after the nib's outlets are connected,
 * and the descriptor constructor loads the nib named after the controller from the main bundle.
 */
using System;
using System.Runtime.CompilerServices;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Register("NativeTftpConnectionSettingsView")]
    public class NativeTftpConnectionSettingsView : BaseView
    {
        public NativeTftpConnectionSettingsView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public NativeTftpConnectionSettingsView(NSCoder coder) : base(coder) { }
    }

    [Register("NativeTftpConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(NativeTftpConnectionTypeDescriptor))]
    public class NativeTftpConnectionSettingsViewController : BaseSettingsViewController
    {
        [Outlet]
        private PortSelectorView psPort { get; set; }
        
        public NativeTftpConnectionSettingsViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public NativeTftpConnectionSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public NativeTftpConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base (descriptor, "NativeTftpConnectionSettingsViewController", NSBundle.MainBundle)
        {}

        new public NativeTftpConnectionSettingsView View
        {
            get { return (NativeTftpConnectionSettingsView) base.View; }
        }

        public override void AwakeFromNib()
        {
			base.AwakeFromNib();
            // 69 is the well-known TFTP port, set on the selector before its bindings are made.
            psPort.DefaultPort = 69;
            // Two bindings: the selector's port follows the FTP model's port property, and its
            // value follows the key path model.ftp.port on this controller.
            psPort.Bind("port", ConnectionModel.FTP ,"port");
            psPort.Bind("value", this, "@self.model.ftp.port");
        }

        [Action("butBrowseHostClick:")]
        private void onBrowseHostClick(NSObject sender)
        {
            var host = Kernel.UIService.SelectHost();
            if (host != null)
                ConnectionModel.FTP.Host = host;	
        }

		[Action("butBrowseLocalPathClick:")]
		private void onBrowseLocalPathClick(NSObject sender)
		{
			DialogHelper.ShowOpenPanel(new string[0], false, false, true, false, string.Empty, (x) =>
			{
				// A null or empty selection leaves the local path unchanged, and only the first
				// chosen path is kept.
				if (x != null && x.Length > 0)
				{
                    ConnectionModel.FTP.LocalPath = x[0];
				}
			}, allowEmptyReturn: true);
		}

        [Action("butBrowseLogFileClick:")]
        private void onBrowseLogFileClick(NSObject sender)
        {
            DialogHelper.ShowSavePanel(FilterConsts.LOG_FILTER, string.Empty, true, true, (x) => 
            {
               // Unlike the local path handler, whatever the panel returns is assigned without a
               // check.
               ConnectionModel.FTP.LogPath= x;
            });
        }

        public override bool OnBeforeOKClick()
        {			
			if (!base.OnBeforeOKClick())
				return false;

            // A blank or whitespace-only host is rejected only when the host repository is not
            // used; for example, Host "  " with UseHostRepository false shows the message and
            // blocks OK.
            if (string.IsNullOrWhiteSpace(ConnectionModel.FTP.Host) && !ConnectionModel.UseHostRepository)
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            return true;
        }

        private void ReleaseDesignerOutlets()
        {
            if (psPort != null)
            {
                psPort.Dispose();
                psPort = null;
            }
        }
    }
}
