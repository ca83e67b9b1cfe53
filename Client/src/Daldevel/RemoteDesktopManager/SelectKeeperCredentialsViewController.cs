/*
 * Shows a tree of vault folders and Keeper records so the user can pick one record for a
 * connection. The constructor stores the vault, records and login details, and AwakeFromNib copies
 * the vault's folders and builds the first tree. Each change to the bound search text rebuilds the
 * tree, keeping only records whose titles match. Refresh fetches the vault and records again with
 * the stored login details and then rebuilds. A selection change turns OK on or off, and OK or a
 * double-click puts the selected record into KeeperRecordCredentials.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AppKit;
using Foundation;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Windows.Forms;
using KeeperSecurity.Vault;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectKeeperCredentialsViewController")]
	public class SelectKeeperCredentialsViewController : BaseViewController
	{
		private readonly string _email;
		private readonly KeeperLoginType _loginType;
		private readonly string _password;
		/// <summary>
		/// Copy of the vault's folders, taken in AwakeFromNib and again after each successful
		/// refresh; while it is null, PopulateTreeNode adds no children.
		/// </summary>
		private FolderNode[] _folderNodes;
		private KeeperRecord[] _keeperRecords;
		private string _searchString;
		private VaultOnline _vault;
		private readonly NSButton _collapseAllButton = new NSButton();
		private readonly NSButton _expandAllButton = new NSButton();
		private KeeperRecord _keeperRecordCredentials;
		[Outlet] private HeaderView hvHeader { get; set; }
		[Outlet] private NSOutlineView ovCredentialList { get; set; }
		[Outlet] private NSTreeController tcCredTree { get; set; }

		public SelectKeeperCredentialsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectKeeperCredentialsViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the named interface file; the login type, email and password are kept only so that
		/// Refresh can fetch the vault again.
		/// </summary>
		public SelectKeeperCredentialsViewController(VaultOnline vault, KeeperRecord[] records, KeeperLoginType loginType, string email, string password) : base("SelectKeeperCredentialsView", NSBundle.MainBundle)
		{
			_vault = vault;
			_keeperRecords = records;
			_loginType = loginType;
			_password = password;
			_email = email;
		}

		/// <summary>
		/// The hosting dialog receives these two buttons; their titles, styles and handlers are set
		/// in AwakeFromNib.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] {_expandAllButton, _collapseAllButton};

		public KeeperRecord KeeperRecordCredentials
		{
			get => _keeperRecordCredentials;
			private set => _keeperRecordCredentials = value;
		}

		public new SelectKeeperCredentialsView View => (SelectKeeperCredentialsView) base.View;

		/// <summary>
		/// Exported under this key so the interface can bind to it; the Will/DidChange calls notify
		/// observers, and every assignment rebuilds the whole tree.
		/// </summary>
		[Export("searchString")]
		private string SearchString
		{
			get => _searchString;
			set
			{
				WillChangeValue("searchString");
				_searchString = value;
				DidChangeValue("searchString");
				ReloadTreeData();
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			hvHeader.Image = ImageResources.CredentialKeeperLarge;
			hvHeader.Title = BusinessResources.CredentialResolverConnectionType_KeeperEnterprise;

			_expandAllButton.Title = UIResources.butExpandAll;
			_expandAllButton.BezelStyle = NSBezelStyle.Rounded;
			_expandAllButton.Bordered = true;
			_expandAllButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
			_expandAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
			_expandAllButton.Activated += ExpandAllButton_Activated;

			_collapseAllButton.Title = UIResources.butCollapseAll;
			_collapseAllButton.BezelStyle = NSBezelStyle.Rounded;
			_collapseAllButton.Bordered = true;
			_collapseAllButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
			_collapseAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
			_collapseAllButton.Activated += CollapseAllButton_Activated;

			// Null records means the caller got no data, so the tree stays empty and an error is
			// shown instead.
			if (_keeperRecords != null)
			{
				_folderNodes = _vault.Folders.ToArray();
				ReloadTreeData();
			}
			else
				Kernel.UIService.ShowErrorMessage(MsgResources.ConnectionFailed, false);

			// Watching the selection lets CredNodes_SelectionChanged turn OK on or off as the user
			// moves through the tree.
			ObservingHandler.StartObserving(tcCredTree, "selectedObjects", NSKeyValueObservingOptions.New, CredNodes_SelectionChanged);

			ovCredentialList.DoubleClick += OvCredentialList_DoubleClick;
		}

		public override bool OnBeforeOKClick()
		{
			// OK goes ahead only if the base checks pass and a record node, not a folder, is
			// selected.
			if (!base.OnBeforeOKClick())
				return false;

			return FillCredentials();
		}

		public override bool Release()
		{
			if (!base.Release())
				return false;

			ovCredentialList.DoubleClick -= OvCredentialList_DoubleClick;

			_expandAllButton.Activated -= ExpandAllButton_Activated;
			_collapseAllButton.Activated -= CollapseAllButton_Activated;

			return true;
		}

		private bool StringEqual(string str1, string str2)
		{
			// Null and empty count as equal, so StringEqual(null, "") is true; otherwise the
			// comparison is exact and case-sensitive, so "a" and "A" differ.
			return string.Equals(str1, str2) || string.IsNullOrEmpty(str1) && string.IsNullOrEmpty(str2);
		}

		private void ReloadTreeData()
		{
			// Clearing the content first means the new root is the only item, so the old tree is
			// not shown beside it.
			tcCredTree.Content = new NSMutableArray();

			// With each reload, we build a new tree.
			var records = FilterRecords();

			var vaultNode = new KeeperFindTreeNode(_vault.RootFolder);

			PopulateTreeNode(vaultNode, records);

			tcCredTree.AddObject(vaultNode);
			// With no search only the root row is opened, so the first level shows; a search opens
			// every folder so the matches can be seen.
			if (string.IsNullOrEmpty(_searchString))
			{
				ovCredentialList.ExpandItem(ovCredentialList.ItemAtRow(0));
			}
			else
			{
				ovCredentialList.ExpandAll();
			}
		}

		private void CollapseAllButton_Activated(object sender, EventArgs e)
		{
			ovCredentialList?.CollapseAll();
		}

		private void ExpandAllButton_Activated(object sender, EventArgs e)
		{
			ovCredentialList?.ExpandAll();
		}

		private KeeperRecord[] FilterRecords()
		{
			if (_keeperRecords == null)
				return new KeeperRecord[0];

			// Returns a copy, so the tree never holds the stored array itself.
			if (string.IsNullOrEmpty(_searchString))
				return _keeperRecords.ToArray();

			var tmpList = new List<KeeperRecord>();
			foreach (var record in _keeperRecords)
			{
				// Matching ignores case and looks for the text anywhere in the title, so "mail"
				// matches "Gmail Work".
				if (record.Title.ToLower().Contains(_searchString.ToLower()))
					tmpList.Add(record);
			}

			return tmpList.ToArray();
		}

		/// <summary>
		/// Builds the tree depth-first: for each folder whose parent UID matches this node, it
		/// builds that folder's subtree before adding it, then it adds the records filed directly
		/// in this node. A folder with no matching records still appears, shown as a leaf.
		/// </summary>
		private void PopulateTreeNode(KeeperFindTreeNode item, KeeperRecord[] keeperItemRecords)
		{
			if (_folderNodes == null)
				return;

			var id = item.Uid;
			var folderNodes = _folderNodes.Where(_ => StringEqual(_.ParentUid, id) && !string.IsNullOrEmpty(_.FolderUid));
			foreach (var folderNode in folderNodes)
			{
				var node = new KeeperFindTreeNode(folderNode);
				PopulateTreeNode(node, keeperItemRecords);
				item.AddChild(node);
			}

			var records = keeperItemRecords.Where(_ => _.Folder.FolderUid == item.Uid);
			foreach (var rec in records)
			{
				var node = new KeeperFindTreeNode(rec);
				item.AddChild(node);
			}
		}

		/// <summary>
		/// On an exception the old vault, records and folder copy stay and the tree is not rebuilt;
		/// if the fetch returns null records, an error is shown and the tree is kept as it is.
		/// </summary>
		private void TryConnect()
		{
			try
			{
				var t = KeeperManager.GetAccounts(_loginType, _email, _password);
				_vault = t.Item1;
				_keeperRecords = t.Item2;
				// The folder copy is replaced only when a vault came back.
				if (_vault != null)
					_folderNodes = _vault.Folders.ToArray();
			}
			catch (Exception exception)
			{
				// Failure is logged and reported; the previous vault and records stay in place.
				LogManager.LogDebug(exception);
				Kernel.UIService.ShowErrorMessage(MsgResources.ConnectionFailed, false);
				return;
			}

			if (_keeperRecords != null)
				ReloadTreeData();
			else
				Kernel.UIService.ShowErrorMessage(MsgResources.ConnectionFailed, false);
		}

		private void OvCredentialList_DoubleClick(object sender, EventArgs e)
		{
			// A double-click acts like OK, but only when it lands on a record node.
			if (FillCredentials())
				DialogHost.Close(DialogResult.OK);
		}

		private void CredNodes_SelectionChanged(string keypath, NSObject ofobject, NSDictionary change)
		{
			// An empty selection leaves the OK button as it was.
			if (tcCredTree.SelectedObjects.Length == 0)
				return;

			var node = tcCredTree.SelectedObjects[0] as KeeperFindTreeNode;
			// The node is looked up by UID in the loaded records, so a folder node finds nothing
			// and OK is turned off.
			var keeperRecord = _keeperRecords.FirstOrDefault(_ => _.Uid == node.Uid);
			// DialogHost is null while the view is not shown in a dialog.
			if (DialogHost != null)
				DialogHost.OKButton.Enabled = keeperRecord != null;
		}

		private bool FillCredentials()
		{
			if (tcCredTree.SelectedObjects.Length == 0)
				return false;

			var node = tcCredTree.SelectedObjects[0] as KeeperFindTreeNode;
			// Folder nodes carry no record, so selecting a folder returns false and leaves the
			// stored record unchanged.
			var record = node?.Record;
			if (record == null)
				return false;

			KeeperRecordCredentials = record;
			return true;
		}

		[Action("butRefresh_Click:")]
		private void RefreshClick(NSObject sender)
		{
			TryConnect();
		}

		private void ReleaseDesignerOutlets()
		{
			// Each outlet is disposed and set to null so a repeated call skips it.
			if (hvHeader != null)
			{
				hvHeader.Dispose();
				hvHeader = null;
			}

			if (ovCredentialList != null)
			{
				ovCredentialList.Dispose();
				ovCredentialList = null;
			}

			if (tcCredTree != null)
			{
				tcCredTree.Dispose();
				tcCredTree = null;
			}
		}

		/// <summary>
		/// Tree node for one folder or one record; its name, image, children, count and leaf state
		/// are exported for the tree controller's bindings.
		/// </summary>
		private class KeeperFindTreeNode : NSObject
		{
			private readonly List<KeeperFindTreeNode> _children = new List<KeeperFindTreeNode>();
			private readonly bool _isFolder;
			private readonly FolderNode _folderNode;
			private readonly KeeperRecord _keeperRecord;
			private readonly string _name;
			private string _uid;

			public KeeperFindTreeNode(KeeperRecord record)
			{
				_keeperRecord = record;
				_name = record.Title;
				Uid = record.Uid;
				_isFolder = false;
			}

			public KeeperFindTreeNode(FolderNode item)
			{
				_folderNode = item;
				// Shared folders get a suffix so they can be told apart from private folders with
				// the same name.
				_name = item.FolderType == FolderType.SharedFolder ? $"{item.Name} ({UIResources.lblKeeperShared})" : item.Name;
				Uid = item.FolderUid;
				_isFolder = true;
			}

			[Export("children")]
			public KeeperFindTreeNode[] Children => _children.ToArray();

			[Export("count")]
			public int Count => _children.Count;

			public FolderNode Folder => _folderNode;

			[Export("image")]
			public NSImage Image => _isFolder ? ImageResources.GroupFolderSmall : ImageResources.CredentialKeeperSmall;

			[Export("leaf")]
			public bool Leaf => _children.Count == 0;

			[Export("name")]
			public string Name => _name;

			public KeeperRecord Record => _keeperRecord;

			public string Uid
			{
				get => _uid;
				private set => _uid = value;
			}

			/// <summary>
			/// Siblings with the same UID are dropped, so the same entry is listed only once in one
			/// folder.
			/// </summary>
			public void AddChild(KeeperFindTreeNode newChild)
			{
				if (_children.Any(_ => _.Uid == newChild.Uid))
				{
					return;
				}

				_children.Add(newChild);
			}
		}
	}
}
