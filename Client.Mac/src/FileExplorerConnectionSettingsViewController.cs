using System;

using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using AppKit;
using Foundation;


namespace Daldevel.RemoteDesktopManager
{
	// @interface FileExplorerConnectionSettingsViewController : BaseSettingsViewController
	[Register ("FileExplorerConnectionSettingsViewController")]
	[EditorForTypeDescriptor(typeof(FileExplorerConnectionTypeDescriptor))]
	public class FileExplorerConnectionSettingsViewController : BaseSettingsViewController
	{
		#region Ctor

		public FileExplorerConnectionSettingsViewController (IntPtr handle) : base (handle)
		{

		}

		#if XAMMAC2
		[Export("initWithCoder:")]
		#else
        [Export("initWithCoder:"), CompilerGenerated]
        #endif
        public FileExplorerConnectionSettingsViewController(NSCoder coder) : base(coder)
		{

		}

		public FileExplorerConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) 
			: base(descriptor, "settings_connection_fileexplorer", NSBundle.MainBundle) {}

		#endregion

		#region files controls

		[Outlet]
		RDMPasswordView cvPasswordRemote { get; set; }

		[Action("btnBrowseClick:")]
		void BrowseButtonClick(NSObject sender)
		{
			DialogHelper.ShowOpenDirectoryPanel(false, true, directoryPath => ConnectionModel.FileExplorer.Folder = directoryPath[0]);
		}

		[Action("btnBrowseRemoteClick:")]
		void BrowseRemoteButtonClick(NSObject sender)
		{
			var server = Kernel.UIService.SelectHost();

			if (server != null)
			{
				ConnectionModel.FileExplorer.Host = server;
			}
		}

		void ReleasePasswordClick()
		{
			if (cvPasswordRemote != null)
			{
				cvPasswordRemote.Dispose();
				cvPasswordRemote = null;
			}
		}

		#endregion

		public FileExplorerConnectionSettingsView View { get { return (FileExplorerConnectionSettingsView)base.View; } }

		public override void AwakeFromNib()
		{
			cvPasswordRemote.TextField.Bind(new NSString("value"), ConnectionModel.FileExplorer, "password", ObjectHelper.NSDictionaryEmpty);
			cvPasswordRemote.Bind(new NSString("editable"), this, "isEditable", ObjectHelper.NSDictionaryEmpty);
		}
	}
}
