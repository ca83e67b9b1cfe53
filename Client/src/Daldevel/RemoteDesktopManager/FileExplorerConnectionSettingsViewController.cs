/*
 * Settings editor for file explorer connections. It binds the remote password field to the file
 * explorer model's WorkingPassword, and its two browse actions write a local folder or a selected
 * host into the model.
 */
using System;

using Foundation;
using AppKit;

using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("FileExplorerConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(FileExplorerConnectionTypeDescriptor))]
    public class FileExplorerConnectionSettingsViewController : BaseSettingsViewController
    {
		public new FileExplorerConnectionSettingsView View
		{
			get
			{
				return (FileExplorerConnectionSettingsView)base.View;
			}
		}

		[Outlet]
		Client.Controls.RDMPasswordView cvPasswordRemote { get; set; }

        public FileExplorerConnectionSettingsViewController (IntPtr handle) : base (handle)
        {
        }
        
		[Export ("initWithCoder:")]
		public FileExplorerConnectionSettingsViewController (NSCoder coder) : base (coder)
        {
        }

		public FileExplorerConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "settings_connection_fileexplorer", NSBundle.MainBundle)
		{		
		}

		/// <summary>
		/// The password field's editability follows the connection model's editable flag.
		/// </summary>
		public override void AwakeFromNib()
		{
			cvPasswordRemote.TextField.Bind(new NSString("value"), ConnectionModel.FileExplorer, "WorkingPassword", ObjectHelper.NSDictionaryEmpty);
			cvPasswordRemote.Bind(new NSString("editable"), ConnectionModel, "editable", ObjectHelper.NSDictionaryEmpty);
		}

		[Action ("btnBrowseClick:")]
		void btnBrowseClick(Foundation.NSObject sender)
		{
			// Only the first selected folder is stored, so the callback expects at least one
			// entry.
			DialogHelper.ShowOpenDirectoryPanel(false, true, (folders) =>
			{
				ConnectionModel.FileExplorer.Folder = folders[0];
			});
		}

		[Action ("btnBrowseRemoteClick:")]
		void btnBrowseRemoteClick(Foundation.NSObject sender)
		{
			// When SelectHost returns null, the model's existing host is left unchanged.
			var host = Kernel.UIService.SelectHost();

			if (host != null)
			{
                ConnectionModel.FileExplorer.Host = host;
			}
		}

		/// <summary>
		/// Disposes the native outlet and nulls it, so repeated calls do nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (cvPasswordRemote != null)
			{
				cvPasswordRemote.Dispose();
				cvPasswordRemote = null;
			}
		}
	}
}
