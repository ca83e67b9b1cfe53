using Foundation;
using System;
using System.CodeDom.Compiler;
using Client;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	partial class EmbeddedNativeTftpViewController
	{
		[Outlet]
		Client.DragDestinationView downloadDragView { get; set; }


		[Outlet]
		Client.FileExplorerView feLocalFileExplorer { get; set; }


		[Outlet]
		Client.HeaderView hvHeaderView { get; set; }

		[Outlet]
		AppKit.NSView pnlLogs { get; set; }


		[Outlet]
		AppKit.NSSplitView svBottom { get; set; }


		[Outlet]
		AppKit.NSSplitView svMain { get; set; }


		[Outlet]
		Client.TransferView trTransfers { get; set; }


		[Outlet]
		AppKit.NSTextView txtLogs { get; set; }


		[Outlet]
		Client.DragDestinationView uploadDragView { get; set; }
		
		[Action("butBrowseLocalFileClick:")]
		partial void butBrowseLocalFileClick(Foundation.NSObject sender);
		
		[Action("butBrowseLocalFolderClick:")]
		partial void butBrowseLocalFolderClick(Foundation.NSObject sender);
		
		[Action("butDownloadClick:")]
		partial void butDownloadClick(Foundation.NSObject sender);

		[Action("butUploadClick:")]
		partial void butUploadClick(Foundation.NSObject sender);
		
		void ReleaseDesignerOutlets()
		{
			if (downloadDragView != null) {
				downloadDragView.Dispose ();
				downloadDragView = null;
			}

			if (feLocalFileExplorer != null) {
				feLocalFileExplorer.Dispose ();
				feLocalFileExplorer = null;
			}

			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}

			if (pnlLogs != null) {
				pnlLogs.Dispose ();
				pnlLogs = null;
			}

			if (svBottom != null) {
				svBottom.Dispose ();
				svBottom = null;
			}

			if (svMain != null) {
				svMain.Dispose ();
				svMain = null;
			}

			if (trTransfers != null) {
				trTransfers.Dispose ();
				trTransfers = null;
			}

			if (uploadDragView != null) {
				uploadDragView.Dispose ();
				uploadDragView = null;
			}

			if (txtLogs != null) {
				txtLogs.Dispose ();
				txtLogs = null;
			}
		}
		partial void butBrowseLocalFileClick(Foundation.NSObject sender)
		{
			DialogHelper.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, true, false, false, true, String.Empty, (files) =>
			{
				if (files != null && files.Length > 0)
				{
					LocalFile = string.Join("\n", files);
				}
			}, false, true);
		}

		partial void butBrowseLocalFolderClick(Foundation.NSObject sender)
		{
			DialogHelper.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, false, true, false, String.Empty, (files) =>
			{
				if (files != null && files.Length > 0)
				{
					LocalFolder = files[0];
				}
			}, false, true);
		}

		partial void butDownloadClick(Foundation.NSObject sender)
		{
			if (string.IsNullOrWhiteSpace(LocalFolder))
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.TheFolderPathIsRequired);
				return;
			}

			if (!System.IO.Directory.Exists(LocalFolder))
			{
				Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.XIsNotAValidDirectory, LocalFolder));
				return;
			}

			IntPtr id = tftp.Download(this.RemoteFile, Daldevel.Utils.StringUtils.EnsureTraillingString(this.LocalFolder, "/"), TransferMode.TRANSFER_MODE_NORMAL);

			if (id != IntPtr.Zero && !transfers.ContainsKey(id))
			{
				ProtocolsCommandDetails details = new ProtocolsCommandDetails(ProtocolsCommandDetails.CommandType.Copyto, this.LocalFolder, new [] { this.RemoteFile }, true);
				this.transfers.Add(id, details);
				this.AddTransfer(id, details);
			}
		}

		partial void butUploadClick(Foundation.NSObject sender)
		{
			if (string.IsNullOrEmpty(this.LocalFile))
				return;

			string[] paths = this.LocalFile.Split('\n');

			IntPtr id = tftp.Upload(paths, String.Empty, TransferMode.TRANSFER_MODE_NORMAL);

			if (id != IntPtr.Zero)
			{
				if (!this.transfers.ContainsKey(id))
				{
					ProtocolsCommandDetails details = new ProtocolsCommandDetails(ProtocolsCommandDetails.CommandType.Copyto, string.Empty, paths, false);
					this.transfers.Add(id, details);
					this.AddTransfer(id, details);
				}
			}
		}
	}
}
