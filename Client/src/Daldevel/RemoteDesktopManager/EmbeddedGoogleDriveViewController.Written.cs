using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The Google Drive explorer's members that its file uses and no part holds: the view and outlets (this version's
	/// embedded base loads no nib), the Drive client made from the entry's refresh token on Connect, the local explorer's
	/// drop of remote items and the pasteboard's remote items.
	/// </summary>
	public partial class EmbeddedGoogleDriveViewController
	{
		public override void LoadView()
		{
			base.View = new EmbeddedGoogleDriveView(new NSCoder());
			NSBundle.MainBundle.LoadNibNamed("EmbeddedGoogleDriveView", this, out _);
		}

		/// <summary>
		/// Signs in to the entry's account (the refresh token its page validated) and lists the drive; an entry not
		/// validated, or an account that doesn't answer, shows why and opens nothing.
		/// </summary>
		public override bool Connect()
		{
			_CloudClient = new GoogleDriveClient(Connection.GoogleDrive.RefreshToken, GoogleDriveManager.STANDARD_CLIENT_ID, GoogleDriveManager.STANDARD_CLIENT_SECRET, false);
			_CloudClient.OnAction += GoogleDriveClient_OnAction;
			_CloudClient.OnTransferAction += GoogleDriveClient_OnTransferAction;

			if (string.IsNullOrEmpty(Connection.GoogleDrive.RefreshToken))
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.TheAccountNotValidatedYet);
				return false;
			}

			try
			{
				RefreshGoogleDriveData();
			}
			catch (Exception e)
			{
				LogManager.LogDebug(e);
				_LogQueue.Enqueue(e.Message + "\n");
				Kernel.UIService.ShowErrorMessage(MsgResources.UnableToConnect);
				return false;
			}

			return base.Connect();
		}

		/// <summary>
		/// Remote items dropped on a local folder are downloaded into it.
		/// </summary>
		private bool FeLocalFileExplorer_OnDragDrop(NSDraggingInfo info, PathNode targetNode)
		{
			var nodes = DraggedNodes(info?.DraggingPasteboard, TransferActionDragType);
			if (nodes == null)
			{
				return false;
			}

			DownloadFilesTo(targetNode, nodes);
			return true;
		}

		/// <summary>
		/// The remote items copied to the general pasteboard (MoveLocalFilesTo), or null.
		/// </summary>
		private DraggedNode[] GetMovedObjectsInPasteboard()
		{
			return DraggedNodes(NSPasteboard.GeneralPasteboard, ActionDragType);
		}

		private static DraggedNode[] DraggedNodes(NSPasteboard pasteboard, string type)
		{
			var data = pasteboard?.GetDataForType(type);
			if (data == null || !(NSKeyedUnarchiver.UnarchiveObject(data) is NSArray array))
			{
				return null;
			}

			return array.ToManagedArray<NSDictionary>().Select(dictionary => new DraggedNode(dictionary)).ToArray();
		}
	}
}
