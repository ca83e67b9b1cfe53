/*
 * Handles the remote tree's context-menu actions. Each handler picks its target from SelectedNodes
 * or ClickedNode, checks the pasteboard where needed, and calls the copy, move, upload, listing
 * and rename helpers of this controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Client;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Google.Apis.Drive.v3.Data;
using RemoteDesktopManager.GoogleDrive;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	public partial class EmbeddedGoogleDriveViewController
	{
		#region Menu Actions
		[Action("mnuCopyClick:")]
		private void mnuCopyClick(NSObject sender)
		{
			var nodes = SelectedNodes;
			if (nodes == null || nodes.Length < 1 || nodes.Any(c => c.IsRoot))
			{
				return;
			}

			var drags = new List<EmbeddedGoogleDriveViewController.DraggedNode>();

			foreach (GoogleDriveNode n in nodes)
			{
				// Nodes without a parent are skipped, since the parent ID is needed to find the
				// item again at paste time.
				if (n.Parent != null)
				{
					drags.Add(new EmbeddedGoogleDriveViewController.DraggedNode(n.ID, n.Parent.ID, n.Name, n.Path));
				}
			}

			if (drags.Count < 1)
			{
				return;
			}

			MoveLocalFilesTo(drags.ToArray());
		}

		[Action("mnuDeleteClick:")]
		private void mnuDeleteClick(NSObject sender)
		{
			var nodes = SelectedNodes;
			if (nodes == null || nodes.Length < 1)
			{
				return;
			}

			if (nodes.Any(c => c.IsRoot))
			{
				return;
			}

			// Deletes by ID on a background task, then rebuilds the tree on the main thread.
			Task.Run(() =>
			{
				foreach (GoogleDriveNode path in nodes)
				{
					_CloudClient.Delete(path.ID);
				}

				Daldevel.RemoteDesktopManager.Managers.ThreadManager.Invoke(
				    () =>
				    {
				        RefreshGoogleDriveData();
				    });
			}
			);
		}

		[Action("mnuMoveClick:")]
		private void mnuMoveClick(NSObject sender)
		{
			// The target is the clicked row, or else the first selected row, and it must be a
			// folder.
			GoogleDriveNode node = ClickedNode;

			if (node == null && SelectedNodes.Length != 0)
			{
				node = SelectedNodes[0];
			}

			if (node == null || node.Leaf)
			{
				return;
			}

			if (NSPasteboard.GeneralPasteboard.GetDataForType(ActionDragType) != null)
			{
				MoveRemoteFilesTo(node, null);
			}
		}

		[Action("mnuNewFolderClick:")]
		private void mnuNewFolderClick(NSObject sender)
		{
			GoogleDriveNode[] selectedNodes = SelectedNodes;

			if (selectedNodes == null || selectedNodes.Length < 1)
			{
				return;
			}

			GoogleDriveNode node = selectedNodes[0];

			// An empty or cancelled dialog creates nothing; the new folder goes under the first
			// selected node.
			var text = Kernel.UIService.ShowTextFieldDialog(UIResources.mnuNewFolder, null, null, null);
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			_CloudClient.NewDir(text, node.ID);
			GetFirstDriveChildListing(node);
		}

		[Action("mnuPasteClick:")]
		private void mnuPasteClick(NSObject sender)
		{
			GoogleDriveNode node = ClickedNode;

			if (node == null && SelectedNodes.Length != 0)
			{
				node = SelectedNodes[0];
			}

			if (node == null || node.Leaf)
			{
				return;
			}

			// The two checks are independent, so if both kinds of data are on the pasteboard the
			// paste both uploads and duplicates.
			if (NSPasteboard.GeneralPasteboard.GetDataForType(feLocalFileExplorer.PasteboardType) != null)
			{
				UploadFilesTo(node);
			}

			if (NSPasteboard.GeneralPasteboard.GetDataForType(ActionDragType) != null)
			{
				DuplicateRemoteFilesTo(node);
			}
		}

		[Action("mnuRefreshClick:")]
		private void mnuRefreshClick(NSObject sender)
		{
			var nodes = SelectedNodes;
			if (nodes == null || nodes.Length < 1)
			{
				return;
			}

			// Each selected node is listed again recursively, and its subfolders with it.
			foreach (GoogleDriveNode current in nodes)
			{
				GetFirstDriveChildListing(current);
			}
		}

		[Action("mnuRenameClick:")]
		private void mnuRenameClick(NSObject sender)
		{
			var nodes = SelectedNodes;
			if (nodes == null || nodes.Length < 1)
			{
				return;
			}

			var node = nodes[0];

			if (node == null || node.Parent == null)
			{
				return;
			}

			// The row is found again by ID; a node not visible in the tree cannot be renamed.
			int row = FindRowPositionForID(node.ID);
			if (row == -1)
			{
				return;
			}

			var item = ovRemote.ItemAtRow(row) as NSTreeNode;
			var remoteNode = item?.RepresentedObject as GoogleDriveNode;
			if (remoteNode == null)
			{
				return;
			}

			// Allowing the rename first makes the bound cell editable;
			// GoogleDriveTextFieldDelegate turns it off again when editing ends.
			remoteNode.CanRename = true;
			ovRemote.EditColumn(0, row, new NSEvent(), true);
		}
		#endregion
	}
}
