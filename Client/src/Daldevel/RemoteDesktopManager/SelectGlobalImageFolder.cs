/*
 * Lets the user pick a folder from the groups used by custom images. On awake, the controller
 * collects each image from CustomImageManager that has a non-empty Group. FolderNode then splits
 * each group on backslashes into a tree under a root labelled with UIResources.lblAll, whose
 * FullPath is empty. The tree controller and outline view show that tree through exported keys,
 * and Folder and RootSelected read back the first selected node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectGlobalImageFolderView")]
	public class SelectGlobalImageFolderView : BaseView
	{
		public SelectGlobalImageFolderView(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectGlobalImageFolderView(NSCoder coder) : base(coder)
		{
		}
	}

	[Register("SelectGlobalImageFolderViewController")]
	public class SelectGlobalImageFolderViewController : BaseViewController
	{
		/// <summary>
		/// Node of the folder tree; each node's FullPath joins its ancestors' names with
		/// backslashes, and exported keys with change notifications let Cocoa bindings read and
		/// observe it.
		/// </summary>
		private class FolderNode : NSObject
		{
			private string fullPath;
			private string name;

			private readonly List<FolderNode> children = new List<FolderNode>();

			public FolderNode(string name, string fullPath, bool isRoot = false)
			{
				this.name = name;
				this.IsRoot = isRoot;
				this.fullPath = fullPath;
			}

			[Export("children")]
			public FolderNode[] Children
			{
				// Returns a new array on each read, so callers cannot change the child list
				// through it.
				get { return this.children.ToArray(); }
			}

			[Export("count")]
			public int Count
			{
				get { return this.children.Count; }
			}

			[Export("fullPath")]
			public string FullPath
			{
				get { return this.fullPath; }
				set
				{
					this.WillChangeValue("fullPath");
					this.fullPath = value;
					this.DidChangeValue("fullPath");
				}
			}

			public bool IsRoot { get; private set; }

			[Export("leaf")]
			public bool Leaf
			{
				// True when Count is zero, so nodes without subfolders report themselves as
				// leaves.
				get { return this.Count == 0; }
			}

			[Export("name")]
			public string Name
			{
				get { return this.name; }
				set
				{
					this.WillChangeValue("name");
					this.name = value;
					this.DidChangeValue("name");
				}
			}

			[Export("image")]
			private NSImage Image
			{
				get { return ImageResources.GroupFolderSmall.ToNSImage(); }
			}

			/// <summary>
			/// Consumes one path segment per call: it reuses a child with that exact name or
			/// appends a new one, then recurses with the remaining segments, and an empty array
			/// ends the recursion. For example, "A\B" then "A\C" on the root give one child A (path
			/// "A") holding B ("A\B") and C ("A\C").
			/// </summary>
			public void BuildNode(string[] splittedGroup)
			{
				if (splittedGroup.Length == 0)
				{
					return;
				}

				var splittedGroupList = splittedGroup.ToList();
				var str = splittedGroup[0];
				splittedGroupList.RemoveAt(0);

				var group = this.FindGroup(str);
				if (group != null)
				{
					group.BuildNode(splittedGroupList.ToArray());
				}
				else
				{
					FolderNode value;
					// The root's FullPath is empty, so its children get bare names without a
					// leading backslash.
					if (FullPath == string.Empty)
					{
						value = new FolderNode(str, str);
					}
					else
					{
						value = new FolderNode(str, FullPath + @"\" + str);
					}

					this.children.Add(value);

					value.BuildNode(splittedGroupList.ToArray());
				}
			}

			public void BuildTreeFromRoot(List<Connection> allImages)
			{
				foreach (var image in allImages)
				{
					var foldername = image.Group;
					if (!string.IsNullOrEmpty(foldername))
					{
						// This version has no file entry kind (ConnectionType.File) to skip, so
						// every image adds its folders. Trimming the trailing backslash keeps "A\"
						// from producing an empty-named child.
						foldername = foldername.TrimEnd('\\');
						var strArray1 = foldername.Split(@"\");
						BuildNode(strArray1);
					}
				}
			}

			/// <summary>
			/// Names are compared with ordinal, case-sensitive equality, so "a" and "A" become
			/// separate folders.
			/// </summary>
			private FolderNode FindGroup(string folderName)
			{
				return this.Children.FirstOrDefault(x => x.Name == folderName);
			}
		}

		public SelectGlobalImageFolderViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectGlobalImageFolderViewController(NSCoder coder) : base(coder)
		{
		}

		public SelectGlobalImageFolderViewController(ConnectionEngine engine) : base(
			engine, "SelectGlobalImageFolderView", NSBundle.MainBundle)
		{
		}

		[Outlet]
		private HeaderView headerView { get; set; }

		[Outlet]
		private NSOutlineView ovFolders { get; set; }

		[Outlet]
		private NSTreeController tcFolder { get; set; }

		[Outlet]
		private NSTreeController tcFolders { get; set; }

		public string Folder
		{
			get
			{
				// Only the first selected node counts; with no selection, or with the root
				// selected, the result is an empty string.
				if (tcFolders.SelectedObjects.Length > 0)
				{
					var folderNode = (FolderNode) tcFolders.SelectedObjects[0];
					return folderNode.FullPath;
				}

				return String.Empty;
			}
		}

		/// <summary>
		/// Tells a root selection apart from no selection, since Folder returns an empty string for
		/// both.
		/// </summary>
		public bool RootSelected
		{
			get
			{
				if (tcFolders.SelectedObjects.Length > 0)
				{
					var folderNode = (FolderNode) tcFolders.SelectedObjects[0];
					return folderNode.IsRoot;
				}

				return false;
			}
		}

		public new SelectGlobalImageFolderView View
		{
			get { return (SelectGlobalImageFolderView) base.View; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.headerView.Title = UIResources.gbSelectGlobalImageFolder;

			LoadFolderView();
		}

		private void LoadFolderView()
		{
			// Replaces the tree controller's content before adding the root, so the tree holds
			// just this root.
			this.tcFolders.Content = new NSMutableArray();

			var root = new FolderNode(UIResources.lblAll, string.Empty, true);

			List<Connection> images = new List<Connection>();

			foreach (var image in CustomImageManager.Images)
			{
				// Images without a group are left out here, and BuildTreeFromRoot skips them as
				// well.
				if (!string.IsNullOrEmpty(image.Group))
				{
					images.Add(image);
				}
			}

			root.BuildTreeFromRoot(images);

			this.tcFolders.AddObject(root);

			// Expands the root and then every node, so all folders are visible when the view
			// opens.
			this.ovFolders.ExpandItem(root);

			this.ovFolders.ExpandAll();
		}

		[Action("DoubleClick:")]
		private void DoubleClick(NSObject sender)
		{
			// Closes the dialog with OK only when a dialog host is present and a node is selected.
			if (DialogHost != null)
			{
				if (this.tcFolders.SelectedObjects.Length > 0)
				{
					this.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
				}
			}
		}

		/// <summary>
		/// Disposes each outlet that is set and then clears it, so a second call does nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (this.headerView != null)
			{
				this.headerView.Dispose();
				this.headerView = null;
			}

			if (this.ovFolders != null)
			{
				this.ovFolders.Dispose();
				this.ovFolders = null;
			}

			if (this.tcFolder != null)
			{
				this.tcFolder.Dispose();
				this.tcFolder = null;
			}

			if (this.tcFolders != null)
			{
				this.tcFolders.Dispose();
				this.tcFolders = null;
			}
		}
	}
}
