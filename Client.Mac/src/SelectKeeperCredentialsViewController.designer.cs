using Foundation;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager {
	partial class SelectKeeperCredentialsViewController
	{
		private sealed class NodeItem : NSObject
		{
			string _name;
			bool _isFolder;
			string _uid;
			List<NodeItem> _children = new List<NodeItem>();

			public NodeItem(string name, string uid)
			{
				_name = name;
				Uid = uid;
				_isFolder = false;
			}

			public NodeItem(string name)
			{
				_name = name;
				Uid = "NodeUid";
				_isFolder = true;
			}
			
			[Export("children")]
			public NodeItem[] ChildrenNodes
			{
				get
				{
					return _children.ToArray();
				}
			}

			[Export("count")]
			public int Count
			{
				get { return _children.Count; }
			}

			[Export("image")]
			public AppKit.NSImage Icon
			{
				get
				{
					if (_isFolder)
					{
						return ImageResources.GroupFolderSmall.ToNSImage();
					}
					else
					{
						return ImageResources.CredentialKeeperSmall.ToNSImage();
					}
				}
			}

			[Export("leaf")]
			public bool IsLeaf
			{
				get { return _children.Count == 0; }
			}

			[Export("name")]
			public string TreeName
			{
				get
				{
					return _name;
				}
			}

			public string Uid
			{
				get { return _uid; }
				private set { _uid = value; }
			}


			public void AddNode(NodeItem child)
			{
				if (_children.Any(x => x.TreeName == child.TreeName && x.Uid == child.Uid))
				{
					return;
				}
				
				_children.Add(child);
			}

			public NodeItem GetNode(string name)
			{
				if (this._name == name)
				{
					return this;
				}
				
				foreach (var child in _children)
				{
					if (child.IsLeaf)
					{
						continue;
					}

					var node = _children.FirstOrDefault(x => x.TreeName == name) ?? child.GetNode(name);
					if (node != null)
					{
						return node;
					}
				}
				return null;
			}
		}

		HeaderView _hvHeader;

		NSOutlineView _ovCredentialList;

		NSTreeController _tcCredTree;

		[Outlet]
		HeaderView hvHeader
		{
			get { return _hvHeader; }
			set { _hvHeader = value; }
		}

		[Outlet]
		NSOutlineView ovCredentialList
		{
			get { return _ovCredentialList; }
			set { _ovCredentialList = value; }
		}

		[Outlet]
		NSTreeController tcCredTree
		{
			get { return _tcCredTree; }
			set { _tcCredTree = value; }
		}
		
		void ReleaseDesignerOutlets ()
		{
			if (this._hvHeader != null) {
				this._hvHeader.Dispose ();
				this._hvHeader = null;
			}
			
			if (this._ovCredentialList != null) {
				this._ovCredentialList.Dispose ();
				this._ovCredentialList = null;
			}

			if (this._tcCredTree != null) {
				this._tcCredTree.Dispose ();
				this._tcCredTree = null;
			}
		}
	}
}
